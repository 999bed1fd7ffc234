namespace Assets.ViewModel.Base.Controls {
    /// <summary>
    /// Defines the different types of troops owners.
    /// </summary>
    public enum TroopsOwnerType {
        /// <summary>
        /// Defines that the troops owner is the same player as the view owner.
        /// </summary>
        Own,
        /// <summary>
        /// Defines that the owner of troops is other.
        /// </summary>
        Foreign,
        /// <summary>
        /// Currently serves only for incoming units on the global map.
        /// Defines that troops owner is unknown, because of do not have enough intelligence.
        /// </summary>
        Unknown,
        /// <summary>
        /// Units that belong to the user alone show as own.
        /// </summary>
        Personal = Own,
        Global = Foreign
    }
}
