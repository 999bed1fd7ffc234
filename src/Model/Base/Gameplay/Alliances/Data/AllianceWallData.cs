/*
 * Holds the alliance wall messages with a lazily built id lookup. Messages creates its list on
 * first read, so it is never null. MessagesById is built once from that list and cached until
 * ResetMessagesById or a changed Update clears it.
 */
using System.Collections.Generic;
using System.Linq;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceWallData : IUpdatable<AllianceWallData>
	{
		[Json("l")]
		public long LastMessageId;

		[Json("m")]
		public List<AllianceWallMessage> InnerMessages;
		[JsonSkip]
		public List<AllianceWallMessage> Messages { get { return InnerMessages ?? (InnerMessages = new List<AllianceWallMessage>()); } }

		private Dictionary<long, AllianceWallMessage> _messagesById;
		[JsonSkip]
		public Dictionary<long, AllianceWallMessage> MessagesById { get { return _messagesById ?? (_messagesById = Messages.ToDictionary(m => m.Id, m => m)); } }

		public AllianceWallData()
		{
		}

		/// <summary>
		/// Call after the Messages list was changed in place, so the next read rebuilds the lookup.
		/// </summary>
		public void ResetMessagesById()
		{
			_messagesById = null;
		}

		public void Update(UserEditContext user, AllianceWallData other)
		{
			LastMessageId = other.LastMessageId;

			if (UpdatableUtils.IsDifferent(Messages, other.Messages))
			{
				// Cleared before the list is refilled, so the next MessagesById read rebuilds from
				// the new messages.
				_messagesById = null;

				Messages.Clear();
				// The items are copied into the existing list, so anyone holding the Messages
				// reference sees the new contents.
				Messages.AddRange(other.Messages);

				user.Alliance.Wall.MessagesCollectionChanged.Enqueue();
			}
		}

		public int CalcHash()
		{
			int hash = (int)LastMessageId;
			hash = (hash * 397) ^ UpdatableUtils.CalcHash(Messages);
			return hash;
		}
	}
}
