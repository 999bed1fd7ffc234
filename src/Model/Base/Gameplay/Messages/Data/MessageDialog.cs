using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Model.Base.Gameplay.Messages.Data
{
	/// <summary>
	/// The conversation with one user (or, under a negative key, with one alliance). Messages run
	/// oldest first; dialogs sort with the most recent conversation first.
	/// </summary>
	public class MessageDialog : IComparable<MessageDialog> {
		public readonly long UserId;
		public readonly List<Message> Messages;

		public MessageDialog(long userId, List<Message> messages) {
			UserId = userId;
			Messages = messages;
		}

		/// <summary>
		/// Unread messages written by the other side; the player's own messages never count.
		/// </summary>
		public int UnreadCount { get; private set; }

		public DateTime LastMessageTime {
			get { return Messages.Count == 0 ? DateTime.MinValue : Messages[Messages.Count - 1].Body.Time; }
		}

		public void SortMessages() {
			// Equal times keep the order of their ids, since List.Sort is not stable.
			Messages.Sort((a, b) => {
				int result = a.Body.Time.CompareTo(b.Body.Time);
				return result != 0 ? result : a.Header.Id.CompareTo(b.Header.Id);
			});
		}

		public void UpdateCounters() {
			UnreadCount = Messages.Count(m => !m.Header.IsRead && m.Body.UserIdFrom != AppModel.UserId);
		}

		public int CompareTo(MessageDialog other) {
			return other.LastMessageTime.CompareTo(LastMessageTime);
		}
	}
}
