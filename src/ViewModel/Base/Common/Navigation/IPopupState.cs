namespace Assets.ViewModel.Base.Common.Navigation {
    /// <summary>
    /// Defines targeting popup state and behavior.
    /// </summary>
    public interface IPopupState {
        /// <summary>
        /// Current popup type.
        /// </summary>
        PopupType Type { get; }

        /// <summary>
        /// Modality flag.
        /// </summary>
        bool IsModal { get; }

        /// <summary>
        /// Openness flag.
        /// </summary>
        bool IsOpened { get; }
    }
}
