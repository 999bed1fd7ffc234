/*
 * Wraps a sequence so callers can iterate it, and can index and count it directly when it is
 * backed by an array or List, without copying. The struct keeps the original source plus an
 * optional array view and list view. ForceToList, ForceToArray and ForceIfNotCasted materialize
 * the source into a view once and return the updated struct. Because it is a value type, callers
 * should keep that returned value. The static helpers build a wrapper and, for the MakeTo forms,
 * force it in one step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Dependencies.Utility
{
    public static class SmartIEnumerable
    {
        public static SmartIEnumerable<T> Make<T>(this List<T> list)
        {
            return new SmartIEnumerable<T>(list);
        }

        public static SmartIEnumerable<T> Make<T>(T[] array)
        {
            return new SmartIEnumerable<T>(array);
        }

        /// <summary>
        /// For a non-null source the result has an array view. The source is copied only if it is
        /// not already an array.
        /// </summary>
        public static SmartIEnumerable<T> MakeToArray<T>(this IEnumerable<T> source)
        {
            return new SmartIEnumerable<T>(source).ForceToArray();
        }

        public static SmartIEnumerable<T> MakeToList<T>(IEnumerable<T> source)
        {
            return new SmartIEnumerable<T>(source).ForceToList();
        }
    }

    public struct SmartIEnumerable<T> : IEnumerable, IEnumerable<T>
    {
        #region Fields

        /// <summary>
        /// These views point at the source itself when it already is that type, or at copies made
        /// by the Force methods. Both can be set at once, for example after ForceToArray on a
        /// List-backed wrapper.
        /// </summary>
        private T[] _array;
        private List<T> _list;
        private readonly IEnumerable<T> _source;

        #endregion

        #region Constructors

        public SmartIEnumerable(IEnumerable<T> source)
        {
            // A boxed SmartIEnumerable has its fields copied rather than being wrapped, so views
            // it already built are reused instead of enumerating it again.
            if (source is SmartIEnumerable<T>)
            {
                var other = (SmartIEnumerable<T>)source;
                _array = other._array;
                _list = other._list;
                _source = other._source;
            }
            else
            {
                // For any other source, such as a LINQ query, both casts give null. Count and the
                // indexer then throw until a Force method runs.
                _array = source as T[];
                _list = source as List<T>;
                _source = source;
            }
        }

        public SmartIEnumerable(List<T> list)
        {
            _list = list;
            _array = null;
            _source = list;
        }

        public SmartIEnumerable(T[] array)
        {
            _list = null;
            _array = array;
            _source = array;
        }

        #endregion

        #region Public properties

        public bool IsArray
        {
            get { return !ReferenceEquals(_array, null); }
        }

        public T[] Array
        {
            get { return _array; }
        }

        public bool IsList
        {
            get { return !ReferenceEquals(_list, null); }
        }

        public List<T> List
        {
            get { return _list; }
        }

        public bool IsNull
        {
            get { return ReferenceEquals(_source, null); }
        }

        /// <summary>
        /// True when either view exists, which is what Count and the indexer need.
        /// </summary>
        public bool Casted
        {
            get { return !ReferenceEquals(_list, null) || !ReferenceEquals(_array, null); }
        }

        public int Count
        {
            get
            {
                // List is checked first here, while the indexer and GetEnumerator check Array
                // first.
                if (IsList) return List.Count;
                if (IsArray) return Array.Length;
                throw new System.InvalidOperationException("Smart ienumerable not casted");
            }
        }

        /// <summary>
        /// The setter writes through to the backing array or list, so when that is the caller's own
        /// collection, the caller sees the change. When both views exist, only the array is
        /// written.
        /// </summary>
        public T this[int index]
        {
            get
            {
                if (IsArray) return Array[index];
                if (IsList) return List[index];
                throw new System.InvalidOperationException("Smart ienumerable not casted");
            }
            set
            {
                if (IsArray)
                {
                    Array[index] = value;
                    return;
                }
                if (IsList)
                {
                    List[index] = value;
                    return;
                }
                throw new System.InvalidOperationException("Smart ienumerable not initialized");
            }
        }

        #endregion

        #region Casting

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Public methods

        public SmartIEnumerable<T> ForceToList()
        {
            // A null source leaves the wrapper uncast. Otherwise a list copy is made, even if an
            // array view already exists.
            if (!ReferenceEquals(_source, null) && ReferenceEquals(_list, null))
            {
                // Required only when first time cast to list
                _list = _source.ToList();
            }
            return this;
        }

        public SmartIEnumerable<T> ForceToArray()
        {
            if (!ReferenceEquals(_source, null) && ReferenceEquals(_array, null))
            {
                // Required only when first time cast to array
                _array = _source.ToArray();
            }
            return this;
        }

        public SmartIEnumerable<T> ForceIfNotCasted()
        {
            // Unlike ForceToList, this does nothing when an array view already exists. For
            // example, a three-item query with no views becomes a new three-item list.
            if (!IsNull && !Casted) 
            {
                // Required only when first time cast to list
                _list = _source.ToList();
            }
            return this;
        }

        #endregion

        #region Iterate

        public IEnumerator<T> GetEnumerator()
        {
            // A wrapper whose source and views are all null throws NullReferenceException at the
            // final fallback.
            if (_array != null) return ((IEnumerable<T>)_array).GetEnumerator();
            if (_list != null) return _list.GetEnumerator();
            return _source.GetEnumerator();
        }

        #endregion

        #region Casting

        /// <summary>
        /// Lets a List or array be passed wherever a SmartIEnumerable is expected, wrapping it
        /// without copying.
        /// </summary>
        public static implicit operator SmartIEnumerable<T>(List<T> source)
        {
            return new SmartIEnumerable<T>(source);
        }

        public static implicit operator SmartIEnumerable<T>(T[] source)
        {
            return new SmartIEnumerable<T>(source);
        }

        #endregion
    }
}
