using System;
using System.Collections.Generic;

namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    /// <summary>
    /// Keeps one context per distinct key of the latest list. Contexts that drop out are recycled
    /// for new keys or parked in a cache rather than thrown away.
    /// </summary>
    public class ObservableSet<TContext, TValue> : ObservableSetBase<TContext> where TContext : class, IContext, ISettableContext<TValue>, IKeyAdapter, new() where TValue : class
    {
        private readonly Func<TValue, long> _valAdapter;
        private readonly Func<TContext> _fabric;

        private readonly List<TContext> _contextsToDelete        = new List<TContext>();
        private readonly List<TContext> _contextsToAdd           = new List<TContext>();
        private readonly List<TValue>   _missingValues           = new List<TValue>();
        private readonly List<TContext> _cache                   = new List<TContext>();
        private readonly Dictionary<long, TValue> _predicateCache = new Dictionary<long, TValue>(32);

        public ObservableSet(Func<TValue, long> valueAdapter)
        {
            _valAdapter = valueAdapter;
            _fabric = () => new TContext();
        }

        public override void Clear()
        {
            base.Clear();

            _contextsToDelete.Clear();
            _contextsToAdd.Clear();
            _missingValues.Clear();
            _cache.Clear();
            _predicateCache.Clear();
        }

        /// <summary>
        /// Steps run in this order: contexts whose keys vanished are collected first, so
        /// HandleMissingContexts can reuse them for new keys. A null list removes every context.
        /// Null items are skipped, and for duplicate keys the last item wins.
        /// </summary>
        public void Set(List<TValue> values, Func<TValue, bool> predicate = null)
        {
            if (values == null)
            {
                RemoveAllContexts();
            }
            else
            {
                CachePredicateValues(values, predicate);
                RemoveExcessNotes();
                UpdateContexts();
                HandleMissingContexts();
            }

            _missingValues.Clear();

            // When every removed context was reused for a new key, nothing is raised. Example:
            // keys {1,2} become {2,3}; the context of 1 now holds value 3.
            if (_contextsToAdd.Count == 0 && _contextsToDelete.Count == 0)
                return;

            EnableContexts();
            Raise(_contextsToAdd, _contextsToDelete);

            CleanUp();
        }

        private void RemoveAllContexts()
        {
            _contextsToDelete.AddRange(_contexts.Values);
            _contexts.Clear();
        }

        private void EnableContexts()
        {
            foreach (var note in _contextsToAdd)
            {
                note.Enable();
            }
        }

        private void CachePredicateValues(List<TValue> values, Func<TValue, bool> predicate)
        {
            _predicateCache.Clear();
            int numVals = values.Count;

            for (var valIt = 0; valIt < numVals; valIt++)
            {
                TValue val = values[valIt];
                if (val == null)
                    continue;

                if (predicate == null || predicate(val))
                {
                    long key = _valAdapter(val);
                    _predicateCache[key] = val;
                }
            }
        }

        private void UpdateContexts()
        {
            foreach (var newValPair in _predicateCache)
            {
                if (!_contexts.TryGetValue(newValPair.Key, out TContext context))
                {
                    _missingValues.Add(newValPair.Value);
                    continue;
                }

                context.Set(newValPair.Value);
            }
        }

        private void RemoveExcessNotes()
        {
            foreach (var pair in _contexts)
            {
                if (!_predicateCache.ContainsKey(pair.Key))
                {
                    _contextsToDelete.Add(pair.Value);
                }
            }

            // Removal is done in a second loop because a dictionary cannot change while it is
            // being enumerated. It relies on context.Key equalling the key the context was stored
            // under.
            foreach (var context in _contextsToDelete)
            {
                _contexts.Remove(context.Key);
            }
        }

        private void HandleMissingContexts()
        {
            foreach (var missingValue in _missingValues)
            {
                TContext context;
                // A context taken from the delete list is still enabled, so it is neither added
                // nor deleted; it only gets the new value.
                if (_contextsToDelete.Count > 0)
                {
                    var delIt = _contextsToDelete.Count - 1;
                    context = _contextsToDelete[delIt];
                    _contextsToDelete.RemoveAt(delIt);
                }
                else
                {
                    context = FetchContext(missingValue);
                    _contextsToAdd.Add(context);
                }

                context.Set(missingValue);
                _contexts[_valAdapter(missingValue)] = context;
            }
        }

        private void CleanUp()
        {
            foreach (var context in _contextsToDelete)
            {
                context.Disable();
            }

            // Deleted contexts are disabled above and kept for FetchContext.
            _cache.AddRange(_contextsToDelete);

            _contextsToAdd.Clear();
            _contextsToDelete.Clear();
            _predicateCache.Clear();
        }

        /// <summary>
        /// Prefers a cached context whose Key matches the value, so a returning key gets its old
        /// context back. Otherwise it takes the last cached one. A new instance is built only when
        /// the cache is empty.
        /// </summary>
        private TContext FetchContext(TValue value)
        {
            if (_cache.Count == 0)
            {
                return _fabric();
            }

            long refKey = _valAdapter(value);
            var best = -1;
            
            for (var i = 0; i < _cache.Count; i++)
            {
                var storedKey = _cache[i].Key;
                if (storedKey == refKey)
                {
                    best = i;
                    break;
                }
            }

            if (best == -1)
            {
                best = _cache.Count - 1;
            }

            TContext newContext = _cache[best];
            _cache.RemoveAt(best);
            newContext.Enable();

            return newContext;
        }
    }
}
