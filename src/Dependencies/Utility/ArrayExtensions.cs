using System;
using System.Collections.Generic;

namespace Assets.Dependencies.Utility
{
    public static class ArrayExtensions
    {
        #region Public

        public static bool Contains<T>(this T[] array, T value)
        {
            // Going through ICollection picks the interface Contains instead of recursing into
            // this extension.
            ICollection<T> collection = array;
            return collection.Contains(value);
        }

        /// <summary>
        /// Copies array.
        /// </summary>
        /// <typeparam name="TSource">Source type.</typeparam>
        /// <typeparam name="TRes">Result type (you can left it blank)</typeparam>
        /// <param name="array"></param>
        /// <param name="selector">Func that creates new item in the target array from the item of the source.</param>
        /// <returns>New array with selected items.</returns>
        public static TRes[] CopyTo<TSource, TRes>(this TSource[] array, Func<TSource, TRes> selector)
        {
            // A null array throws rather than returning null, while an empty one yields a new
            // empty result without calling the selector.
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Length == 0)
            {
                return new TRes[0];
            }

            var result = new TRes[array.Length];

            for (int i = 0; i < array.Length; i++)
            {
                result[i] = selector(array[i]);
            }

            return result;
        }

        #endregion
    }
}
