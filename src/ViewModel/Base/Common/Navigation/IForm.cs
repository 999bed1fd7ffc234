namespace Assets.ViewModel.Base.Common.Navigation {
    /// <summary>
    /// The base interface that defines main form's behavior.
    /// </summary>
    public interface IForm : IFormState {
        /// <summary>
        /// Call this method to open form.
        /// </summary>
        /// <param name="method">Defines whether to save form history.</param>
        /// <param name="state">The form state value (can be null).</param>
        void Open(FormOpenMethod method, object state);

        /// <summary>
        /// Call this method to close form.
        /// </summary>
        /// <param name="method">Defines whether to save form history.</param>
        void Close(FormOpenMethod method);
    }
}
