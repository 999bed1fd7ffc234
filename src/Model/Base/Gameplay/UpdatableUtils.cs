using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Logging;

namespace Assets.Model.Base.Gameplay
{
    public static class UpdatableUtils
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static T MustBeUpdatable<T>(this T obj) where T : IUpdatable<T>
        {
            return obj;
        }

        /// <summary>
        /// Returns true only when the stored value changed; null replaced by null counts as no
        /// change.
        /// </summary>
        public static bool Update<T>(ref T data, T other)
        {
            if (ReferenceEquals(data, null))
            {
                data = other;
                return !ReferenceEquals(other, null);
            }
            if (!data.Equals(other))
            {
                data = other;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null update is ignored, and null local data adopts the incoming object by reference
        /// instead of merging.
        /// </summary>
        public static void Update<T>(UserEditContext user, ref T data, T other) where T : class, IUpdatable<T>
        {
            if (other == null)
                return;
            if (data == null)
            {
                data = other;
                return;
            }
            var sw = Stopwatch.StartNew();
            data.Update(user, other);
            var elapsed = sw.ElapsedMilliseconds;
            // Merges slower than 30 ms are logged with the type name, so slow updates show up in
            // logs.
            if (elapsed > 30)
            {
                Log.WarnFormat("{0} update (too slow): {1} ms", typeof(T).Name, elapsed);
            }
        }

        /// <summary>
        /// Merges a list in place: local items with no match are removed, matched ones are updated,
        /// and unmatched incoming items are appended.
        /// </summary>
        public static void Update<T>(UserEditContext user, ref List<T> data, List<T> other, Func<T, T, bool> comparer = null,
            Action<UserEditContext, T> onAdd = null, Action<UserEditContext, T> onRemove = null)
            where T : class, IUpdatable<T>
        {
            if (other == null)
                return;

            if (data == null)
            {
                // With no local list the incoming list is taken whole, and each element is
                // reported through onAdd.
                data = other;
                if (onAdd != null)
                    foreach (var e in data)
                        onAdd(user, e);
                return;
            }

            // The default matches by Equals; pass a key comparer when matching elements should be
            // updated rather than replaced.
            comparer = comparer ?? ((t, o) => t.Equals(o));

            // The loop runs backward so removing an element does not shift the indexes still to be
            // visited.
            for (var i = data.Count - 1; i >= 0; --i)
            {
                var thisElement = data[i];
                var otherElement = other.FirstOrDefault(o => comparer(thisElement, o));
                if (otherElement == null)
                {
                    if (onRemove != null)
                        onRemove(user, thisElement);
                    // RemoveAt deletes exactly the element at index i, even if duplicates exist.
                    data.RemoveAt(i);
                }
                else
                    thisElement.Update(user, otherElement);
            }

            // Incoming items are matched again against the already pruned list, so matched ones
            // are not added twice.
            foreach (var value in other)
            {
                var thisElement = data.FirstOrDefault(t => comparer(value, t));
                if (thisElement != null)
                    continue;

                if (onAdd != null)
                    onAdd(user, value);
                data.Add(value);
            }
        }

        /// <summary>
        /// onUpdate, when given, runs for every value that was updated in place, after the whole
        /// merge.
        /// </summary>
        public static void Update<TK, TV>(UserEditContext user, ref Dictionary<TK, TV> data, Dictionary<TK, TV> other, Action<UserEditContext, TV, TV> update,
            Action<UserEditContext, TV> onCreate = null, Action<UserEditContext, TV> onRemove = null, Action<UserEditContext, TV> onUpdate = null)
            where TV : class
        {
            if (other == null)
                return;

            if (data == null)
            {
                data = other;
                if (onCreate != null)
                    foreach (var d in data)
                        onCreate(user, d.Value);
                return;
            }

            // Keys are copied first because removing entries while enumerating the dictionary
            // would throw.
            var keys = data.Keys.ToList();
            var updated = new List<TV>();

            foreach (var k in keys)
            {
                TV otherElement;
                if (other.TryGetValue(k, out otherElement))
                {
                    update(user, data[k], otherElement);
                    updated.Add(data[k]);
                }
                else
                {
                    if (onRemove != null)
                        onRemove(user, data[k]);
                    data.Remove(k);
                }
            }

            foreach (var kvp in other)
            {
                var k = kvp.Key;
                var v = kvp.Value;
                if (!data.ContainsKey(k))
                {
                    if (onCreate != null)
                        onCreate(user, v);
                    data.Add(k, v);
                }
            }

            if (onUpdate != null)
                foreach (var value in updated)
                    onUpdate(user, value);
        }

        public static bool IsDifferent<T>(this List<T> data, List<T> other)
        {
            var earlyResult = EarlyDiffCheck(data, other);
            if (earlyResult != null)
                return earlyResult.Value;

            // Compares element hashes, not elements, so a hash collision can hide a change; equal
            // counts are already ensured by the early check.
            var dataHashes = data.Select(m => m.GetHashCode()).OrderBy(h => h);
            var otherHashes = other.Select(m => m.GetHashCode()).OrderBy(h => h);
            return !dataHashes.SequenceEqual(otherHashes);
        }

        public static bool IsDifferent<TKey, TValue>(Dictionary<TKey, TValue> data, Dictionary<TKey, TValue> other)
        {
            var earlyResult = EarlyDiffCheck(data, other);
            if (earlyResult != null)
                return earlyResult.Value;

            var dataHashSet = new HashSet<int>(data.Select(m => m.Key.GetHashCode() * 397 ^ EqualityComparer<TValue>.Default.GetHashCode(m.Value)));
            var otherHashSet = new HashSet<int>(other.Select(m => m.Key.GetHashCode() * 397 ^ EqualityComparer<TValue>.Default.GetHashCode(m.Value)));
            dataHashSet.ExceptWith(otherHashSet);
            return dataHashSet.Count > 0;
        }

        public static bool IsListChanged<T>(HashSet<T> data, HashSet<T> other)
        {
            var earlyResult = EarlyDiffCheck(data, other);
            if (earlyResult != null)
                return earlyResult.Value;

            var except = new HashSet<T>(data);
            except.ExceptWith(other);
            return except.Count > 0;
        }

        static bool? EarlyDiffCheck<T>(IEnumerable<T> data, IEnumerable<T> other)
        {
            if (data == null && other == null)
                return false;

            if (data == null && other != null || data != null && other == null)
                return true;

            // Counts are compared with Count(), which walks non-collection sequences in full.
            if (!data.Any() && !other.Any())
                return false;

            if (data.Count() != other.Count())
                return true;

            return null;
        }

        public static int CalcHash<T>(this IEnumerable<T> data, Func<T, int> calcHash = null)
        {
            if (data == null)
                return 0;
            calcHash = calcHash ?? (o => o.GetHashCode());
            var result = 0;
            foreach (var item in data)
            {
                // Order-sensitive fold: the same items in another order usually give another hash.
                result = result * 397 ^ calcHash(item);
            }
            return result;
        }
    }
}
