namespace Assets.ViewModel.Base.Common.Navigation {
    /// <summary>
    /// Interface that defines layer, that can change its state.
    /// </summary>
    public interface ILayerStateHandler {
        /// <summary>
        /// Call this method to apply various states to the layer.
        /// </summary>
        /// <param name="state">The state (enabled state, state bool value), true is default.</param>
        void ApplyLayerState(bool state);

        /// <summary>
        /// Tells whether the layer is currently active.
        /// </summary>
        bool Active { get; }
    }
}
