namespace Assets.ViewModel.Base.Common.Contextes.Core {
    /// <summary>
    /// The base binding interface (base not in hierarchical meaning).
    /// </summary>
    public interface IBinding {
        /// <summary>
        /// Resets binding context (cached command, property, etc.)
        /// </summary>
        void ResetContext();

        /// <summary>
        /// Updates binding context, e.g. gets updated command from Target's context.
        /// </summary>
        void UpdateContext();
    }
}
