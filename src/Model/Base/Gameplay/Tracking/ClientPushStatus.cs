/*
 * Push statuses zero to four, matching the first five PushNotificationClientActionId values by
 * name and number.
 */
namespace Assets.Model.Base.Gameplay.Tracking {
    public enum ClientPushStatus {
        NotEffective = 0,
        LaunchAfterNotificationClick = 1,
        OpenAfterNotificationClick = 2,
        InGame = 3,
        LaunchAfterIconClick = 4
    }
}
