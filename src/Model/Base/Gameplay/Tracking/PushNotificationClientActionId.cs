namespace Assets.Model.Base.Gameplay.Tracking {
    /// <summary>
    /// Тип действия пользователя после использования Push-Уведомления.
    /// </summary>
    public enum PushNotificationClientActionId {
        /// <summary>
        /// Values 5 and 6 exist only here and have no counterpart in ClientPushStatus.
        /// </summary>
        NotEffective = 0,
        LaunchAfterNotificationClick = 1,
        OpenAfterNotificationClick = 2,
        InGame = 3,
        LaunchAfterIconClick = 4,
        OpenAfterIconClick = 5,
        OpenAfterTrayClick = 6
    }
}
