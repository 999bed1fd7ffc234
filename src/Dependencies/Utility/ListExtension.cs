using System;
using System.Collections.Generic;

namespace Assets.Dependencies.Utility
{
    public static class ListSpecExtensions
    {
        #region Constants

        private static IFormatProvider FP
        {
            get { return System.Globalization.CultureInfo.CurrentCulture; }
        }

        #endregion

        #region Public

        /// <summary>
        /// Enum-like values are stored as their Int32 form; ToInt32 with the current culture turns
        /// an enum member into its underlying integer.
        /// </summary>
        public static bool Contains<TEnum>(this List<Int32> list, TEnum value) where TEnum : struct, IConvertible
        {
            return list.Contains(value.ToInt32(FP));
        }

        /// <summary>
        /// Adds the Int32 form of the value, so a later Contains with the same value finds it.
        /// </summary>
        public static void Add<TEnum>(this List<Int32> list, TEnum value) where TEnum : struct, IConvertible
        {
            list.Add(value.ToInt32(FP));
        }

        #endregion
    }

    public static class ListExtensions
    {
        #region Public

        /// <summary>
        /// Remove an element in a List faster by swapping with last.
        /// If you need to remove items in an unknown order this is faster than List.RemoveAt
        /// </summary>
        /// <param name="thisList">this list</param>
        /// <param name="toRemove">item to remove</param>
        /// <typeparam name="T">the type of the elements in the list</typeparam>
        /// <returns>true if found and removed</returns>
        public static bool RemoveFast<T>(this List<T> thisList, T toRemove)
        {
            var index = thisList.IndexOf(toRemove);
            return thisList.RemoveFastAt(index);
        }

        /// <summary>
        /// Remove an element in a List faster by swapping with last.
        /// If you need to remove items in an unknown order this is faster than List.RemoveAt
        /// </summary>
        /// <param name="thisList">this list</param>
        /// <param name="index">index of element to remove</param>
        /// <typeparam name="T">the type of the elements in the list</typeparam>
        /// <returns>true if index is in list bounds and removed</returns>
        public static bool RemoveFastAt<T>(this List<T> thisList, int index)
        {
            // An index of -1, as IndexOf returns when nothing is found, or past the end, returns
            // false; other negative indexes are not caught here.
            if (index == -1 || index >= thisList.Count) return false;
            // For the last or second to last element RemoveAt shifts at most one item, so the swap
            // is skipped.
            if (index == thisList.Count - 1 || index == thisList.Count - 2)
            {
                thisList.RemoveAt(index);
                return true;
            }
            // Moves the last element into the hole, so element order is not kept; for [a,b,c,d]
            // removing index 0 gives [d,b,c].
            thisList[index] = thisList[thisList.Count - 1];
            thisList.RemoveAt(thisList.Count - 1);
            return true;
        }

        /// <summary>
        /// Make the list null if it's null or empty, otherwise return this
        /// </summary>
        /// <typeparam name="T">the type of the elements in the list</typeparam>
        /// <returns>null if list is null or empty, otherwise returns this</returns>
        public static List<T> MakeNullIfEmpty<T>(this List<T> list)
        {
            // The cast gives back the same list or null, since the collection version returns its
            // input unchanged when not empty.
            return CollectionExtensions.MakeNullIfEmpty(list) as List<T>;
        }

        #endregion
    }
}
