using System.Collections.Generic;

namespace Assets.Dependencies.Utility
{
    public static class CollectionExtensions
    {
        #region Public

        /// <summary>
        /// Make the collection null if it's null or empty, otherwise return this
        /// </summary>
        /// <typeparam name="T">any collection</typeparam>
        /// <returns>null if collection is null or empty, otherwise returns this</returns>
        public static ICollection<T> MakeNullIfEmpty<T>(this ICollection<T> collection)
        {
            // Null and empty are both turned into null so callers need only one check.
            if (collection == null || collection.Count == 0) return null;
            return collection;
        }

        #endregion
    }
}
