namespace Assets.ViewModel.Base {
    /// <summary>
    /// Defines all possible scenes.
    /// </summary>
    public enum SceneId {
        /// <summary>
        /// Loading is 0 and is the default scene.
        /// </summary>
        Loading,
        Sector,
        Map,
        UiScene
    }
}
