using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 14: a task follows the game, finishes and pays out once.</summary>
    public class TaskTest
    {
        [Fact]
        public void HiringTheNurseTheTaskAsksForFinishesItAndTheAwardIsPaid()
        {
            // A new game with the guide off (settings asset), so the tasks alone lead.
            var (data, assets) = GameHost.NewGame("{\"UseGuide\": false}");

            var output = GameHost.RunProcess(data, assets, "frames 100", "click Anchor/Agree", GameHost.LogIn, "frames 300",
                "click Btn_Task", "frames 30", "show UITaskView",
                // Not finished yet: its button goes to the staff screen and pays nothing.
                "click taskItem0/btn", "frames 30", "show Go_MoneyBg/Tx_Money", "show UIStaffManagerView/Go_StaffPage/Tx_Count",
                "click Item0/Tween/btnAdd", "frames 10", "show UITaskTipsView",
                "click UIStaffManagerView/Btn_Close", "frames 60", "show UITaskFinishView", "show Go_MoneyBg/Tx_Money",
                "click Btn_Award", "frames 60", "show Go_MoneyBg/Tx_Money", "show UITaskFinishView", "show Go_DiamondBg",
                "click Btn_Award", "frames 60", "show Go_DiamondBg", "show Btn_MainTask");

            Assert.Contains("taskItem0/desc: Hire Nurse: 0/1", output);
            Assert.Contains("taskItem0/btn/text: Go", output);
            Assert.Contains("Tx_Count: ", output);
            // Hiring counts at once: a tip tells of it, and back home the award screen shows.
            Assert.Contains("Go_TaskTips(Clone)/TaskName: Hire Nurse: 1/1", output);
            Assert.Contains("UITaskFinishView/RootFinish/Tx_desc: Hire Nurse: 1/1", output);
            Assert.Contains("UITaskFinishView/RootFinish/Tx_Reward: 200", output);
            var cash = Regex.Matches(output, @"Tx_Money: ([\d,]+)");
            int before = int.Parse(cash[1].Groups[1].Value.Replace(",", ""));
            int after = int.Parse(cash[2].Groups[1].Value.Replace(",", ""));
            Assert.InRange(after - before, 200, 260);
            // The income task was met meanwhile and comes next; its 10 diamonds are paid once.
            Assert.Contains("UITaskFinishView/RootFinish/Tx_Reward: 10", output);
            var diamonds = Regex.Matches(output, @"Tx_Diamond: (\d+)");
            Assert.Equal(int.Parse(diamonds[0].Groups[1].Value) + 10, int.Parse(diamonds[1].Groups[1].Value));
            // The next main task takes the home page's place.
            Assert.Contains("Btn_MainTask/Tx_Task: Build Ward A: 1/2", output);
        }
    }
}
