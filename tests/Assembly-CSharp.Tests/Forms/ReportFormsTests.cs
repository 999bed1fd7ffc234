using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.ReportSettings;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class ReportFormsTests : FormJobs
    {
        [Fact]
        public void TheReportSettingsFormShowsTheThresholdsAndSavesTheChosenOnes()
        {
            var settings = OpenForm<ReportsSettingsContext>(FormType.ReportSettingsForm);

            // The new user has no thresholds: each line shows "off" (-1), its first option.
            Assert.Equal(3, settings.Items.Count);
            Assert.All(settings.Items, item => Assert.Equal(-1, item.SelectedPercent));
            Assert.False(settings.Items[2].HasToogle.Value);

            SignedInSession.Run(() =>
            {
                // Own sector: 2 %; emitters: 5 %.
                settings.Items[0].Dropdown.SetIndex(3);
                settings.Items[1].Dropdown.SetIndex(3);
                settings.Items[1].Active.Set(true);
                settings.OnSaveClicked();
            });

            SignedInSession.Run(() =>
            {
                using (var user = AppModel.ReadUser())
                {
                    Assert.Equal(2, user.Messages.BattleReportOwnSectorLossesThreshold);
                    Assert.Equal(5, user.Messages.BattleReportTowerLossesThreshold);
                    Assert.True(user.Messages.IgnoreSuccesTowerGuardDefense);
                    Assert.Equal(-1, user.Messages.BattleReportReinforcementLossesThreshold);
                }
            });
        }
    }
}
