using System;
using System.Collections.Generic;

namespace Assets.Plugins.Runtime.Library.Extensions {
    public static class IEnumerableExtensions {
        /// <summary>
        /// True for a null collection as well as an empty one.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection) {
            return collection == null || collection.Count == 0;
        }

        public static bool IsEmpty<T>(this ICollection<T> collection) {
            return collection.Count == 0;
        }

        public static void Foreach<T>(this IEnumerable<T> enumerable, Action<T> action) {
            foreach (T item in enumerable) {
                action(item);
            }
        }
    }
}
