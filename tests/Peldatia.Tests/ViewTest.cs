/*
 * Plays a fresh game through a scripted run that opens and closes the shop screen and its reward
 * pop-up twice each, printing the UI tree after each step, and then counts how often each screen's
 * node path appears as a whole line.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Screens close and open again any number of times, each close taking them away.</summary>
    public class ViewTest
    {
        /// <summary>
        /// The pattern is anchored to both ends of a line, with an optional carriage return, so
        /// child nodes such as ".../UIShopView/Content" do not count.
        /// </summary>
        static int Lines(string output, string path) =>
            Regex.Matches(output, "^" + Regex.Escape(path) + "\r?$", RegexOptions.Multiline).Count;

        [Fact]
        public void TheShopAndTheRewardPopUpOpenAndCloseTwice()
        {
            // A fresh temporary folder gives a new game with no saved state.
            var data = Path.Combine(Path.GetTempPath(), "peldatia-" + Guid.NewGuid().ToString("N"));
            // The shop opens a third time to buy, but no full-screen tree is printed then, so two
            // shop lines are expected.
            var output = GameHost.RunProcess(data, null, "frames 60", "click Anchor/Agree", GameHost.LogIn, "frames 240",
                "click Go_Bottom/Btn_Shop", "frames 30", "tree UIRoot/#Layer-FullScreen",
                "click UIShopView/Content/Btn_Close", "frames 30", "tree UIRoot/#Layer-FullScreen",
                "click Go_Bottom/Btn_Shop", "frames 30", "tree UIRoot/#Layer-FullScreen", "tree UIRoot/UISystemLoadingView(Clone)",
                "click UIShopView/Content/Btn_Close", "frames 30", "tree UIRoot/#Layer-FullScreen",
                "click Go_Bottom/Btn_Shop", "frames 30",
                "click sale/temp_0/shopBtn/dBtn", "frames 60", "tree UIRoot/#Layer-Tip",
                "click UIRewardShowView/Btn_Close", "frames 60", "tree UIRoot/#Layer-Tip",
                "click sale/temp_0/shopBtn/dBtn", "frames 60", "tree UIRoot/#Layer-Tip",
                "click UIRewardShowView/Btn_Close", "frames 60", "tree UIRoot/#Layer-Tip");
            // Shown on each opening only, gone after each close.
            Assert.Equal(2, Lines(output, "Root/UIRoot/#Layer-FullScreen/UIShopView"));
            // Each purchase from the first sale item shows the pop-up; each close must remove it.
            Assert.Equal(2, Lines(output, "Root/UIRoot/#Layer-Tip/UIRewardShowView"));
            // Opened again, the shop shows without a loading spinner left over it.
            Assert.DoesNotContain("UISystemLoadingView(Clone)/UIShopView", output);
        }
    }
}
