/*
 * Tests the mail form, the dialog form, the news details form and the chat against the signed-in
 * session. They cover unread dialog counts, a dialog being marked read and sending an answer, news
 * paging, news that is no longer in the list, news brought by a sign-in, the news map button, a
 * contact search whose answer arrives late, and the chat's rooms, sending and reply popup.
 * Messages and notes go into the user's data through EditUser or the session, and server answers
 * are queued with SetNextAnswer. Sent requests are checked by their body text. Tests that wait on
 * later updates step the session until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Chat;
using Assets.Model.Base.Gameplay.AutoRefresh;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.Chat;
using Assets.ViewModel.Base.Forms.Mail;
using Json;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The mail form, a dialog, a news item and the chat, on the user's messages and the chat
    /// rooms.
    /// </summary>
    public class MailFormsTests : FormJobs
    {
        /// <summary>
        /// The user who writes to the signed-in user. The tests use Writer and Writer plus 1, 2 and
        /// 3 so that each test talks to a different user and their dialogs do not mix.
        /// </summary>
        private const long Writer = 7001;

        public MailFormsTests()
        {
            WithCulture();
        }

        /// <summary>
        /// Adds one user message with the given header id, sent from userId to the signed-in user,
        /// inside an edit of the user so the mail counters and dialog state see it.
        /// </summary>
        private static void AddUnreadMessageFrom(long userId, long id)
        {
            EditUser(user =>
            {
                // The new user's mail comes without a black list.
                if (user.RawGameData.MessageData.BlackList == null)
                {
                    // An empty black list is put in place before the message is added, so the
                    // message code never reads a null list.
                    user.RawGameData.MessageData.BlackList = new List<long>();
                }
                user.Messages.AddMessage(new Message
                {
                    Header = new MessageHeader { Id = id },
                    Body = new MessageBody { TypeId = MessageTypeId.UserMessage, UserIdFrom = userId, UserIdTo = AppModel.UserId, Time = DateTime.UtcNow, Text = "Hello" }
                }, true);
            });
        }

        [Fact]
        public void TheMailFormCountsTheUnreadDialogs()
        {
            // The count is read first because the session may already hold unread dialogs. If it
            // held 1, the form must show "2".
            var before = ReadUser(u => u.Messages.UnreadDialogsCount);
            // Writer + 1 is a sender the dialog test does not use, so this message adds a new
            // unread dialog instead of joining an existing one.
            AddUnreadMessageFrom(Writer + 1, 9101);

            var mail = OpenForm<MailFormContext>(FormType.MailForm);

            Assert.Equal((before + 1).ToString(), mail.UnreadDialogsCount.Value);
            Assert.True(mail.DialogsBadgeIsNeeded.Value);
        }

        [Fact]
        public void TheDialogFormShowsTheDialogMarksItReadAndSendsTheAnswer()
        {
            AddUnreadMessageFrom(Writer, 9102);

            var dialog = OpenForm<MailDialogFormContext>(FormType.MailDialogForm, new MailDialogFormContext.State { DialogUserId = Writer });

            // One message from Writer is in the dialog, and opening the form alone marks it read,
            // as the check on DialogHasUnreadMessages shows.
            Assert.Equal(1, dialog.DialogMessages.Count);
            Assert.True(dialog.CanInteract.Value);
            Assert.False(ReadUser(u => u.Messages.DialogHasUnreadMessages(Writer)));

            // The text has spaces around it. The assertion only needs "Thanks" somewhere in the
            // Messages.Send body, whatever trimming takes place.
            SignedInSession.Run(() => dialog.MessageTextToSend.Set("  Thanks  "));
            Assert.Contains("Thanks", Sent("Messages.Send", dialog.OnSendMessageClick).Body);
        }

        [Fact]
        public void TheNewsFormShowsTheMessagePagesToTheNextAndMarksItRead()
        {
            // The older item is a day earlier. In newest-first order it comes after the opened
            // item, which enables Next and leaves Prev disabled.
            var older = new GlobalMessage { Id = 31, Header = new LocalizedText { Value = "Older" }, FromTime = DateTime.UtcNow.AddDays(-1) };
            var newer = new GlobalMessage { Id = 32, Header = new LocalizedText { Value = "Newer" }, Text = new LocalizedText { Value = "Body" }, FromTime = DateTime.UtcNow };
            EditUser(user => user.Messages.UpdateGlobalMessages(new List<GlobalMessage> { older, newer }));

            var news = OpenForm<NewsDetailsFormContext>(FormType.NewsDetailsForm, new NewsDetailsFormContext.State { Message = newer });

            Assert.Equal("Newer", news.NewsTitle.Value);
            Assert.Equal("Body", news.Description.Value);
            // Newest first: the older message is the next one.
            Assert.True(news.IsNextButtonEnabled.Value);
            Assert.False(news.IsPrevButtonEnabled.Value);
            // The read mark is set after the form opens, so the session steps until it appears.
            // The older item must stay unread, so only the shown item is marked.
            SignedInSession.StepUntil(() =>
            {
                using (var user = AppModel.ReadUser())
                {
                    return user.Messages.IsRead(newer);
                }
            }, "the news to be marked read");
            Assert.False(ReadUser(u => u.Messages.IsRead(older)));
        }

        [Fact]
        public void TheNewsFormShowsANewsItemThatTheListNoLongerHolds()
        {
            var kept = new GlobalMessage { Id = 34, Header = new LocalizedText { Value = "Kept" }, FromTime = DateTime.UtcNow };
            var gone = new GlobalMessage { Id = 35, Header = new LocalizedText { Value = "Gone" }, FromTime = DateTime.UtcNow };
            // Only Kept is in the list. The form is opened on Gone, and it must still show Gone's
            // own title while Prev stays disabled.
            EditUser(user => user.Messages.UpdateGlobalMessages(new List<GlobalMessage> { kept }));

            var news = OpenForm<NewsDetailsFormContext>(FormType.NewsDetailsForm, new NewsDetailsFormContext.State { Message = gone });

            Assert.Equal("Gone", news.NewsTitle.Value);
            Assert.False(news.IsPrevButtonEnabled.Value);
        }

        [Fact]
        public void TheNewsThatASignInBringsOpensOnceTheSectorIsUp()
        {
            var news = new GlobalMessage { Id = 33, Header = new LocalizedText { Value = "Patch notes" }, FromTime = DateTime.UtcNow };
            // The session restarts with a sign-in answer that embeds the one-item news list made
            // by ToJsonStr, so the news arrives through sign-in instead of through EditUser.
            SignedInSession.StartAfresh("{\"l\":{\"lm\":" + new List<GlobalMessage> { news }.ToJsonStr(false) + "}}");

            // The program opens it on its own.
            var opened = OpenFormBy<NewsDetailsFormContext>(FormType.NewsDetailsForm, () => { });

            // The title must be the one from the news carried in the sign-in answer.
            Assert.Equal("Patch notes", opened.NewsTitle.Value);
        }

        [Fact]
        public void TheNewsMapButtonOpensTheMapAtTheNewsCoordinates()
        {
            // The news carries an open-map action with the arguments 40 and 60, which are the
            // coordinates the map must show.
            var news = new GlobalMessage { Id = 33, Header = new LocalizedText { Value = "Rally" }, FromTime = DateTime.UtcNow, ActionOnRead = new ClientAction { Type = ClientActionType.OpenMap, ArgInt = 40, ArgInt2 = 60 } };
            EditUser(user =>
            {
                // The user's sector stands on the map at 10,10.
                user.RawGameData.MapPos = new MapPos(10, 10);
                // The user's own note is given the same position as the raw data, so both agree
                // that the sector stands at 10,10.
                AppModel.UserNotes[AppModel.UserId].MapPos = user.RawGameData.MapPos;
                user.Messages.UpdateGlobalMessages(new List<GlobalMessage> { news });
            });
            var form = OpenForm<NewsDetailsFormContext>(FormType.NewsDetailsForm, new NewsDetailsFormContext.State { Message = news });

            // The position is read right after the click and before OnGoToSectorClick moves the
            // map back to the sector. All three steps run in one session call.
            var at = SignedInSession.Run(() =>
            {
                form.OnGotoButtonClick();
                var shown = AppViewModel.SceneManager.GlobalMap.CurrentNormalPosition.Value;
                // The map's own button goes back to the sector, where the session stays signed in.
                AppViewModel.SceneManager.GlobalMap.OnGoToSectorClick();
                return shown;
            });

            Assert.Equal((40, 60), (at.X, at.Y));
        }

        [Fact]
        public void TheContactSearchFindsAContactWhoseNameArrivesAfterTheSearch()
        {
            // The friend is known by id only, with no note giving a name. The search can find him
            // only after the queued GetUserNotes answer names him Quill.
            EditUser(user => user.RawGameData.KnownUsersData.FriendUserIds = new List<long> { Writer + 3 });
            var contacts = OpenForm<MailFormContext>(FormType.MailForm).ContactsTab;
            // The answer is queued before the search runs, so it is ready for the request the
            // search makes.
            SignedInSession.SetNextAnswer("GetUserNotes", "{\"z\":[{\"i\":" + (Writer + 3) + ",\"n\":\"Quill\"}]}");

            // The search text is "qui" in lower case while the name that arrives is "Quill", so
            // this test also needs a match that ignores case.
            SignedInSession.Run(() => { contacts.SearchText.Set("qui"); contacts.OnSearchClick(); });

            // The result shows up only after the answer is handled, so the session steps until one
            // item is listed.
            SignedInSession.StepUntil(() => contacts.SearchResultItems.Count == 1, "the contact's note");
            Assert.Equal(Writer + 3, contacts.SearchResultItems[0].UserId);
        }

        [Fact]
        public void TheChatListsTheRoomsAndSendsTheTypedLine()
        {
            var chat = OpenForm<ChatFormContext>(FormType.ChatForm);

            Assert.Contains(chat.Rooms, r => r.Room == ChatManager.RoomTabType.GlobalRoom);
            Assert.Equal((int)ChatManager.RoomTabType.GlobalRoom, chat.ActiveRoom.Value);
            // CanSend is false while the text is empty and must turn true once a line is typed.
            Assert.False(chat.CanSend.Value);

            SignedInSession.Run(() => chat.MessageText.Set("Hi all"));
            Assert.True(chat.CanSend.Value);
            Assert.Contains("Hi all", Sent("ChatSendMessage", chat.OnSendClick).Body);
        }

        [Fact]
        public void TheChatsPlayerPopupRepliesWithThePlayersName()
        {
            // The auto refresh brings the global room with a line of another player's.
            SignedInSession.Run(() => AppModel.UserNotes.Update(new UserNote { Id = Writer + 2, UserName = "Scout" }));
            // The queued AutoRefresh answer holds a chat line from Writer + 2, and the note stored
            // just before gives that id the name Scout.
            SignedInSession.SetNextAnswer("AutoRefresh", "{\"chat\":{\"s\":78,\"i\":6,\"r\":[{\"r\":\"m\",\"m\":[{\"i\":6,\"u\":" + (Writer + 2) + ",\"n\":\"Scout\",\"m\":\"Anyone?\"}]}]}}");
            // The refresh command must report success before the chat form opens, so the received
            // line is already in the room.
            Assert.True(SignedInSession.Execute(() => new AutoRefreshCmd()));
            var chat = OpenForm<ChatFormContext>(FormType.ChatForm);
            // The last chat message is the line just received, and clicking it opens the player
            // popup for Scout.
            var popup = OpenPopupBy<ChatUserInteractionPopupContext>(AppViewModel.Popups, PopupType.ChatUserInteractionPopup, chat.Messages.Last().OnClick);

            SignedInSession.Run(popup.OnReplyClick);

            // Replying must put the player's name at the start of the text to send.
            Assert.StartsWith("Scout", chat.MessageText.Value);
        }
    }
}
