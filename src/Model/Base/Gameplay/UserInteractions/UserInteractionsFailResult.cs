/*
 * Carries why an interaction check failed and how the UI should show it. The reason is given as
 * one of three things: a visualization type alone, notification arguments, or a message key with a
 * type.
 */
using Assets.Model.Base.Common.Notification;

namespace Assets.Model.Base.Gameplay.UserInteractions
{
    public class UserInteractionsFailResult
    {
        public NotificationArgs? NotificationArgs;
        public string Message;
        public VisualizationType FailType;

        public UserInteractionsFailResult(VisualizationType type)
        {
            FailType = type;
            Message = null;
            NotificationArgs = null;
        }

        public UserInteractionsFailResult(NotificationArgs args)
        {
            FailType = VisualizationType.Notification;
            Message = null;
            NotificationArgs = args;
        }

        /// <summary>
        /// NotificationArgs is not set here and stays at its default null. The type defaults to
        /// Notification.
        /// </summary>
        public UserInteractionsFailResult(string message, VisualizationType type = VisualizationType.Notification)
        {
            Message = message;
            FailType = type;
        }

        public enum VisualizationType
        {
            Notification,
            Alert,
            BuyMissilesPopup
        }
    }
}
