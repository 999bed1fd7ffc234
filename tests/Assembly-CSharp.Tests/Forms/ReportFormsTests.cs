/*
 * Tests two report forms: a monster battle report built from a message written into the user, and
 * the report settings form that saves loss thresholds. The monster test swaps the static monster
 * data and adds the message inside SignedInSession.Run, then refreshes the view models before
 * reading the report. Both the data and the message are removed in finally. The settings test
 * picks dropdown indexes, saves, and reads the thresholds back from the user model.
 */
using System.Globalization;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Localization;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.ReportSettings;
using Assets.ViewModel.Base.Forms.Advisers;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class ReportFormsTests : FormJobs
    {
        [Fact]
        public void TheMonsterBattleReportSumsTheStrikesOfEachKindAndShowsTheMonster()
        {
            // The user's id is read inside the session and written into the message under the key
            // "a".
            var userId = SignedInSession.Run(() => AppModel.UserId);
            // Three strikes: two of type 0 with counts 2 and 3, and one of type 1 with count 1.
            var message = ("{\"h\":{\"i\":9001},\"b\":{\"t\":20,\"b\":{\"o\":21,\"a\":" + userId + ",\".ma\":{\"es\":12,\"hl\":0,\"mt\":5,\"s\":["
                + "{\"t\":0,\"c\":2,\"d\":100},{\"t\":1,\"c\":1,\"d\":300},{\"t\":0,\"c\":3,\"d\":50}]}}}}").FromJsonStr<Message>(false);
            // One monster with id 5, level 7 and health 1000, the values the report shows below.
            var monsters = "{\"m\":[{\"i\":5,\"l\":7,\"h\":1000}],\"s\":[]}".FromJsonStr<StaticMonsterData>(false);
            StaticMonsterData savedMonsters = null;
            SignedInSession.Run(() =>
            {
                // The program's localizer has a culture, which dates its reports; the test
                // thread's has none.
                var localizer = (NguiLocalizerWrapper)Localizer.Instance;
                // Keeps a culture that is already set and falls back to en-US only when there is
                // none.
                localizer.CurrentCulture = localizer.CurrentCulture ?? new CultureInfo("en-US");
                savedMonsters = StaticData.Current.MonsterData;
                StaticData.Current.MonsterData = monsters;
                using (var user = AppModel.ReadUser())
                {
                    user.Messages.Messages.Add(message);
                }
            });
            try
            {
                var report = OpenForm<MonsterBattleContext>(FormType.MonsterBattleReportForm, new MonsterBattleContext.State { MessageId = 9001 });
                // The refresh pushes the new data into the opened form before its values are read.
                SignedInSession.Run(() => AppViewModel.RefreshQueue.Refresh());

                Assert.Equal(7, report.MonsterLevel.Value);
                Assert.Equal(1000, report.MonsterMaxHealth.Value);
                Assert.True(report.IsMonsterKilled.Value);
                // The 12 energy comes straight from the message.
                Assert.Equal(12, report.EnergySpent.Value);
                // The simple strikes in one section (2 + 3), the critical one in another.
                Assert.Equal(new[] { 5, 1 }, report.Strikes.Select(s => s.StrikesCount.Value).ToArray());
                Assert.True(report.Report.IsMonster.Value);
            }
            finally
            {
                SignedInSession.Run(() =>
                {
                    StaticData.Current.MonsterData = savedMonsters;
                    using (var user = AppModel.ReadUser())
                    {
                        user.Messages.Messages.Remove(message);
                    }
                });
            }
        }

        [Fact]
        public void TheReportSettingsFormShowsTheThresholdsAndSavesTheChosenOnes()
        {
            // The settings form opens with no state.
            var settings = OpenForm<ReportsSettingsContext>(FormType.ReportSettingsForm);

            // The new user has no thresholds: each line shows "off" (-1), its first option.
            Assert.Equal(3, settings.Items.Count);
            Assert.All(settings.Items, item => Assert.Equal(-1, item.SelectedPercent));
            // The third line has no toggle, and only the second line's Active is set below.
            Assert.False(settings.Items[2].HasToogle.Value);

            SignedInSession.Run(() =>
            {
                // Own sector: 2 %; emitters: 5 %.
                settings.Items[0].Dropdown.SetIndex(3);
                settings.Items[1].Dropdown.SetIndex(3);
                // The toggle on the second line is read back as IgnoreSuccesTowerGuardDefense set
                // to true.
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
                    // The untouched reinforcement line stays at -1, off.
                    Assert.Equal(-1, user.Messages.BattleReportReinforcementLossesThreshold);
                }
            });
        }
    }
}
