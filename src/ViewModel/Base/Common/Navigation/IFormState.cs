namespace Assets.ViewModel.Base.Common.Navigation {
    /// <summary>
    /// Defines targeting form state and behavior.
    /// </summary>
    public interface IFormState {
        /// <summary>
        /// The form type value.
        /// </summary>
        FormType Type { get; }

        /// <summary>
        /// The form visual condition.
        /// </summary>
        FormVisualCondition VisualCondition { get; set; }

        /// <summary>
        /// Flag, if true, uses to prevent the form closure, when its other but lock'able childs is open.
        /// </summary>
        bool IsLocked { get; set; }

        /// <summary>
        /// Current form's state value.
        /// </summary>
        object CurrentContextState { get; }
    }
}
