namespace Assets.ViewModel.Base.Controls {
    /// <summary>
    /// Defines selectable types that Slider is able to process.
    /// Types are defined by comparing parent classes, so it's important to place ones with common ancestor above.
    /// </summary>
    public enum SliderSelectableType {
        /// <summary>
        /// The Slider tests types in this order, so a common ancestor has to be placed above its
        /// descendants.
        /// </summary>
        Varia,
        ConstructionBlock
    }
}
