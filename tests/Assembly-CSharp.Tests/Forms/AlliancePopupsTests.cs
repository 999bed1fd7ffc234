/*
 * Opens the alliance achievement info popup against a replaced list of alliance achievement types
 * and checks the texts it builds. Each test swaps StaticData's types for a single type parsed from
 * JSON, with one goal value per level. The old list is put back in finally, because static data is
 * shared by every test.
 */
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Clans;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The alliance achievement's info popup.
    /// </summary>
    public class AlliancePopupsTests : FormJobs
    {
        [Fact]
        public void TheAchievementInfoShowsTheReachedGoalAndTheProgressToTheNextLevel()
        {
            var types = SignedInSession.Run(() => StaticData.Current.AllianceData.AchievementTypes);
            // The type has three levels with goals of 10, 50 and 200, and its goal and progress
            // templates take numbers in their placeholders.
            SignedInSession.Run(() => StaticData.Current.AllianceData.AchievementTypes =
                "[{\"i\":1,\"n\":{\"c\":\"Steel\"},\"g\":{\"c\":\"Win {0} battles\"},\"p\":{\"c\":\"{0} of {1}\"},\"li\":[{\"v\":10,\"b\":{\"o\":5}},{\"v\":50,\"b\":{\"o\":10}},{\"v\":200,\"b\":{\"o\":20}}]}]"
                    .FromJsonStr<AllianceAchievementType[]>());
            try
            {
                // The state is this type at level 1 with progress 20. That gives 1/3, a reached
                // goal of 10 from the first level, a next goal of 50 from the second, and a
                // progress text of 20 of 50.
                var info = OpenPopup<AllianceAchievementInfoPopupContext>(AppViewModel.Popups, PopupType.AllianceAchievementInfoPopup,
                    new AllianceAchievementInfoPopupContext.State(AllianceAchievementTypeId.BrotherhoodOfSteel, 1, 20));

                Assert.Equal("Steel", info.Header.Value);
                Assert.Equal("1/3", info.LevelFromMax.Value);
                Assert.Equal("Win [82BDF9]10[-] battles", info.GoalText.Value);
                Assert.False(info.IsMaxLevel.Value);
                Assert.Equal("Win [82BDF9]50[-] battles", info.NextGoalText.Value);
                Assert.Equal("20 of 50", info.CurrentText.Value);
            }
            finally
            {
                SignedInSession.Run(() => StaticData.Current.AllianceData.AchievementTypes = types);
            }
        }

        [Fact]
        public void TheAchievementInfoOfALevelPastTheKnownOnesShowsTheLastGoal()
        {
            var types = SignedInSession.Run(() => StaticData.Current.AllianceData.AchievementTypes);
            // This type has only two levels, with goals of 10 and 50, and two sprite entries.
            SignedInSession.Run(() => StaticData.Current.AllianceData.AchievementTypes =
                "[{\"i\":1,\"n\":{\"c\":\"Steel\"},\"g\":{\"c\":\"Win {0} battles\"},\"li\":[{\"v\":10,\"b\":{\"o\":5}},{\"v\":50,\"b\":{\"o\":10}}],\"gi\":{\"b\":\"none\",\"l\":[{\"i\":\"one\"},{\"i\":\"two\"}]}}]"
                    .FromJsonStr<AllianceAchievementType[]>());
            try
            {
                // Level 3 is past both known levels, so the popup takes the last level's sprite
                // and goal of 50 and reports the maximum level.
                var info = OpenPopup<AllianceAchievementInfoPopupContext>(AppViewModel.Popups, PopupType.AllianceAchievementInfoPopup,
                    new AllianceAchievementInfoPopupContext.State(AllianceAchievementTypeId.BrotherhoodOfSteel, 3, 90));

                Assert.Equal("two", info.SpriteName.Value);
                Assert.Equal("Win [82BDF9]50[-] battles", info.GoalText.Value);
                Assert.True(info.IsMaxLevel.Value);
            }
            finally
            {
                SignedInSession.Run(() => StaticData.Current.AllianceData.AchievementTypes = types);
            }
        }
    }
}
