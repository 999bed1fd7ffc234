namespace Assets.ViewModel.Base.Common.Navigation {
    /// <summary>
    /// Defines the specific ways of way to open/close form.
    /// </summary>
    public enum FormOpenMethod {
        /// <summary>
        /// Most common, opens form, removing all history.
        /// </summary>
        Clean,
        /// <summary>
        /// Return to the form that has opened it.
        /// </summary>
        PrevPage,
        /// <summary>
        /// NextPage is the third way to open a form.
        /// </summary>
        NextPage
    }
}
