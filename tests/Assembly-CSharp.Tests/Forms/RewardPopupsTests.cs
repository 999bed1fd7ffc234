/*
 * Each test swaps in small, known reward numbers in the static data and checks what the level-up
 * and loyalty popups show, or what the experience code adds, against those numbers. The
 * constructor saves four static values before overwriting them, and Dispose writes them back so
 * every test sees the same figures. Dispose also re-initializes the loyalty manager, because the
 * loyalty test leaves it holding a bonus. Work on the model and popup actions go through
 * SignedInSession.Run, and waits use StepUntil.
 */
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The popups that tell the user of a reward: a new level's crystals and the daily loyalty
    /// bonus, on static data that gives 5 crystals and 2 mobilizers a level and 10 to 50 a
    /// loyalty day.
    /// </summary>
    public class RewardPopupsTests : FormJobs
    {
        /// <summary>
        /// These hold the static values the constructor replaces, so Dispose can restore them. The
        /// constructor assigns new array and dictionary objects rather than editing the old ones,
        /// so the saved references still hold the old contents.
        /// </summary>
        private int _savedCrystalsForLevel;
        private int[] _savedLoyaltyBonuses;
        private int _savedLoyaltyDays;
        private Dictionary<int, int> _savedMobilizers;

        public RewardPopupsTests()
        {
            EditStatic(data =>
            {
                _savedCrystalsForLevel = data.UserLevelData.GoldMoneyForLevelUp;
                _savedLoyaltyBonuses = data.LoyaltyEveryDayBonuses;
                _savedLoyaltyDays = data.LoaltyProgramDays;
                _savedMobilizers = data.UserLevelData.MobilizersForLevel;
                // At 5 crystals a level, a rise from level 4 to 7 is three levels, so the level-up
                // test expects 3 × 5 = 15.
                data.UserLevelData.GoldMoneyForLevelUp = 5;
                // This is one bonus per loyalty day, so day N's reward is entry N-1. The five
                // entries match the five program days set on the next line.
                data.LoyaltyEveryDayBonuses = new[] { 10, 20, 30, 40, 50 };
                data.LoaltyProgramDays = 5;
                // Each of levels 1 to 4 gives two mobilizers, which is the count the mobilizer
                // test expects for one level gained.
                data.UserLevelData.MobilizersForLevel = new Dictionary<int, int> { { 1, 2 }, { 2, 2 }, { 3, 2 }, { 4, 2 } };
            });
        }

        public override void Dispose()
        {
            base.Dispose();
            // This clears the bonus and day index that the loyalty test set with Init(35, 2), so a
            // later test does not find a bonus left over.
            SignedInSession.Run(() => AppModel.LoyaltyManager.Init(0, null));
            EditStatic(data =>
            {
                data.UserLevelData.GoldMoneyForLevelUp = _savedCrystalsForLevel;
                data.LoyaltyEveryDayBonuses = _savedLoyaltyBonuses;
                data.LoaltyProgramDays = _savedLoyaltyDays;
                data.UserLevelData.MobilizersForLevel = _savedMobilizers;
            });
        }

        [Fact]
        public void ANewLevelGivesTheCrystalsOfEveryLevelGainedAndRunsItsCallbackOnClose()
        {
            // The callback sets this flag, so the test can check that closing the popup ran it.
            var called = false;
            // The state LevelUpManagerContext opens the popup with when the level rises.
            var levelUp = OpenPopup<LevelUpContext>(AppViewModel.Alerts, PopupType.LevelUpPopup, new LevelUpContext.State
            {
                OldLevel = 4, NewLevel = 7, Experience = 900, Callback = () => called = true
            });

            // Three levels gained at 5 crystals each gives "15". It is shown as text on the
            // popup's only gift.
            Assert.Equal("15", levelUp.Gifts.Single().Count.Value);
            // Only the end of the level text, the new level, is checked; whatever precedes it is
            // left alone.
            Assert.EndsWith(" 7", levelUp.Level.Value);
            // Closing must run the state's Callback, which the next assertion checks.
            SignedInSession.Run(levelUp.ClosePopup);

            Assert.True(called);
            // The test waits for the alerts layer to have no open popup, so the next test starts
            // without this one.
            SignedInSession.StepUntil(() => AppViewModel.Alerts.OpenedPopupType == null, "the level-up popup to close");
        }

        [Fact]
        public void ExperienceReachingTheSecondLevelRaisesTheUsersLevelAndOpensTheLevelUpPopupOnce()
        {
            var levelUp = OpenPopupOnceBy<LevelUpContext>(AppViewModel.Alerts, PopupType.LevelUpPopup, () =>
            {
                using (var user = AppModel.EditUser())
                {
                    // The user gets exactly the points still missing to PointsForLevel[1], the
                    // threshold this test treats as level 2. For example, a user at 0 experience
                    // with a threshold of 100 would get 100.
                    user.Experience.AddPoints(new RewardUndoState(), StaticData.Current.UserLevelData.PointsForLevel[1] - user.Experience.Experience);
                }
            });

            // After crossing the first threshold, the popup is expected to end its level text with
            // " 2".
            Assert.EndsWith(" 2", levelUp.Level.Value);
        }

        [Fact]
        public void ALevelGainedAndTakenBackAddsAndRemovesTheMobilizersOfThatLevelOnly()
        {
            var changes = SignedInSession.Run(() =>
            {
                using (var user = AppModel.EditUser())
                {
                    // This is the mobilizer count before any change; both results below are
                    // measured against it.
                    var before = user.RawGameData.AllianceData.MobilizersCount;
                    // AddPoints and RemovePoints are given the same undo state, so the removal can
                    // take back what the gain handed out.
                    var undo = new RewardUndoState();
                    // PointsForLevel indexed by the current level is the next threshold, as [1] is
                    // level 2 in the test above. Subtracting the experience already held gives the
                    // exact points needed to rise one level.
                    var points = StaticData.Current.UserLevelData.PointsForLevel[user.Experience.Level] - user.Experience.Experience;
                    user.Experience.AddPoints(undo, points);
                    // These are the mobilizers the level-up added.
                    var gained = user.RawGameData.AllianceData.MobilizersCount - before;
                    user.Experience.RemovePoints(undo, points);
                    // The second entry is the net change after the points are removed again.
                    return new[] { gained, user.RawGameData.AllianceData.MobilizersCount - before };
                }
            });

            // {2, 0} means the level added 2 mobilizers, and taking the points back removed
            // exactly those 2.
            Assert.Equal(new[] { 2, 0 }, changes);
        }

        [Fact]
        public void TheLoyaltyBonusShowsTheDayAfterTheSignInsIndexWithItsBonusAndTheDaysRewards()
        {
            // The sign-in hands the manager the bonus and the zero-based day index.
            var loyalty = OpenPopupBy<LoyaltyPopupContext>(AppViewModel.OverlayForms, PopupType.LoyaltyPopup, () =>
            {
                // A bonus of 35 with zero-based day index 2 should be shown as day 3. Since 35
                // appears nowhere in the day table, the check proves the popup shows the passed
                // bonus rather than a table entry.
                AppModel.LoyaltyManager.Init(35, 2);
                // TryShow is what opens the popup; Init alone only hands the manager its values.
                AppModel.LoyaltyManager.TryShow();
            });

            // The day index of 2 is shown one-based, as day 3.
            Assert.Equal(3, loyalty.CurrentDay.Value);
            Assert.Equal(35, loyalty.CurrentDayReward.Value);
            // The five day labels are expected to show the constructor's table in order.
            Assert.Equal(new[] { 10, 20, 30, 40, 50 }, new[] { loyalty.Day1Reward, loyalty.Day2Reward, loyalty.Day3Reward, loyalty.Day4Reward, loyalty.Day5Reward }.Select(d => d.Value));
        }
    }
}
