using System;
using System.IO;
using System.Linq;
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
    }
}
