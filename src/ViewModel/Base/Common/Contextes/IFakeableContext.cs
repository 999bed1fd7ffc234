namespace Assets.ViewModel.Base.Common.Contextes {
    /// <summary>
    /// Interface that defines classes, that can provide fake contexts data.
    /// </summary>
    public interface IFakeableContext {
        /// <summary>
        /// Fills the context with fake data in place of real data.
        /// </summary>
        void SetFake();
    }
}
