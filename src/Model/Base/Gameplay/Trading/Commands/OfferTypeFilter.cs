namespace Assets.Model.Base.Gameplay.Trading.Commands {
    /// <summary>
    /// Values run 0 to 5 in declaration order, so inserting a member shifts every later value.
    /// </summary>
    public enum OfferTypeFilter {
        /// <summary>
        /// All offers
        /// </summary>
        All,
        /// <summary>
        /// Search offers where you want Uranium
        /// </summary>
        Uranium,
        /// <summary>
        /// Search offers where you want Titanite
        /// </summary>
        Titanite,
        /// <summary>
        /// Search offers where you want Money(Credits)
        /// </summary>
        Money,
        /// <summary>
        /// Search offers where you want Drawings
        /// </summary>
        Drawings,
        /// <summary>
        /// Search offers where you want Resources
        /// </summary>
        Resources
    }
}
