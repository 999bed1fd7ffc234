/*
 * Tests the popups that open over a sector of the global map. The sector menu is opened on another
 * user's note, and the tests check its owner, its coordinates, its alliance invitation and the
 * mail dialog it opens. A mine location's view must follow a renamed note. The spying order from
 * the menu raises a warnings popup and then the send troops form. The last test changes shared
 * static data and the user's registration time, and puts both back in a finally block so later
 * tests see the old values.
 */
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.GlobalMapMenu;
using Assets.ViewModel.Base.Forms.Mail;
using Assets.ViewModel.Base.Forms.SendTroops;
using Assets.ViewModel.Base.Popups;
using Assets.Model.Base.Gameplay.Troops;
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
            // The note is stored under id 880088 before the menu opens, so the menu reads its name
            // and position from that entry, and the dialog later carries the same id.
            SignedInSession.Run(() => AppModel.UserNotes.Update(new UserNote { Id = 880088, Level = 12, UserName = "Raider", SectorName = "Dunes", MapPos = new MapPos(40, 60) }));
            // AvatarContext and GlobalMapSectorContext open the menu with the sector's known note.
            var menu = OpenPopup<GlobalMapSectorMenuContext>(AppViewModel.Popups, PopupType.GlobalMapSectorMenuPopup, SignedInSession.Run(() => AppModel.UserNotes[880088]));

            Assert.Equal("Raider", menu.User.UserName.Value);
            Assert.Equal(40, menu.Coordinates.MapPos.Value.X);
            Assert.Equal(60, menu.Coordinates.MapPos.Value.Y);
            Assert.True(menu.IviteToAlliance.Value);

            // The dialog form is reached through the menu's dialog handler, and its state must
            // hold the sector owner's id, so the handler passes the note's user on.
            var dialog = OpenFormBy<MailDialogFormContext>(FormType.MailDialogForm, menu.OnOpenDialogClick);
            Assert.Equal(880088, dialog.CurrentState.DialogUserId);
        }

        [Fact]
        public void AMineOnTheMapShowsTheNameOfItsNewNote()
        {
            // The first mine type from the static data is used so that the location note refers to
            // a type that exists.
            var type = SignedInSession.Run(() => StaticData.Current.MineData.MineTypes[0].TypeId);
            var mine = new GlobalMapLocationContext();
            // Set, Enable, Refresh, a second Set and Refresh run in one session call. The first
            // refresh draws the note named Old, and the second must pick up the note that replaces
            // it under the same id 7201 and position. Disable comes only after that.
            SignedInSession.Run(() =>
            {
                mine.Set(new LocationNote { Id = 7201, Name = "Old", MapPos = new MapPos(3, 4), MineInfo = new LocationNoteMineData { TypeId = type } });
                mine.Enable();
                AppViewModel.RefreshQueue.Refresh();
                mine.Set(new LocationNote { Id = 7201, Name = "New", MapPos = new MapPos(3, 4), MineInfo = new LocationNoteMineData { TypeId = type } });
                AppViewModel.RefreshQueue.Refresh();
                mine.Disable();
            });

            // The view must show New, so setting a note with the same id replaces what the view
            // shows.
            Assert.Equal("New", mine.View.Value.LocationName);
        }

        [Fact]
        public void SpyingOnAShieldedPlayerFromUnderTheNoviceShieldListsBothWarningsAndGoesOnOnOk()
        {
            // The skilled user day count is kept here and restored in the finally block because
            // the static data is shared with later tests.
            var skilledDays = 0;
            EditStatic(data =>
            {
                skilledDays = data.SkilledUserDays;
                data.SkilledUserDays = 30;
            });
            // The user signed up yesterday, so the novice shield still covers him; his sector is
            // on the map.
            EditUser(u => u.RawGameData.MapPos = new MapPos(10, 10));
            // The real registration time is saved so the finally block can restore it after it is
            // moved to one day ago.
            var registered = SignedInSession.Run(() => AppModel.UserNotes[AppModel.UserId].RegistrationTime);
            SignedInSession.Run(() => AppModel.UserNotes[AppModel.UserId].RegistrationTime = AppModel.ServerTime.UtcNow.AddDays(-1));
            try
            {
                // The target's sector shield lasts one more day, which gives the shielded player
                // warning next to the novice shield warning.
                SignedInSession.Run(() => AppModel.UserNotes.Update(new UserNote { Id = 880099, Level = 30, UserName = "Warden", MapPos = new MapPos(41, 61), SectorShieldUntil = AppModel.ServerTime.UtcNow.AddDays(1) }));
                var menu = OpenPopup<GlobalMapSectorMenuContext>(AppViewModel.Popups, PopupType.GlobalMapSectorMenuPopup, SignedInSession.Run(() => AppModel.UserNotes[880099]));

                var warnings = OpenPopupBy<UserInteractionWarningsPopupContext>(AppViewModel.Alerts, PopupType.UserInteractionWarningsPopup, menu.OnIntelligence);

                // Two warnings are expected, and IsLast is set only on the second of them.
                Assert.Equal(new[] { false, true }, warnings.Warnings.Select(w => w.IsLast.Value));
                // OK on the warnings goes on to the send troops form, which must carry the
                // intelligence order started by the menu's spying handler.
                var send = OpenFormBy<SendTroopsContext>(FormType.SendTroopsForm, warnings.OnOkButton);
                Assert.Equal(TroopsOrderId.Intelligence, send.CurrentState.OrderId);
            }
            finally
            {
                // Both values are restored even when an assertion fails, so the shared session
                // does not keep a novice user or 30 skilled days.
                EditStatic(data => data.SkilledUserDays = skilledDays);
                SignedInSession.Run(() => AppModel.UserNotes[AppModel.UserId].RegistrationTime = registered);
            }
        }
    }
}
