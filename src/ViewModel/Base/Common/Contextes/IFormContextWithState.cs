namespace Assets.ViewModel.Base.Common.Contextes {
    /// <summary>
    /// Interface that defines contexts of forms with initialization state.
    /// </summary>
    public interface IFormContextWithState {
        /// <summary>
        /// Solid state value.
        /// </summary>
        object RawState { get; set; }
    }
}
