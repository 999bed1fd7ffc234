namespace Assets.ViewModel.Base.Common.Contextes.Core {
    /// <summary>
    /// The DynamicContext binding marker.
    /// </summary>
    public interface IDynamicContext {
        /// <summary>
        /// Registers a binding that depends on this context.
        /// </summary>
        void AddBindingDependency(IBinding binding);
    }
}
