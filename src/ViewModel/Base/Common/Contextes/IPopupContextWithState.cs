namespace Assets.ViewModel.Base.Common.Contextes {
    /// <summary>
    /// Interface that defines contexts of popups with initialization state.
    /// </summary>
    public interface IPopupContextWithState : IPopupContext {
        /// <summary>
        /// Assigns the popup state value.
        /// Not meant to be called by client code.
        /// </summary>
        /// <param name="state">The popup state.</param>
        void SetState(object state);
    }
}
