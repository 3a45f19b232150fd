using System.Text.RegularExpressions;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 11: the patients list and a patient's detail, from the home page's patients button.</summary>
    public class PatientsTest
    {
        static string Figures(string output) => string.Join("|", Regex.Matches(output, @"Tran_Low/\S+/text: .*"));

        [Fact]
        public void ListCountsThePatientsAndTheDetailFollowsTheirNeeds()
        {
            // A new game's guide talks first; the bus with the first patients comes after it.
            GameHost.Do("frames 100", "click Anchor/Agree", "frames 300", "click MaskRoot", "frames 90", "click MaskRoot", "frames 90");
            var home = "";
            for (var i = 0; i < 10 && !Regex.IsMatch(home, @"Tx_Patient: [1-9]"); i++)
                home = GameHost.Do("frames 600", "show Go_PatientBg/Tx_Patient");
            var patients = Regex.Match(home, @"Tx_Patient: (\d+/\d+)").Groups[1].Value;

            var list = GameHost.Do("click Btn_Patinets", "frames 40", "show UIPatientsView");
            Assert.Contains("Top/Tx_PatientsCount: " + patients, list);
            Assert.Contains("Info/PatientCount: " + patients, list);

            // Details of the mild cases lead to their list, and a row to that patient.
            var rows = GameHost.Do("click Content/Item(Clone)/BtnDetails", "frames 40", "show UIStaffManagerView/Go_PatientPage");
            var name = Regex.Match(rows, @"PatientItem\(Clone\)/Name: (.+)").Groups[1].Value.Trim();
            var detail = GameHost.Do("click PatientItem(Clone)/Btn", "frames 60", "show UIPatientDetailView");
            Assert.Contains("Tx_Name: " + name, detail);
            Assert.Matches(@"Tx_SleepDay: \d+ nights to go", detail);

            // The state page shows the lowest needs and keeps them up to date as they fall.
            var before = Figures(GameHost.Do("click Tab/Btn_State", "frames 30", "show UIPatientDetailView"));
            Assert.Matches(@"(Sanity|Mood|Faith) <color=#\w+>\d+%", before);
            var after = before;
            for (var i = 0; i < 3 && after == before; i++)
                after = Figures(GameHost.Do("frames 600", "show UIPatientDetailView"));
            Assert.NotEqual(before, after);
            GameHost.Do("click UIPatientDetailView/Btn_Close", "frames 10");
        }
    }
}
