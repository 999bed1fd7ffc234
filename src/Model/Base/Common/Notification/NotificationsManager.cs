/*
 * Collects notifications from any thread into a locked list and hands them over in batches. Each
 * Push overload builds a Notification and passes it to EnqueueNotification, which adds it under
 * the lock and then fires a static event so listeners know something is waiting. TakeNotifications
 * swaps in a fresh list, so the caller owns the batch it gets back while new pushes go to the
 * replacement list.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Tracking;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Common.Notification
{
	public struct NotificationArgs
	{
		public string Message;
		public NotificationGroupId GroupId;
		public NotificationTransitionType TransitionType;
		/// <summary>
		/// When true, Message is shown as given; when false, it is passed through the Localizer
		/// first.
		/// </summary>
		public bool IsLocalized;

		public NotificationArgs(string message, NotificationGroupId groupId = default(NotificationGroupId),
			NotificationTransitionType transitionType = default(NotificationTransitionType), bool isLocalized = false)
		{
			Message = message;
			GroupId = groupId;
			TransitionType = transitionType;
			IsLocalized = isLocalized;
		}
	}

	public class NotificationsManager
	{
		private List<Assets.Model.Base.Gameplay.Misc.Notification> _notifications =
			new List<Assets.Model.Base.Gameplay.Misc.Notification>();

		private readonly object _synchObject = new object();

		public NotificationsManager()
		{			
		}

		/// <summary>
		/// Treats message as a key and localizes it before queuing.
		/// </summary>
		public void Push(string message, NotificationGroupId groupId, NotificationTransitionType transitionType)
		{
			this.EnqueueNotification(new Assets.Model.Base.Gameplay.Misc.Notification(
				Localizer.Instance.Localize(message), groupId, transitionType));
		}

		public void Push(string message, NotificationGroupId groupId = default(NotificationGroupId))
		{
			this.EnqueueNotification(new Assets.Model.Base.Gameplay.Misc.Notification(Localizer.Instance.Localize(message), groupId, NotificationTransitionType.Undefined));
		}

		/// <summary>
		/// Routes on IsLocalized so text is localized exactly once.
		/// </summary>
		public void Push(NotificationArgs args)
		{
			if (args.IsLocalized)
			{
				this.PushLocalizedNotification(args.Message, args.GroupId, args.TransitionType);
			}
			else
			{
				this.Push(args.Message, args.GroupId, args.TransitionType);
			}
		}

		/// <summary>
		/// Queues message as given, with no localization and an Undefined transition.
		/// </summary>
		public void PushLocalizedNotification(string message, NotificationGroupId groupId)
		{
			this.EnqueueNotification(new Assets.Model.Base.Gameplay.Misc.Notification(message, groupId, NotificationTransitionType.Undefined));
		}

		public void PushLocalizedNotification(string message, NotificationGroupId groupId, NotificationTransitionType transitionType)
		{
			this.EnqueueNotification(new Assets.Model.Base.Gameplay.Misc.Notification(message, groupId, transitionType));
		}
		
		public List<Assets.Model.Base.Gameplay.Misc.Notification> TakeNotifications()
		{
			lock (_synchObject)
			{
				// When nothing is pending a new empty list is returned and the current one is kept.
				if (_notifications.Count == 0)
				{
					return new List<Assets.Model.Base.Gameplay.Misc.Notification>();
				}

				// The caller receives the filled list itself, and later pushes cannot change it
				// because they go to the new list.
				var result = _notifications;
				_notifications = new List<Assets.Model.Base.Gameplay.Misc.Notification>();
				return result;
			}
		}

		private void EnqueueNotification(Assets.Model.Base.Gameplay.Misc.Notification notification)
		{
			lock (_synchObject)
			{
				_notifications.Add(notification);
			}

			// The event is dispatched after the lock is released, so listeners run without holding
			// it.
			StaticEvent.DispatchEnqueue(default(NotificationData));
		}
	}
}
