namespace Assets.ViewModel.Base.Controls {
    /// <summary>
    /// Defines the different types of troops mutation capabilities.
    /// </summary>
    public enum TroopMutationType {
        /// <summary>
        /// None is 0, so a default-initialised field means no mutation setting.
        /// </summary>
        None,
        Allowed,
        Forbidden
    }
}
