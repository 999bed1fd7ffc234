using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.SelectAvatar;
using Assets.ViewModel.Base.Popups;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The popups of the senate's statistics of the user: the avatar picker and the detailed
    /// list behind a statistic.
    /// </summary>
    public class SenatePopupsTests : FormJobs
    {
        [Fact]
        public void TheAvatarPickerMarksTheSectorsAvatarAndSetsTheChosenOne()
        {
            var current = ReadUser(user => user.Sector.Avatar);
            EditStatic(data => data.AvailableUserAvatars = new[] { current, "avatar_7", "avatar_8" });

            // SenateUserStatsTabContext opens the picker for the user's own stats, with no state.
            var picker = OpenPopup<SelectAvatarContext>(AppViewModel.OverlayForms, PopupType.SelectAvatarPopup);

            Assert.Equal(new[] { true, false, false }, picker.Avatars.Select(a => a.ItemSelected.Value));
            SignedInSession.Run(picker.Avatars.ElementAt(2).OnClick);
            Assert.Equal(new[] { false, false, true }, picker.Avatars.Select(a => a.ItemSelected.Value));

            Assert.Contains("avatar_8", FormSteps.Sent("SetAvatar", picker.OnSetButtonClick).Body);
            SignedInSession.StepUntil(() => AppViewModel.OverlayForms.OpenedPopupType == null, "the picker to close");
            Assert.Equal("avatar_8", ReadUser(user => user.Sector.Avatar));
        }

        [Fact]
        public void TheEnemiesStatisticListsTheKnownEnemiesNewestFirst()
        {
            SignedInSession.Run(() =>
            {
                AppModel.UserNotes.Update(new UserNote { Id = 990001, UserName = "Wolf" });
                AppModel.UserNotes.Update(new UserNote { Id = 990002, UserName = "Hawk" });
            });
            // The one without a known note is left out.
            EditUser(user =>
            {
                user.KnownUsers.AddEnemy(990001);
                user.KnownUsers.AddEnemy(990003);
                user.KnownUsers.AddEnemy(990002);
            });

            // The state SenateUserStatsTabContext opens the popup with for the enemies' count.
            var stats = OpenPopup<DetailedStatsPopupContext>(AppViewModel.OverlayForms, PopupType.DetailedStatsPopup, new DetailedStatsPopupContext.State { InfoType = DetailedStatsPopupContext.InfoPopupType.Enemies });

            Assert.Equal(new[] { "Hawk", "Wolf" }, stats.Details.Select(d => d.Description.Value));
            Assert.Equal(new[] { "# 1", "# 2" }, stats.Details.Select(d => d.Value.Value));
            Assert.Equal("2", stats.DescriptionValue.Value);
        }
    }
}
