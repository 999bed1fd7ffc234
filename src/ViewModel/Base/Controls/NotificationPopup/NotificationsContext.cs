namespace Assets.ViewModel.Base.Controls.NotificationPopup {
    using System.Collections.Generic;
    using System.Linq;
    using Common.Contextes;
    using Common.Contextes.Core;
    using Model.Base;
    using Model.Base.Common.Notification;
    using Model.Base.Gameplay;
    using Model.Base.Gameplay.Misc;
    using Model.Base.Gameplay.Users.Data;
    using Views.Base.Wizard2;
    using Assets.Model.Base.Gameplay.Tracking;

    public class NotificationsContext : RefreshableContext {
        public readonly Collection<NotificationContext> Notifications = new Collection<NotificationContext>();

        public NotificationsContext() {
        }

        public bool HasNotifications() {
            return this.Notifications.Count != 0;
        }

        /// <summary>
        /// Works as a FIFO queue. It removes and returns the oldest entry, or null when the list is
        /// empty.
        /// </summary>
        public NotificationContext TakeNearestContext() {
            if (this.Notifications.Count == 0) {
                return null;
            }

            var context = this.Notifications[0];

            this.Notifications.Remove(0);

            return context;
        }

        protected override void Initialize(UserReadContext user) {
            this.MarkAsDirty();
        }

        protected override void Subscribe(UserReadContext user) {
            // Any NotificationData change marks the context for refresh.
            Subscriber.Enable<NotificationData>("NotificationData");
        }

        protected override void Refresh(UserReadContext user) {
            // Notifications are taken before the wizard check, so those taken while a wizard is
            // active are dropped, not delayed.
            var notifications = AppModel.Notifications.TakeNotifications();

            if (WizardManager.HasActiveWizard()) {
                return;
            }

            // A notification passes only when all of its group bits are enabled in the user's
            // settings. For example, with settings 0b0110, group 0b0100 passes and 0b1100 does
            // not. Server errors always pass.
            foreach (var notification in notifications.Where(i
                =>
                (user.GameSettings.NotificationGroups & i.NotificationGroup) == i.NotificationGroup
                || i.NotificationGroup == NotificationGroupId.ServerError)) {
                this.Notifications.Add(new NotificationContext(notification));
            }
        }
    }
}
