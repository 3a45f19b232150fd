using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Peldatia.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Peldatia.Tests
{
    /// <summary>
    /// The one game of the test run, booted through the host's start; tests act on it with the
    /// host's commands and read its logs.
    /// </summary>
    public static class GameHost
    {
        static readonly StringWriter log = new StringWriter();

        static GameHost()
        {
            Environment.SetEnvironmentVariable("PELDATIA_DATA", Path.Combine(Path.GetTempPath(), "peldatia-tests-" + Environment.ProcessId));
            Console.SetOut(TextWriter.Synchronized(log));
            Program.Boot();
            // A first start: the person agrees to the terms, logs in and the game goes on into the world.
            Do("frames 60", "click Anchor/Agree", LogIn, "frames 240");
        }

        /// <summary>
        /// A first start's log-in, right after the terms are agreed to: Google, with which a restart
        /// logs straight in (a visitor is asked again, SDKStartUpController.CheckLogin).
        /// </summary>
        public const string LogIn = "click UILoginView/Content/Google";

        /// <summary>Everything logged since the start.</summary>
        public static string Log => log.ToString();

        /// <summary>The number the pattern's first group finds in the output, its thousands commas dropped.</summary>
        public static long Number(string output, string pattern) =>
            long.Parse(Regex.Match(output, pattern).Groups[1].Value.Replace(",", ""));

        /// <summary>The player's cash, read from the game (the home page's figure may still be counting up to it).</summary>
        public static long Cash() => (long)Type.GetType("Peldatia.Game.BagController, game").GetMethod("GetCashNum").Invoke(null, null);

        public static string Do(params string[] commands)
        {
            var output = "";
            foreach (var command in commands) output += Program.Execute(command);
            return output;
        }

        /// <summary>
        /// A new save folder and, beside it, an assets folder whose settings/SystemSetting.json
        /// holds the given settings, for RunProcess.
        /// </summary>
        public static (string data, string assets) NewGame(string systemSetting)
        {
            var data = Path.Combine(Path.GetTempPath(), "peldatia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data + "-assets", "settings"));
            File.WriteAllText(Path.Combine(data + "-assets", "settings", "SystemSetting.json"), systemSetting);
            return (data, data + "-assets");
        }

        /// <summary>Writes into the assets folder a LoadingSetting.json that loads the tables from their bundle.</summary>
        public static void TablesFromBundle(string assets) =>
            File.WriteAllText(Path.Combine(assets, "LoadingSetting.json"), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "LoadingSetting.json"))
                .Replace("\"_loadTable\": \"Resource\"", "\"_loadTable\": \"Bundle\""));

        /// <summary>
        /// Starts the host as a program of its own on the save folder `data` (and, if given, the
        /// assets folder `assets` before the shipped ones), sends it the commands and returns all
        /// it printed.
        /// </summary>
        public static string RunProcess(string data, string assets, params string[] commands) => RunProcess(data, assets, null, commands);

        /// <summary>
        /// As above, with the host playing the build of the given platform (PELDATIA_PLATFORM).
        /// </summary>
        public static string RunProcess(string data, string assets, string platform, string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Assembly-CSharp.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            start.Environment["PELDATIA_DATA"] = data;
            start.Environment["PELDATIA_ASSETS"] = assets ?? "";
            if (platform != null) start.Environment["PELDATIA_PLATFORM"] = platform;
            using var process = Process.Start(start);
            var output = process.StandardOutput.ReadToEndAsync();
            foreach (var command in commands) process.StandardInput.WriteLine(command);
            process.StandardInput.WriteLine("quit");
            process.WaitForExit();
            return output.Result;
        }
    }
}
