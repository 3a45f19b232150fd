using System;
using System.IO;
using Peldatia.FirmWare;
using UnityEngine;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 21: the time screen follows the game clock from day into night.</summary>
    public class TimeLightTest
    {
        [Fact]
        public void TheTimeScreenShowsTheDaysEventAndAtNightSleep()
        {
            // The GM console moves the clock on an hour a tap.
            var (data, assets) = GameHost.NewGame("{\"UseGuide\": false, \"EnableGM\": true}");
            var commands = new System.Collections.Generic.List<string> { "frames 60", "click Anchor/Agree", GameHost.LogIn, "frames 240",
                // A second tap while the screen opens opens no second one.
                "click Slider_BehaviorBg/Btn_Behavior", "click Slider_BehaviorBg/Btn_Behavior", "frames 30",
                "show UITimeBehaviorView/ContentBg", "click ContentBg/Btn_Close", "frames 30", "tree #Layer-FullScreen",
                "click UIHomePageView/Btn_Gm", "frames 10" };
            for (int i = 0; i < 13; i++) commands.Add("click Content/BtnTimeAdd");
            commands.AddRange(new[] { "click UIGMView/BtnClose", "frames 60", "show Slider_BehaviorBg/Tx_BehaviorTime",
                "click Slider_BehaviorBg/Btn_Behavior", "frames 30", "show UITimeBehaviorView/ContentBg" });
            var output = GameHost.RunProcess(data, assets, commands.ToArray());

            var night = output.IndexOf("Tx_BehaviorTime: 20h", StringComparison.Ordinal);
            Assert.True(night > 0);
            var day = output.Substring(0, night);
            // A new game starts at seven in the morning, in the patients' rest.
            Assert.Contains("ContentBg/Tx_TimeRun: 07h", day);
            Assert.Contains("ContentBg/Tx_EventName: Rest in the ward", day);
            // Closed, the screen is gone.
            Assert.DoesNotContain("#Layer-FullScreen/UITimeBehaviorView", day.Substring(day.LastIndexOf("Root/UIRoot/#Layer-FullScreen", StringComparison.Ordinal)));
            // Thirteen hours on it is night: the patients sleep.
            Assert.Contains("ContentBg/Tx_TimeRun: 20h", output.Substring(night));
            Assert.Contains("ContentBg/Tx_EventName: Sleep", output.Substring(night));
        }

        [Fact]
        public void AFrameTimerThatHasRunItsCountIsRemoved()
        {
            int calls = 0;
            var id = TimerMgr.StartFrameTick(0, _ => calls++).TickId;
            EngineLoop.RunFrames(10);
            Assert.Equal(1, calls);
            Assert.Null(TimerMgr.GetTicker(id));
        }

        [Fact]
        public void ACancelledTimerNoLongerFires()
        {
            int calls = 0;
            var id = TimerMgr.StartFrameTick(0, _ => calls++).TickId;
            TimerMgr.CancelTicker(id);
            EngineLoop.RunFrames(3);
            Assert.Equal(0, calls);
        }

        [Fact]
        public void ARealTimeTimerKeepsRealTimeWhileTheGameRunsThreeTimesAsFast()
        {
            // The manager takes its first step at normal speed.
            _ = TimerMgr.RealtimeSinceStartup;
            EngineLoop.RunFrames(1);
            bool fired = false;
            Time.timeScale = 3;
            var tick = TimerMgr.StartTimeTick(1f, _ => fired = true, true);
            // Half a second (15 frames of 1/30 s): not yet; a second and a half: done.
            EngineLoop.RunFrames(15);
            bool early = fired;
            EngineLoop.RunFrames(30);
            Time.timeScale = 1;
            TimerMgr.CancelTicker(tick.TickId);
            Assert.False(early);
            Assert.True(fired);
        }
    }
}
