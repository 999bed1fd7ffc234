using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Alliances;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Chat.Data;
using Xunit;

namespace Assembly_CSharp.Tests.Gameplay
{
	/// <summary>
	/// The clan board and the bottom menu's badge read the alliance wall; its read marks travel
	/// with the next request, and its changes also arrive through the chat.
	/// </summary>
	public class AllianceWallTests
	{
		private static AllianceWallMessage Post(long id, WallMessageGroupId group)
		{
			return new AllianceWallMessage { Id = id, GroupId = group };
		}

		private static AllianceWallWrapper Wall(UserAllianceData userAlliance, Alliance alliance)
		{
			var wall = new AllianceWallWrapper();
			((IAllianceWrapper)wall).InitImpl(userAlliance, alliance);
			return wall;
		}

		private static Alliance AllianceWith(long revision, params AllianceWallMessage[] posts)
		{
			return new Alliance
			{
				Id = 7,
				GameData = new AllianceGameData { Revision = revision, WallData = new AllianceWallData { InnerMessages = posts.ToList() } }
			};
		}

		[Fact]
		public void ReadMarksCountPerGroupAndSurviveARefreshUntilSent()
		{
			var userAlliance = new UserAllianceData { ReadWallMessages = new List<long> { 1 } };
			var wall = Wall(userAlliance, AllianceWith(0,
				Post(1, WallMessageGroupId.GlobalEvents), Post(2, WallMessageGroupId.GlobalEvents),
				Post(3, WallMessageGroupId.Resources), Post(4, WallMessageGroupId.Troops)));

			Assert.Equal(3, wall.GetUnreadCount());
			Assert.Equal(1, wall.GetUnreadCount(WallMessageGroupId.GlobalEvents));
			Assert.Equal(2, wall.GetPrivateEventsUnreadCount());

			wall.MarkMessageAsRead(3);
			// A refresh brings the server's list, which does not know the new mark yet.
			userAlliance.ReadWallMessages = new List<long> { 1 };
			wall.ApplyReadMessages();

			Assert.Equal(1, wall.GetPrivateEventsUnreadCount());
			Assert.Equal(new long[] { 3 }, wall.PurgeReadMessaged());
			Assert.Null(wall.PurgeReadMessaged());
		}

		[Fact]
		public void DeletingAReadPostAsksTheServerToDropItsMark()
		{
			var userAlliance = new UserAllianceData { ReadWallMessages = new List<long> { 1 } };
			var wall = Wall(userAlliance, AllianceWith(0, Post(1, WallMessageGroupId.Other), Post(2, WallMessageGroupId.Other)));

			wall.DeleteMessage(1, false);
			wall.DeleteMessage(2, false);

			Assert.Null(wall.GetMessage(1));
			Assert.Empty(wall.Messages);
			Assert.Equal(new long[] { 1 }, wall.PurgeDropReadMessaged());
		}

		[Fact]
		public void ChatUpdatesApplyOnlyChangesNewerThanTheAllianceRevision()
		{
			var alliance = AllianceWith(5, Post(1, WallMessageGroupId.Other));
			var wall = Wall(new UserAllianceData(), alliance);

			wall.ProcessChatUpdate(new List<ChatMessage>
			{
				new ChatMessage { WallUpdate = new AllianceWallUpdateMsg { UpdateTypeId = AllianceWallUpdateTypeId.Delete, AllianceId = 7, AllianceRevision = 5, MessageId = 1 } },
				new ChatMessage { WallUpdate = new AllianceWallUpdateMsg { UpdateTypeId = AllianceWallUpdateTypeId.Add, AllianceId = 7, AllianceRevision = 6, Message = Post(2, WallMessageGroupId.Other) } },
				new ChatMessage { WallUpdate = new AllianceWallUpdateMsg { UpdateTypeId = AllianceWallUpdateTypeId.Add, AllianceId = 8, AllianceRevision = 7, Message = Post(3, WallMessageGroupId.Other) } },
			});

			Assert.Equal(new long[] { 1, 2 }, wall.Messages.Select(m => m.Id));
			Assert.Equal(6, alliance.GameData.Revision);

			// A change past a gap is applied, but the revision waits for the refresh that fills it.
			wall.ProcessChatUpdate(new List<ChatMessage>
			{
				new ChatMessage { WallUpdate = new AllianceWallUpdateMsg { UpdateTypeId = AllianceWallUpdateTypeId.Delete, AllianceId = 7, AllianceRevision = 9, MessageId = 1 } },
			});

			Assert.Equal(new long[] { 2 }, wall.Messages.Select(m => m.Id));
			Assert.Equal(6, alliance.GameData.Revision);
		}
	}
}
