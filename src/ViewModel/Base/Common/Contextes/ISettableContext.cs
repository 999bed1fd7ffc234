namespace Assets.ViewModel.Base.Common.Contextes {
    /// <summary>
    /// Interface that defines classes, whose contexts can be set by SetContext method.
    /// </summary>
    /// <typeparam name="T">The method calling parameter type.</typeparam>
    public interface ISettableContext<in T> {
        /// <summary>
        /// T is contravariant, so a setter for a base type can be used where a setter for a derived
        /// type is expected.
        /// </summary>
        void Set(T value);
    }
}
