/*
 * Black-list row that adds a removal action to the bookmarked-row behaviour.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Messages.Commands;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Mail
{
    public class MailBlackListItemContext : MailBookmarkedItemContext
    {
        public MailBlackListItemContext(long userId) :base(userId) {}

        public void OnRemoveFromBlackListClick()
        {
            // Sends the removal command for this user. The mail notification is pushed only on
            // success, and it names the player with whatever name the row holds at that moment.
            new MessageBlackListRemoveCmd(UserId)
                .IfOk(remoteCmd =>
                {
                    AppModel.Notifications.PushLocalizedNotification(
                        Localizer.Instance.Localize("notifications-mail-playerRemovedFromBlackList", PlayerName.Value),
                        NotificationGroupId.Mail);
                })
                .Execute();
        }
    }
}
