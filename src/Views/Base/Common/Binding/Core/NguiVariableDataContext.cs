/*
 * Keeps a cached list of the IBinding components under this object and pushes context changes to
 * them. SetContext stores the context and calls UpdateContext, which builds the cache the first
 * time, or on every call when UpdateBindingsOnContextUpdate is true. It then tells each binding to
 * update, or to reset when the context is null. AddChildAndUpdateBindings adds a child object and
 * reconciles the cache with the current children. RefillBindings does nothing until a first
 * context update has built the cache.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.Core
{
    public class NguiVariableDataContext : NguiDataContext
    {
        private List<IBinding> _bindings;

        /// <summary>
        /// When true, passing the same context again still runs an update, and UpdateBindings
        /// rescans the children on every update instead of reusing the cached list.
        /// </summary>
        protected virtual bool UpdateBindingsOnContextUpdate
        {
            get { return false; }
        }

        public virtual void SetContext(IContext c)
        {
            // Setting the same context again, including null over null, is skipped unless
            // rescanning is requested.
            if (Context==c && !UpdateBindingsOnContextUpdate)
            {
                return;
            }

            Context = c;

            UpdateContext();
        }

        public virtual GameObject AddChildAndUpdateBindings(GameObject template, GameObject parent)
        {
            var result = NGUITools.AddChild(parent, template);

            // The new child's bindings join the cache only if a context update has already built
            // it.
            RefillBindings();

            return result;
        }

        protected virtual void UpdateContext()
        {
            // This must run before the loops, because _bindings is null until the first scan.
            UpdateBindings();

            // A null context resets each binding instead of asking it to read from a missing
            // source.
            if (Context == null)
            {
                foreach (var binding in _bindings)
                {
                    binding.ResetContext();
                }
            }
            else
            {
                foreach (var binding in _bindings)
                {
                    binding.UpdateContext();
                }
            }
        }

        private void UpdateBindings()
        {
            // This is captured before the list is created, so the first call always scans.
            var hasValue = _bindings != null;

            if (_bindings == null)
            {
                _bindings = new List<IBinding>();
            }

            if (!hasValue || UpdateBindingsOnContextUpdate)
            {
                _bindings.Clear();
                // Passing true includes inactive children, and the results fill the existing list.
                GetComponentsInChildren(true, _bindings);
            }
        }

        private void RefillBindings()
        {
            // With no cache yet, the next UpdateContext scan will find the child anyway.
            if (_bindings == null)
            {
                return;
            }

            var allBindings = GetComponentsInChildren<IBinding>(true);
            // For example, a cache of {A,B} with children now {B,C} gives new = {C} and lost =
            // {A}.
            var newBindings = allBindings.Except(_bindings).ToList();
            var lostBindings = _bindings.Except(allBindings).ToList();

            foreach (var binding in newBindings)
            {
                _bindings.Add(binding);
                if (Context == null)
                {
                    binding.ResetContext();
                }
                else
                {
                    binding.UpdateContext();
                }
            }

            foreach (var binding in lostBindings)
            {
                binding.ResetContext();
            }

            // The cache is rebuilt without the lost bindings, so the example leaves {B,C}.
            _bindings = _bindings.Except(lostBindings).ToList();
        }
    }
}
