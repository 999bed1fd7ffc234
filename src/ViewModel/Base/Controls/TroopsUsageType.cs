namespace Assets.ViewModel.Base.Controls {
    /// <summary>
    /// Defines the types of troops usage.
    /// </summary>
    public enum TroopsUsageType {
        /// <summary>
        /// Troops of this type provides to user "as is", i.e. just click item doesn't change DataContext (selects item only sometimes) 
        /// </summary>
        Info,
        /// <summary>
        /// Troops of this type provides to user to select them, i.e. select click executes different code that changes DataContext.
        /// </summary>
        Selectable
    }
}
