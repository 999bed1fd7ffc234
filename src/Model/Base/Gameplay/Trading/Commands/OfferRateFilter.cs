namespace Assets.Model.Base.Gameplay.Trading.Commands {
    /// <summary>
    /// All is implicitly 0, and the next value is set to 301 to keep rate filters in the 300 range.
    /// </summary>
    public enum OfferRateFilter {
        /// <summary>
        /// Shows every trade offer provided in search.
        /// </summary>
        All,
        EqualOrGreaterAmount = 301
    }
}
