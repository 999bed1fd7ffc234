/*
 * Drives three popups reached from a message or its author through the shared FormJobs helpers.
 * Each test opens a popup by its trigger or from a built state, acts on it inside
 * SignedInSession.Run, and checks both the popup's values and what reached the user model or a
 * callback. The note test writes through the bookmark button to the user's known users and then
 * waits for the alerts layer to empty. The two action tests check how a coordinate pair in a
 * message's text turns into the go-to button's label.
 */
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Forms.Chat;
using Assets.ViewModel.Base.Forms.Mail;
using Assets.ViewModel.Base.Popups;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The popups opened from a message or its author: the note on a player, the actions on a
    /// player's message and on a message with a link to coordinates.
    /// </summary>
    public class MessagePopupsTests : FormJobs
    {
        /// <summary>
        /// Id of the bookmarked player; the reply test uses Player + 1 as its message author.
        /// </summary>
        private const long Player = 770077;

        [Fact]
        public void TheNoteOnAPlayerKeepsTheChosenTypeAndTheTrimmedCommentAndRedrawsItsBookmark()
        {
            var bookmark = new BookmarkButtonContext();
            // Binds the bookmark to the player before its popup opens, so OpenNotesPopup edits
            // that player's note.
            SignedInSession.Run(() => bookmark.Set(Player));

            // Opened through the bookmark's own action on the alerts layer, as a click would,
            // rather than from a built state.
            var note = OpenPopupBy<MailNotePopupContext>(AppViewModel.Alerts, PopupType.MailNotePopup, bookmark.OpenNotesPopup);

            // With no note saved yet for this player, the popup offers to create one and not to
            // delete one.
            Assert.True(note.CanCreateNote.Value);
            Assert.False(note.CanDeleteNote.Value);
            SignedInSession.Run(() =>
            {
                // Tab 3 comes back below as the Revenge type, and the comment's outer spaces are
                // gone after OK.
                note.TabIndex.Set(3);
                note.NoteText.Set("  his troops leave at dawn ");
                note.OnOkClicked();
            });

            var saved = ReadUser(user => user.KnownUsers.GetFavoriteUser(Player));
            Assert.Equal(FavoriteUserTypeId.Revenge, saved.TypeId);
            Assert.Equal("his troops leave at dawn", saved.Comment);
            // The bookmark's sprite id equals the note type's integer value, so the button shows
            // the new type without being set again.
            Assert.Equal((int)FavoriteUserTypeId.Revenge, bookmark.NoteSpriteId.Value);
            // The popup closes on a later step, so the session is stepped until the alerts layer
            // reports no open popup.
            SignedInSession.StepUntil(() => AppViewModel.Alerts.OpenedPopupType == null, "the note popup to close");
        }

        [Fact]
        public void ACoordinatesLinkInAMessageOffersItsPositionAndTheMessagesWebLinks()
        {
            // The coords link carries 15:40, and the text holds one https address and one bare www
            // address.
            var actions = OpenPopupBy<ChatNonUserInteractionPopupContext>(AppViewModel.Popups, PopupType.ChatNonUserInteractionPopup, () =>
                UrlHelper.OpenPopupWithCoordsUrl("coords:15:40", "gather at 15:40, see https://example.org/guide and www.example.net/map"));

            // Both the https address and the bare www address count as links.
            Assert.Equal(2, actions.Links.Count);
            Assert.True(actions.MessageHasLinks.Value);
            Assert.True(actions.MessageHasCoords.Value);
            // The button text ends in the parsed position: x from the first number, y from the
            // second.
            Assert.EndsWith("(x: 15; y: 40)", actions.GoToCoordsButtonText.Value);
        }

        [Fact]
        public void APlayersMessageOffersItsCoordinatesAndRepliesToHimByName()
        {
            string replyTo = null;
            // The author's user note supplies the name that the reply hands back.
            SignedInSession.Run(() => AppModel.UserNotes.Update(new UserNote { Id = Player + 1, UserName = "Scout" }));
            // The state a chat message's OnClick opens the popup with: its author and text.
            var actions = OpenPopup<ChatUserInteractionPopupContext>(AppViewModel.Popups, PopupType.ChatUserInteractionPopup, new ChatUserInteractionPopupContext.State
            {
                CurrentUserId = Player + 1, Message = "regroup at 22:33", ReplyAction = name => replyTo = name
            });

            // The 22:33 in the plain message text is read as coordinates, although no coords link
            // is given.
            Assert.True(actions.IsMessageHaveCoords.Value);
            Assert.EndsWith("(x: 22; y: 33)", actions.GoToCoordsButtonText.Value);
            Assert.False(actions.UserIsModerator.Value);
            // Reply passes the author's name from the user note to ReplyAction, here "Scout".
            SignedInSession.Run(actions.OnReplyClick);

            Assert.Equal("Scout", replyTo);
        }
    }
}
