namespace Assets.ViewModel.Base.Common.Contextes.Core {
    /// <summary>
    /// Provides binding path data.
    /// </summary>
    public interface IBindingPath {
        /// <summary>
        /// Depth is nullable, so a path may have no depth even when it is not Empty.
        /// </summary>
        bool Empty { get; }
        int? Depth { get; }

        /// <summary>
        /// Returns an IPathEnumerator instead of IEnumerator; MoveNext moves to the next segment
        /// and CanMoveNext only tells whether it could.
        /// </summary>
        IPathEnumerator GetEnumerator();
    }

    /// <summary>
    /// Provides enumerator that enumerates binding path.
    /// </summary>
    public interface IPathEnumerator {
        /// <summary>
        /// Current is the path segment under the enumerator.
        /// </summary>
        int Count { get; }
        string Current { get; }
        bool MoveNext();
        bool CanMoveNext();
    }
}
