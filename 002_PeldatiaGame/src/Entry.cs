/*
 * Game start-up: logs launch info, keeps the screen awake and the app running in the background,
 * then initializes the reporter and the game state manager.
 */
using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using UnityEngine;
using Peldatia.Framework;

namespace Peldatia.Game
{
    public static class Entry
    {
        public static void Start()
        {
            ULogger.Dbg(ULogModule.None, $"Game--->Android--->Release");
            ULogger.Dbg(ULogModule.None, "Game启动时间:{0}", TimerMgr.RealtimeSinceStartup);
            
            // 游戏永不黑屏
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.runInBackground = true;

            LiteReporter.InitReporter();
            GameStateMgr.Init();
        }
    }
}
