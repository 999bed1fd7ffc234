namespace Assets.Model.Base.Gameplay.Ratings {
    /// <summary>
    /// RatingArchivePeriod list, value from 0 - minute, 1 - hour, 2 - day, 3 - week, 4 - month
    /// </summary>
    public enum RatingArchivePeriod {
        /// <summary>
        /// The values rise with the period length.
        /// </summary>
        Minute = 0,
        Hour = 1,
        Day = 2,
        Week = 3,
        Month = 4
    }
}
