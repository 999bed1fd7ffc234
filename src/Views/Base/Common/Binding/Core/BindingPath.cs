/*
 * Parses a dot-delimited binding path once, on first use, into segments plus an optional depth
 * taken from a leading '#N' or '##' segment; only the raw string is serialized. Master paths added
 * later act as prefixes: the enumerator yields them before the parsed segments, and its Count
 * covers both. SetPath marks the path unparsed again, and Depth and IsMaxDepth reflect the string
 * only after Validate, which GetEnumerator and ToString call themselves.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.Views.Base.Common.Binding.Core
{
    /// <summary>
    /// Delimited path for binding. Path can be relative with '#N' prefix
    /// or absolute path to source property.
    /// </summary>
    [Serializable]
    public class BindingPath : IBindingPath
    {
        [Obsolete("Do not use this ctor via code. User parametrized one")]
        public BindingPath()
        {
        }

        public BindingPath(string path)
        {
            SetPath(path);
        }

        #region Fields

        /// <summary>
        /// Depth stored for a path whose first segment is '##'; IsMaxDepth tests for this value.
        /// </summary>
        public const int MaxDepth = -111;
        [UnityEngine.SerializeField]
        private string _pathString;

        /// <summary>
        /// Master segments are kept in the reverse of the order in which they are enumerated; see
        /// AddMasterPath.
        /// </summary>
        private readonly List<String> _masterPaths = new List<String>();
        private int _depth;
        private bool _hasDepth;
        private List<string> _paths;
        private bool _parsed;

        #endregion

        #region Properties

        public string PathString
        {
            get { return _pathString; }
            set { _pathString = value; }
        }

        public int? Depth
        {
            get { return _hasDepth ? _depth : (int?)null; }
        }

        public bool IsMaxDepth
        {
            get { return _hasDepth && _depth == MaxDepth; }
        }

        public bool HasMasters
        {
            get { return _masterPaths.Count > 0; }
        }

        /// <summary>
        /// Before parsing only the raw string is checked; after parsing, a depth alone makes the
        /// path non-empty, so '#2' is not Empty even with no segments.
        /// </summary>
        public bool Empty
        {
            get
            {
                if (_parsed)
                {
                    return !_hasDepth && (_paths == null || _paths.Count == 0);
                }
                else
                {
                    return string.IsNullOrEmpty(_pathString);
                }
            }
        }
        #endregion

        /// <summary>
        /// Parses at most once per SetPath; later calls do nothing until the path changes.
        /// </summary>
        public void Validate()
        {
            if (_parsed) return;

            ParseString();
            _parsed = true;
        }

        public IPathEnumerator GetEnumerator()
        {
            Validate();
            return new Enumerator(this);
        }

        /// <summary>
        /// A non-empty path keeps the old parsed segments until the next Validate clears and
        /// refills them.
        /// </summary>
        public void SetPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                _depth = 0;
                _hasDepth = false;
                _paths = null;
                _pathString = null;
                _parsed = false;
                return;
            }
            _pathString = path;
            _parsed = false;
        }

        private void ParseString()
        {
            if (string.IsNullOrEmpty(_pathString))
            {
                _depth = 0;
                _hasDepth = false;
                _paths = null;
                return;
            }

            _parsed = true;
            if (_paths == null)
            {
                _paths = new List<string>();
            }
            else
            {
                _paths.Clear();
            }

            _hasDepth = false;

            // Empty segments are dropped in both loops below, so 'A..B' yields A and B.
            var stringPaths = _pathString.Split('.');

            // handling "#N" path
            if (_pathString[0] == '#')
            {
                // For example, '#3.Name.Value' gives depthStr '3', depth 3 and segments Name,
                // Value; '##.Name' gives depthStr '#', depth MaxDepth and segment Name.
                var depthStr = stringPaths[0];
                depthStr = depthStr.Substring(1);

                // When the text after '#' is neither a number nor '#', as in '#x.Name', no depth
                // is set and the whole string, '#x' included, is read as plain segments below.
                if (int.TryParse(depthStr, out _depth))
                {
                    _hasDepth = true;
                }
                else if (depthStr.Length == 1 && depthStr[0] == '#')
                {
                    // For local path (no depth specified),
                    // Max depth will be maximal possible.
                    _hasDepth = true;
                    _depth = MaxDepth;
                }

                if (_hasDepth)
                {
                    for (var i = 1; i < stringPaths.Length; i++)
                    {
                        var item = stringPaths[i];
                        if (string.IsNullOrEmpty(item))
                        {
                            continue;
                        }
                        _paths.Add(item);
                    }
                    return;
                }
            }

            // for relative or complete path
            for (var i = 0; i < stringPaths.Length; i++)
            {
                var item = stringPaths[i];
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                _paths.Add(item);
            }
        }

        #region Master Paths twiking

        /// <summary>
        /// The segments of a dotted master are added last to first, and the enumerator reads the
        /// list from its end, so 'A.B.C' is yielded as A, B, C. A master from a later call comes
        /// before earlier ones: adding 'X' and then 'A.B' yields A, B, X.
        /// </summary>
        public void AddMasterPath(string mPath)
        {
            if (mPath.Contains("."))
            {
                var paths = mPath.Split('.');
                for (int i = paths.Length - 1; i >= 0; i--)
                {
                    _masterPaths.Add(paths[i]);
                }
            }
            else
            {
                _masterPaths.Add(mPath);
            }
        }

        public void ClearMasterPaths()
        {
            _masterPaths.Clear();
        }

        #endregion

        public override string ToString()
        {
            if (!_parsed)
            {
                return _pathString;
            }
            if (_paths == null)
            {
                return string.Empty;
            }
            var sb = new StringBuilder();

            // The depth prefix is written only when there are no masters or the depth is positive,
            // so with masters a '##' or '#0' depth is left out; depth 2, master A and segment Name
            // print '#2.A.Name'.
            var hasDepth = _hasDepth && (!HasMasters || _depth > 0);
            if (hasDepth)
            {
                sb.Append("#");
                sb.Append(_depth);
            }

            var e = GetEnumerator();

            if (!e.MoveNext())
                return sb.ToString();

            if (hasDepth)
            {
                sb.Append(".");
            }
            sb.Append(e.Current);
            while (e.MoveNext())
            {
                sb.Append(".");
                sb.Append(e.Current);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Walks the master list from its end down to index 0, then the parsed segments from index
        /// 0 upward; _pos starts one step outside the active list, so Current is null until the
        /// first MoveNext.
        /// </summary>
        private struct Enumerator : IPathEnumerator
        {
            private readonly BindingPath _path;
            private bool _masters;
            private int _pos;

            public Enumerator(BindingPath path)
            {
                _path = path;
                _masters = path.HasMasters;
                _pos = path.HasMasters ? path._masterPaths.Count : -1;
            }

            public int Count
            {
                get
                {
                    var count = _path._masterPaths.Count;

                    if (_path._paths != null)
                    {
                        count += _path._paths.Count;
                    }

                    return count;
                }
            }

            public string Current
            {
                get
                {
                    // taking collection of paths
                    var collection = _masters ? _path._masterPaths : _path._paths;

                    // checking if collection exist and is not out of bounds
                    return collection != null && _pos >= 0 && _pos < collection.Count
                               ? collection[_pos]
                               : null;
                }
            }

            public bool CanMoveNext()
            {
                // With no parsed segment list, as for an empty path string, nothing is enumerated,
                // masters included.
                if (_path._paths == null)
                {
                    return false;
                }

                if (_masters)
                {
                    // At index 0 the last master has already been yielded; setting _pos to -1 lets
                    // MoveNext's increment land on parsed segment 0, and enumeration ends instead
                    // when there are no parsed segments.
                    if (_pos == 0)
                    {
                        if (_path._paths.Count > 0)
                        {
                            _masters = false;
                            _pos = -1;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    if (_pos >= _path._paths.Count - 1)
                    {
                        return false;
                    }
                }
                return true;
            }

            public bool MoveNext()
            {
                var result = CanMoveNext();
                if (result)
                {
                    // The step direction is read after CanMoveNext, which may just have switched
                    // from masters to parsed segments.
                    _pos += _masters ? -1 : 1;
                }

                return result;
            }
        }
    }
}
