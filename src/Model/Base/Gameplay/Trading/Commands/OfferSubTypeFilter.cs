namespace Assets.Model.Base.Gameplay.Trading.Commands {
    /// <summary>
    /// Values sit in the 100 range, apart from the owner (200s) and rate (300s) filters; Undefined
    /// stays 0.
    /// </summary>
    public enum OfferSubTypeFilter {
        Undefined = 0,
        All = 100,
        /// <summary>
        /// show only those offers, that match my offers criteria (e.g. I want&gt;Titanite, offer={501;10})
        /// Only for Money and Resources type of offer.
        /// </summary>
        Acceptable = 101
    }
}
