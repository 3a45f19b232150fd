using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Peldatia.Host
{
    /// <summary>
    /// Plays Unity's part: creates the EntryPoint object, runs frames at a fixed step and reads one
    /// command a line (frames N, click PATH, type PATH TEXT, show [PATH], tree [PATH], quit).
    /// </summary>
    public static class Program
    {
        static bool _booted;

        public static int Main(string[] args)
        {
            Boot();
            int at = Array.IndexOf(args, "--frames");
            if (at >= 0)
            {
                Console.Write(Execute("frames " + args[at + 1]));
                return 0;
            }
            string line;
            // The game may ask to quit (Application.Quit) as well.
            while (!Application.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
                Console.Write(Execute(line));
            return 0;
        }

        /// <summary>Registers the shipped assets and creates the boot scene's root, once a process.</summary>
        public static void Boot()
        {
            if (_booted) return;
            _booted = true;
            // PELDATIA_ASSETS names a folder whose assets stand before the shipped ones (other settings, say).
            var extra = Environment.GetEnvironmentVariable("PELDATIA_ASSETS");
            if (!string.IsNullOrEmpty(extra)) AssetRoots.Add(extra);
            AssetRoots.Add(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets"));
            // The game runs as its Android build, or as the build PELDATIA_PLATFORM names (WebGLPlayer for
            // the mini-game), with every log printed.
            Application.platform = Enum.TryParse(Environment.GetEnvironmentVariable("PELDATIA_PLATFORM"), out RuntimePlatform platform) ? platform : RuntimePlatform.Android;
            ULogger.LogLv = ULogger.LogLevel.DEBUG;
            // The boot scene (a placeholder, as it has no file here): its root with the UI canvas
            // and camera, the audio listener, and the entry point on the root; beside the root, the
            // splash image that SplashManager finds by name and keeps across scenes.
            var root = GameObject.CreatePlaceholder("Root");
            var camera = new GameObject("UICamera").AddComponent<Camera>();
            camera.transform.SetParent(root.transform);
            root.AddComponent<Canvas>().worldCamera = camera;
            new GameObject("AudioListener").AddComponent<AudioListener>().transform.SetParent(root.transform);
            new GameObject("SplashNode").AddComponent<UnityEngine.UI.Image>();
            root.AddComponent<EntryPoint>();
        }

        /// <summary>Runs one command and returns what it prints.</summary>
        public static string Execute(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            var arg = parts.Length > 1 ? parts[1] : null;
            // A path may hold spaces: all but `type` take the rest of the line.
            if (parts[0] != "type" && parts.Length > 2) arg += " " + parts[2];
            var output = new StringBuilder();
            switch (parts[0])
            {
                case "frames":
                    EngineLoop.RunFrames(int.Parse(arg));
                    break;
                case "click":
                case "type":
                    var target = Find(arg);
                    if (target == null) output.AppendLine("no active object at " + arg);
                    else if (parts[0] == "click") HostInput.Click(target);
                    else HostInput.Type(target, parts.Length > 2 ? parts[2] : "");
                    EngineLoop.RunFrame();
                    break;
                case "show":
                    foreach (var root in Roots(arg))
                        foreach (var (path, text) in HostInput.Texts(root))
                            output.AppendLine(path + ": " + text);
                    break;
                case "tree":
                    foreach (var root in Roots(arg)) Tree(root.transform, Path(root.transform), output);
                    break;
                default:
                    output.AppendLine("unknown command " + parts[0]);
                    break;
            }
            return output.ToString();
        }

        static IEnumerable<GameObject> Roots(string path)
        {
            if (path == null) return EngineLoop.GetRootObjects().Where(g => g.activeInHierarchy);
            var found = Find(path);
            return found == null ? Enumerable.Empty<GameObject>() : new[] { found };
        }

        /// <summary>The active object whose hierarchy path ends with the given path.</summary>
        static GameObject Find(string path)
        {
            return EngineLoop.GetRootObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponentsInChildren<Transform>())
                .Select(t => t.gameObject)
                .FirstOrDefault(g => ("/" + Path(g.transform)).EndsWith("/" + path.Trim('/')));
        }

        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        static void Tree(Transform t, string path, StringBuilder output)
        {
            output.AppendLine(path);
            foreach (Transform child in t)
                if (child.gameObject.activeSelf) Tree(child, path + "/" + child.name, output);
        }
    }
}
