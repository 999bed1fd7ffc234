/*
 * Holds a message text together with its notification group and transition type. The type is
 * Undefined unless the constructor is given one.
 */
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Misc
{
	public class Notification
	{
		public NotificationGroupId NotificationGroup;
		public NotificationTransitionType TransitionType;
		public string Message;

		public Notification(string message, NotificationGroupId groupId, NotificationTransitionType type = NotificationTransitionType.Undefined)
		{
			Message = message;
			TransitionType = type;
			NotificationGroup = groupId;
		}
	}
}
