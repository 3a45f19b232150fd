using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Peldatia.Framework;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 6: the home page's red points follow their events.</summary>
    public class RedPointTest
    {
        [Fact]
        public void TheStaffButtonsRedPointGoesOutWhenANurseIsHiredAndBackWhenSheIsDismissed()
        {
            var data = Path.Combine(Path.GetTempPath(), "peldatia-" + Guid.NewGuid().ToString("N"));
            var output = GameHost.RunProcess(data, null, "frames 100", "click Anchor/Agree", GameHost.LogIn, "frames 300",
                "tree Btn_Staff",
                "click Btn_Staff", "frames 10", "click Item0/Tween/btnAdd", "frames 10",
                "click UIStaffManagerView/Btn_Close", "frames 10", "tree Btn_Staff",
                "click Btn_Staff", "frames 10", "click Item0/Tween/btnReduce", "frames 10",
                "click UIStaffManagerView/Btn_Close", "frames 10", "tree Btn_Staff");
            // One mark per listed node: "|" the button, "R" its red point under it.
            var marks = string.Concat(output.Split('\n').Select(line => line.TrimEnd())
                .Where(line => line.EndsWith("/Btn_Staff") || line.EndsWith("/Btn_Staff/Img_StaffRd"))
                .Select(line => line.EndsWith("Img_StaffRd") ? "R" : "|"));
            // No nurse at the start: lit; one hired: out; dismissed again: lit.
            Assert.Equal("|R||R", marks);
        }

        [Fact]
        public void PointsCreatedWhileTheWorkerRefreshesEventsAllLightUp()
        {
            // The main thread creates points while the worker refreshes the events of those made
            // just before; each event lights its point.
            string root = "Race" + Guid.NewGuid().ToString("N");
            RedPointMgr.Create(root);
            for (int i = 0; i < 20000; i++)
            {
                RedPointMgr.Create(root + i, root);
                RedPointMgr.SetMatchers(root + i, new List<Matcher> { new Matcher(0, OpType.NotEqual) });
                if (i >= 10)
                    RedPointMgr.AddRedpointEventData(Tuple.Create("Race", new List<Tuple<List<Tuple<List<string>, int, int>>, long>>
                        { Tuple.Create(new List<Tuple<List<string>, int, int>> { Tuple.Create(new List<string> { root + (i - 10) }, 0, -1) }, 1L) }));
            }
            int unlit = -1;
            for (int wait = 0; wait < 100 && unlit != 0; wait++)
            {
                Thread.Sleep(100);
                unlit = Enumerable.Range(0, 19990).Count(i => !RedPointMgr.GetPointStatusByID(root + i));
            }
            Assert.Equal(0, unlit);
        }

        [Fact]
        public void TwoObserversOnOneTargetBothHearTheirPoint()
        {
            // Both lambdas share one closure, so the runtime gives them the same hash code.
            string point = "Watch" + Guid.NewGuid().ToString("N");
            RedPointMgr.Create(point);
            RedPointMgr.SetMatchers(point, new List<Matcher> { new Matcher(0, OpType.NotEqual) });
            var heard = new List<string>();
            Action<Dictionary<string, bool>> first = _ => heard.Add("first"), second = _ => heard.Add("second");
            RedPointMgr.RegisterObserver(first, new List<string> { point });
            RedPointMgr.RegisterObserver(second, new List<string> { point });
            RedPointMgr.UnRegisterObserver(first);
            RedPointMgr.AddRedpointEventData(Tuple.Create("Watch", new List<Tuple<List<Tuple<List<string>, int, int>>, long>>
                { Tuple.Create(new List<Tuple<List<string>, int, int>> { Tuple.Create(new List<string> { point }, 0, -1) }, 1L) }));
            for (int wait = 0; wait < 100 && heard.Count == 0; wait++)
            {
                Thread.Sleep(20);
                UnityEngine.EngineLoop.RunFrames(1);
            }
            // The second still hears after the first has gone.
            Assert.Equal(new[] { "second" }, heard);
            RedPointMgr.UnRegisterObserver(second);
        }
    }
}
