/*
 * Server commands for messaging: adding and removing blacklist and extended-history entries, and
 * sending a message. Each constructor registers a server method name and the request value through
 * Init. On success, OnOkPartial opens a user edit context and applies the same change locally from
 * Request.Value, not from the server's output.
 */
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Messages.Commands
{
	public class MessageBlackListAddCmd : UserCmd<long, long>
	{
		public MessageBlackListAddCmd(long userId)
		{
			Init("Messages.BlackListAdd", userId);
		}

		protected override void OnOkPartial(long output)
		{
			using (var context = AppModel.EditUser())
			{
				// Request.Value is the user id given to the constructor, so the local blacklist
				// mirrors what was sent.
				var userId = Request.Value;
				context.Messages.AddToBlackList(userId);
			}
		}
	}

	public class MessageBlackListRemoveCmd : UserCmd<long, long>
	{
		public MessageBlackListRemoveCmd(long userId)
		{
			Init("Messages.BlackListRemove", userId);
		}
		
		protected override void OnOkPartial(long output)
		{
			using (var context = AppModel.EditUser())
			{
				var userId = Request.Value;
				context.Messages.RemoveFromBlackList(userId);
			}
		}
	}

	public class MessageExtendHistoryAdd : UserCmd<long, long>
	{
		public MessageExtendHistoryAdd(long userId)
		{
			EventCategory = Assets.Model.Base.Common.Analytics.EventCategory.Social;
			Init("Messages.ExtendHistoryAdd", userId);
		}

		protected override void OnOkPartial(long output)
		{
			using (var context = AppModel.EditUser())
			{
				var userId = Request.Value;
				context.Messages.AddToExtendedList(userId);
			}
		}
	}

	public class MessageSendCmd : UserCmd<Message, long>
	{
		public MessageSendCmd(Message message)
		{
			EventCategory = Assets.Model.Base.Common.Analytics.EventCategory.Social;
			// Censoring happens before Init, so the sent request and the locally stored copy both
			// carry the filtered text. The caller's message object is changed too, and message and
			// its Body must not be null.
			message.Body.Text = Assets.Model.Base.Common.ProfanityFilter.ProfanityManager.CensorAdditionalMatches(message.Body.Text);
			Init("Messages.Send", message);
		}

		/// <summary>
		/// The returned messageId is not used; the message added locally is the request object
		/// itself.
		/// </summary>
		protected override void OnOkPartial(long messageId)
		{
			using (var context = AppModel.EditUser())
			{
				var message = Request.Value;
				context.Messages.AddMessage(message, true, true);
			}
		}
	}

	public class MessagesExtendHistoryRemove : UserCmd<long, long>
	{
		public MessagesExtendHistoryRemove(long userId)
		{
			EventCategory = Assets.Model.Base.Common.Analytics.EventCategory.Social;
			Init("Messages.ExtendHistoryRemove", userId);
		}

		protected override void OnOkPartial(long output)
		{
			using (var context = AppModel.EditUser())
			{
				var userId = Request.Value;
				context.Messages.RemoveFromExtendedList(userId);
			}
		}
	}
}
