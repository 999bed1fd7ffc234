using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.GlobalMapMenu;
using Assets.ViewModel.Base.Forms.Mail;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The menus that a tap on the global map opens over a sector.
    /// </summary>
    public class GlobalMapPopupsTests : FormJobs
    {
        [Fact]
        public void ASectorsMenuShowsItsOwnerAndPositionOffersAnInvitationAndOpensTheDialogWithHim()
        {
            SignedInSession.Run(() => AppModel.UserNotes.Update(new UserNote { Id = 880088, Level = 12, UserName = "Raider", SectorName = "Dunes", MapPos = new MapPos(40, 60) }));
            // AvatarContext and GlobalMapSectorContext open the menu with the sector's known note.
            var menu = OpenPopup<GlobalMapSectorMenuContext>(AppViewModel.Popups, PopupType.GlobalMapSectorMenuPopup, SignedInSession.Run(() => AppModel.UserNotes[880088]));

            Assert.Equal("Raider", menu.User.UserName.Value);
            Assert.Equal(40, menu.Coordinates.MapPos.Value.X);
            Assert.Equal(60, menu.Coordinates.MapPos.Value.Y);
            Assert.True(menu.IviteToAlliance.Value);

            var dialog = FormSteps.OpenedForm<MailDialogFormContext>(FormType.MailDialogForm, menu.OnOpenDialogClick);
            Assert.Equal(880088, dialog.CurrentState.DialogUserId);
        }
    }
}
