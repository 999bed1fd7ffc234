/*
 * Opens two picker popups from a built State and checks what each hands back through the state's
 * callback once it is confirmed. The calculator tests type keys inside SignedInSession.Run and
 * read the field string passed on OK, in one case after deleting digits below the maximum and in
 * the other after typing past the maximum. The ranks test checks which indexes the picker locks
 * and which ranks it returns when the academy is off.
 */
using System.Collections.Generic;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.ViewModel.Base.TDR.Popups;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The popups that pick a value for the form under them: the calculator and the ranks picker.
    /// </summary>
    public class PickerPopupsTests : FormJobs
    {
        [Fact]
        public void TheCalculatorKeepsTheTypedAmountInItsBoundsAndHandsItBackOnOk()
        {
            // Stays null unless OK runs the callback, so result.Value throws if the popup never
            // reported back.
            CalculatorDataFields? result = null;
            var calculator = OpenPopup<CalculatorPopupContext>(AppViewModel.Popups, PopupType.CalculatorPopup, new CalculatorPopupContext.State
            {
                SimpleValue = true,
                MinValue = 1,
                MaxValue = 250,
                FirstInitialValue = 250,
                OnOkClickAction = data => result = data
            });

            // The first field starts at FirstInitialValue, 250.
            Assert.Equal("250", calculator.TargetXPos.Value);
            SignedInSession.Run(() =>
            {
                // Two deletes take 250 down to 2, and the 7 then makes 27, which lies inside 1 to
                // 250.
                calculator.OnClick(CalculatorPopupContext.KeyDel);
                calculator.OnClick(CalculatorPopupContext.KeyDel);
                calculator.OnClick("7");
                calculator.OnClick(CalculatorPopupContext.KeyOK);
            });

            Assert.Equal("27", result.Value.FirstField);
            // Closing follows OK on a later step, so the session is stepped until the popups layer
            // is empty.
            SignedInSession.StepUntil(() => AppViewModel.Popups.OpenedPopupType == null, "the calculator to close");
        }

        [Fact]
        public void TheCalculatorStopsATenDigitAmountAtALargeMaximum()
        {
            CalculatorDataFields? result = null;
            var calculator = OpenPopup<CalculatorPopupContext>(AppViewModel.Popups, PopupType.CalculatorPopup, new CalculatorPopupContext.State
            {
                SimpleValue = true,
                MinValue = 0,
                MaxValue = 500000000,
                OnOkClickAction = data => result = data
            });

            SignedInSession.Run(() =>
            {
                // Typing 6 and nine zeros would give 6000000000, past both the 500000000 maximum
                // and the int range; the field stops at the maximum.
                foreach (var key in "6000000000")
                    calculator.OnClick(key.ToString());
                calculator.OnClick(CalculatorPopupContext.KeyOK);
            });

            Assert.Equal("500000000", result.Value.FirstField);
        }

        [Fact]
        public void TheRanksPickerKeepsTheTopRanksAndDropsTheTraineesWithoutAnAcademy()
        {
            List<AllianceMemberRankId> chosen = null;
            var ranks = OpenPopup<AllianceChangeRankPopupContext>(AppViewModel.OverlayForms, PopupType.AllianceChangeRankPopup, new AllianceChangeRankPopupContext.State
            {
                RankIds = new List<AllianceMemberRankId> { AllianceMemberRankId.Elite, AllianceMemberRankId.Trainee },
                ShouldReturnSelected = true,
                Callback = r => chosen = r,
                AcademyEnabled = false
            });

            Assert.True(ranks.IsMultiselectable.Value);
            // The first two indexes are locked in the list the picker shows.
            Assert.Equal(new List<int> { 0, 1 }, ranks.LockedIndexes.Value);
            // Inside SignedInSession.Run, the set button passes the chosen ranks to Callback.
            SignedInSession.Run(() => ranks.OnSetButtonClick());

            // Elite is kept and Leader and Deputy are added ahead of nothing else, while the
            // Trainee passed in is not returned with the academy off.
            Assert.Equal(new[] { AllianceMemberRankId.Elite, AllianceMemberRankId.Leader, AllianceMemberRankId.Deputy }, chosen);
        }
    }
}
