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
            // A new game of its own, as the patients of the shared game depend on what other tests
            // did there. Its guide talks first; the bus with the first patients comes after it.
            // Each part's output ends where the host answers `click part-N`.
            var (data, assets) = GameHost.NewGame("{}");
            var parts = GameHost.RunProcess(data, assets, "frames 100", "click Anchor/Agree", GameHost.LogIn, "frames 300", "click MaskRoot", "frames 90",
                "click MaskRoot", "frames 3600", "show Go_PatientBg/Tx_Patient", "click Btn_Patinets", "frames 40", "show UIPatientsView", "click part-1",
                // Details of the mild cases lead to their list, and a row to that patient.
                "click Content/Item(Clone)/BtnDetails", "frames 40", "show UIStaffManagerView/Go_PatientPage", "tree ScrollEx_Patients", "click part-2",
                "click PatientItem(Clone)/Btn", "frames 60", "show UIPatientDetailView", "click part-3",
                // The state page shows the lowest needs and keeps them up to date as they fall.
                "click Tab/Btn_State", "frames 30", "show UIPatientDetailView", "click part-4",
                "frames 1800", "show UIPatientDetailView").Split("no active object at part-");

            var patients = Regex.Match(parts[0], @"Tx_Patient: ([1-9]\d*/\d+)").Groups[1].Value;
            Assert.NotEmpty(patients);
            Assert.Contains("Top/Tx_PatientsCount: " + patients, parts[0]);
            Assert.Contains("Info/PatientCount: " + patients, parts[0]);

            var name = Regex.Match(parts[1], @"PatientItem\(Clone\)/Name: (.+)").Groups[1].Value.Trim();
            // A need is low below a fraction of its maximum: the rows' low-need icons (three needs
            // each) are no more than the header's count of low patients allows.
            var low = (int)GameHost.Number(parts[1], @"Tx_PatientLowCount: \w+: (\d+) low");
            Assert.InRange(Regex.Matches(parts[1], @"/Attribute/Child").Count, 0, 3 * low);
            Assert.Contains("Tx_Name: " + name, parts[2]);
            Assert.Matches(@"Tx_SleepDay: \d+ nights to go", parts[2]);

            var before = Figures(parts[3]);
            Assert.Matches(@"(Sanity|Mood|Faith) <color=#\w+>\d+%", before);
            Assert.NotEqual(before, Figures(parts[4]));
        }
    }
}
