/*
 * Parses free-text GM commands typed into the GM panel. The input is split into lines, each line
 * into space-separated words, and the first word picks the action. Actions reach Unity settings
 * (quality, frame rate, resolution), the logger, the asset loader and pools, an A* graph scan,
 * scene objects found by name, and opening systems. load replaces saved data from a file and then
 * exits the GM system. Cases that index or parse arguments directly throw on a missing or
 * non-numeric argument, which also stops processing of later lines; OpenView and LocalMove guard
 * against that.
 */
using System;
using System.Text.RegularExpressions;
using DG.Tweening;
using Peldatia.FirmWare;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Peldatia.Framework;
using Pathfinding;
using Directory = System.IO.Directory;
using File = System.IO.File;

namespace Peldatia.Game
{
    public static class GMParser
    {
        public static void HandleCommand(string values)
        {
            // Only Environment.NewLine separates lines, so on Windows a bare '\n' does not start a
            // new command.
            var lines = values.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            foreach (var line in lines)
            {
                // Empty entries are kept: a double space yields an empty argument, and an empty
                // line yields [""], which reaches the default case and is dropped by
                // SendCommendToServer.
                var commands = line.Split(' ');
                if (commands.Length == 0)
                {
                    return;
                }

                // Lower-casing and trimming leading '#' make "#Quality 2" and "quality 2" the same
                // command.
                switch (commands[0].ToLower().TrimStart('#'))
                {
                    case "closenode":
                        CloseNode(commands);
                        break;
                    case "entercopy":
                        EnterCopy(commands);
                        break; 
                    case "move":
                        LocalMove(commands);
                        break;
                    case "opennode":
                        OpenNode(commands);
                        break;
                    case "playanim":
                        PlayAnimation(commands);
                        break;
                    case "openview":
                        OpenView(commands);
                        break;
                    case "quality":
                        QualitySettings.SetQualityLevel(int.Parse(commands[1]));
                        break;
                    case "loglevel":
                        // The integer is cast straight to LogLevel; C# enum casts accept values
                        // outside the defined members.
                        ULogger.LogLv = (ULogger.LogLevel)int.Parse(commands[1]);
                        break;
                    case "setframe":
                        Application.targetFrameRate = int.Parse(commands[1]);
                        ULogger.Dbg(2, "设置帧率成功");
                        break;
                    case "setscreen":
                        // The third argument is always true, so the chosen resolution is set in
                        // fullscreen.
                        Screen.SetResolution(int.Parse(commands[1]), int.Parse(commands[2]), true);
                        break;
                    case "uimonitor":
                        // This command does nothing beyond logging an error.
                        ULogger.Error(0, "Release模式下不能开启UI调试相关功能");
                        break;
                    case "unloadunused":
                        Resources.UnloadUnusedAssets();
                        break;
                    case "unloadbundle":
                        LoaderMgr.ReleaseAsset(commands[1]);
                        break;
                    case "printassetref":
                        LoaderMgr.PrintAssetRefCount(int.Parse(commands[1]));
                        break;
                    case "gccollect":
                        GC.Collect();
                        break;
                    case "bubbleword":
                        ShowBubbleWord(commands);
                        break;
                    case "assetclear":
                        LoaderMgr.ClearCache(LoaderMgr.ClearFlag.All);
                        break;
                    case "gcinfo":
                        // Passing false reads total managed memory without forcing a collection
                        // first.
                        ULogger.Dbg(0, "GCInfo:{0}", ((ulong)GC.GetTotalMemory(false)).ToSizeString());
                        break;
                    case "printpool":
                         PoolStatistic.PrintStatistic();
                         GameObjectPool.PrintPoolUsageStatistics();
                         break;
                    case "add":
                        // Parses id and count but goes to the local AddItem, which only logs; the
                        // panel's Sure button is the path that grants items.
                        AddItem(uint.Parse(commands[1]), uint.Parse(commands[2]));
                        break;
                    case "nav":
                        AstarPath.active.Scan();
                        break;
                    case "load":
                        LoadFile(commands[1]);
                        break;
                    default:
                        // The whole unsplit line is passed on, not the split words.
                        SendCommendToServer(line);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads persistentDataPath/&lt;filename&gt;.txt, so "load backup" opens backup.txt.
        /// File.OpenRead throws if the file is missing, and in that case nothing is cleared. Its
        /// raw bytes are base64-encoded and decoded by RemoteDataMgr with the player's openId and
        /// cloud data key. The result then replaces local storage.
        /// </summary>
        private static void LoadFile(string filename)
        {
            var configString = string.Empty;
            var path = Application.persistentDataPath + "/" + filename + ".txt";
            if (!string.IsNullOrEmpty(path))
            {
                using (var fsSource = File.OpenRead(path))
                { 
                    var bytes = new byte[fsSource.Length];
                    fsSource.Read(bytes, 0, bytes.Length);
                    configString = Convert.ToBase64String(bytes);
                }
            }
            if (!string.IsNullOrEmpty(configString))
            {
                // Order matters: encryption is initialised with the key and openId before the
                // read, and PlayerPrefs are wiped before SaveAllData writes the decoded
                // dictionary.
                DBLiteMgr.SetDontSave(true);
                string openID = NativeMgr.Current._openId;
                DataEncryExtension.Init(NativeMgr.Current.cloubParams.dataKey, openID);
                long ts = 0;
                var dicData = RemoteDataMgr.TryReadRemoteData(configString, ref ts);
                PlayerPrefs.DeleteAll();
                DBLiteMgr.SaveAllData(dicData);
                    
                // After the data is replaced, the GM system exits.
                ControllerManager.ExitSystem(SystemEntry.GMController);
            }
        }

        private static void AddItem(uint id, uint count)
        {
            ULogger.Log(0, string.Format("添加道具：{0}数量：{1}", id, count));
        }
        

        /// <summary>
        /// Ignores a missing or non-numeric argument; "openview 5" opens SystemEntry 5, and the
        /// cast does not check that 5 is a defined entry.
        /// </summary>
        private static void OpenView(string[] arr)
        {
            if (arr.Length < 2)
            {
                return;
            }

            int systemEntryIdToOpen;
            if (!int.TryParse(arr[1], out systemEntryIdToOpen))
            {
                return;
            }

            ControllerManager.OpenSystem((SystemEntry)systemEntryIdToOpen);
        }

        private static void ShowBubbleWord(string[] arr)
        {
        }

        /// <summary>
        /// Each argument after the command is a name or path for GameObject.Find, which only finds
        /// active objects; names that match nothing are skipped, and names cannot contain spaces
        /// because the line was split on spaces.
        /// </summary>
        private static void CloseNode(string[] arr)
        {
            for (var i = 1; i < arr.Length; i++)
            {
                GameObject go = GameObject.Find(arr[i]);
                if (go)
                {
                    go.SetActivate(false);
                }
            }
        }

        private static void OpenNode(string[] arr)
        {
            for (var i = 1; i < arr.Length; i++)
            {
                GameObject go = GameObject.Find(arr[i]);
                if (go)
                {
                    go.SetActivate(true);
                }
            }
        }

        private static void PlayAnimation(string[] arr)
        {
            if (arr.Length < 3)
            {
                return;
            }

            GameObject go = GameObject.Find(arr[1]);
            if (go)
            {
                return;
            }
        }
        

        private static void SendCommendToServer(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            // \w+ takes the first run of word characters, so for "#foo bar" the logged command is
            // "foo".
            Match match = Regex.Match(value, @"\w+");
            var cmd = Match.Empty;
            // No GM server takes the line here, so the unknown command is reported in the log.
            ULogger.Error(0, "未知GM命令:{0}", match.Value);
        }

        private static void LocalMove(string[] arr)
        {
            // A missing argument or bad number is caught and logged here instead of propagating
            // like in the other commands.
            try
            {
                float.Parse(arr[1]);
                float.Parse(arr[2]);
                if (arr.Length > 3)
                {
                    int.Parse(arr[3]);
                }
            }
            catch (Exception e)
            {
                ULogger.Error(0, e);
            }
        }

        private static void EnterCopy(string[] arr)
        {
            ULogger.Log(0, "entercopy [场景ID] [位置X] [位置Z]");
            // Scene id and X/Z are optional and default to 0 when absent, but a present
            // non-numeric value throws.
            uint sceneId = 0;
            if (arr.Length > 1)
            {
                sceneId = uint.Parse(arr[1]);
            }

            float x = arr.Length > 2 ? float.Parse(arr[2]) : 0;
            float z = arr.Length > 3 ? float.Parse(arr[3]) : 0;
            var position = new Vector3(x, 0, z);


        }
    }
}
