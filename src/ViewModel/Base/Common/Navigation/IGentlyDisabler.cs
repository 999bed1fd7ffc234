namespace Assets.ViewModel.Base.Common.Navigation {
    /// <summary>
    /// Defines interface that gently switches controls off.
    /// </summary>
    public interface IGentlyDisabler {
        /// <summary>
        /// Switches controls on.
        /// </summary>
        void EnableGently();

        /// <summary>
        /// Switches controls off.
        /// </summary>
        void DisableGently();
    }
}
