/*
 * Checks the chat and mail commands by queuing the next server answer, running the command through
 * the signed-in session, and then reading the request body it sent and the shared model it
 * changed. The helpers refresh the global room from a queued answer, read that room's last line,
 * and read the user's revision, each inside SignedInSession.Run. The collection shares model
 * state, so tests compare against values read before the action, such as the revision or the last
 * line, rather than against fixed values.
 */
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.AutoRefresh;
using Assets.Model.Base.Gameplay.Chat;
using Assets.Model.Base.Gameplay.Chat.Data;
using Assets.Model.Base.Gameplay.Messages.Commands;
using Assets.Model.Base.Gameplay.Users.Data;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Social
{
	/// <summary>
	/// The chat and mail side commands: a chat line, a chat ban, a mail black list entry, and the
	/// auto refresh that carries the chat rooms and the user's revision.
	/// </summary>
	[Collection("Shared model state")]
	public class ChatCmdTests : IClassFixture<FreshStart>
	{
		/// <summary>
		/// An auto refresh whose answer brings the global room with one line.
		/// </summary>
		private static void RefreshGlobalRoom(string line)
		{
			// The answer's chat part lists one room under key "m" with one message, and the line
			// is spliced into the JSON without escaping, so callers pass plain words without
			// quotes.
			SignedInSession.SetNextAnswer("AutoRefresh", "{\"chat\":{\"s\":77,\"i\":5,\"r\":[{\"r\":\"m\",\"m\":[{\"i\":5,\"u\":5401,\"n\":\"Ann\",\"m\":\"" + line + "\"}]}]}}");
			// Execute returns whether the command succeeded, and the refresh must succeed before
			// the room is read.
			Assert.True(SignedInSession.Execute(() => new AutoRefreshCmd()));
		}

		private static ChatMessage LastGlobalLine()
		{
			// Last() throws on an empty room, so callers refresh the room first.
			return SignedInSession.Run(() => AppModel.Chat.GetRoom(ChatRoom.RadioRoomId).Messages.Last());
		}

		private static long Revision()
		{
			// The user is read through a disposable handle that is released before the value is
			// returned.
			return SignedInSession.Run(() => { using (var user = AppModel.ReadUser()) return user.Revision; });
		}

		[Fact]
		public void ChatLineGoesToTheActiveRoom()
		{
			// The room id comes from whichever tab is active, so the test does not depend on which
			// tab that is.
			var room = SignedInSession.Run(() => AppModel.Chat.GetRoomStringIdByType(AppModel.Chat.ActiveRoomTabIndex));

			SignedInSession.SetNextAnswer("ChatSendMessage", "{\"s\":true}");

			Assert.True(SignedInSession.Execute(() => new ChatSendMessageCmd("hello all", room)));

			// Sent.Body gives the JSON body of the last request with that name; here "r" carries
			// the room and "m" the text.
			var sent = Sent.Body("ChatSendMessage");
			Assert.Equal("m", (string)sent["r"]);
			Assert.Equal("hello all", (string)sent["m"]);
		}

		[Fact]
		public void RefusedChatLineOfABannedUserShowsTheBanInTheGlobalRoom()
		{
			RefreshGlobalRoom("hi");
			// The refusal has s false, a reason and a ban end, yet the command still counts as
			// executed.
			SignedInSession.SetNextAnswer("ChatSendMessage", "{\"s\":false,\"r\":\"flood\",\"b\":\"2030-01-01T00:00:00Z\"}");

			Assert.True(SignedInSession.Execute(() => new ChatSendMessageCmd("again", ChatRoom.RadioRoomId)));

			// The refusal becomes an administrative line added to the global room after the "hi"
			// line from the refresh.
			var notice = LastGlobalLine().AdministrativeMessage;
			Assert.Equal(AdministrativeChatMessageType.BannedUserAnswer, notice.Type);
			Assert.Equal("flood", notice.BanReason);
			Assert.Equal(2030, notice.BannedUntil.Value.Year);
		}

		[Fact]
		public void ChatBanSendsTheUserTheHoursAndTheReason()
		{
			Assert.True(SignedInSession.Execute(() => new BanUserInChatCmd(5301, 24, "spam")));

			var sent = Sent.Body("BanUserInChat");
			// Both values are read as ints from keys "i" and "h", giving { 5301, 24 }.
			Assert.Equal(new[] { 5301, 24 }, new[] { "i", "h" }.Select(k => (int)sent[k]));
			Assert.Equal("spam", (string)sent["r"]);
		}

		[Fact]
		public void BlackListedUserIsKeptInTheUsersMail()
		{
			Assert.True(SignedInSession.Execute(() => new MessageBlackListAddCmd(5302)));

			// The bare user id is the request value, and afterwards the user's own mail black list
			// also holds it.
			Assert.Equal(5302, (long)Sent.Value("Messages.BlackListAdd"));
			Assert.Contains(5302L, SignedInSession.Run(() => { using (var user = AppModel.ReadUser()) return user.Messages.BlackList.ToList(); }));
		}

		[Fact]
		public void AutoRefreshAsksForTheChatRoomsAndTakesTheRoomsAndTheUsersNewRevision()
		{
			// Read before the refresh, so both the sent revision and the increment are measured
			// against it.
			var revision = Revision();

			RefreshGlobalRoom("morning");

			var sent = Sent.Body("AutoRefresh");
			Assert.Equal(revision, (long)sent["r"]);
			// The chat part asks for two rooms by key, "m" then "n", in that order.
			Assert.Equal(new[] { "m", "n" }, sent["chat"]["r"].Select(r => (string)r));
			Assert.NotNull(SignedInSession.Run(() => AppModel.Chat.GetRoom(ChatRoom.RadioRoomId)));
			// After the refresh the stored revision is exactly one higher than the one sent.
			Assert.Equal(revision + 1, Revision());
		}

		[Fact]
		public void FailedAutoRefreshGivesBackThePendingTutorialStepForTheNextOne()
		{
			// Marks a tutorial step as completed, so that refreshes have a pending step to carry.
			SignedInSession.Run(() => { using (var user = AppModel.EditUser()) user.Experience.MarkStepCompleted(UserTutorialId.Main, "refresh-step", true); });
			SignedInSession.SetNextFault("AutoRefresh", ErrorCode.Unknown, "busy");

			// The first refresh fails on the queued fault; the second succeeds and must still
			// carry the step.
			Assert.False(SignedInSession.Execute(() => new AutoRefreshCmd()));
			Assert.True(SignedInSession.Execute(() => new AutoRefreshCmd()));

			// The ".t" list holds a single entry whose ".s" is the step id.
			Assert.Equal("refresh-step", (string)Sent.Body("AutoRefresh")[".t"].Single()[".s"]);
		}
	}
}
