/*
 * Base for view components that attach to view-model properties reached through registered binding
 * paths. Each context update registers the subclass's paths once, unbinds, walks up the transform
 * hierarchy collecting NguiDataContext components and the NguiMasterPath prefixes for each path
 * depth, then rebinds and calls OnChange. Bind overrides resolve paths through FindProperty and
 * the other lookups, which read the contexts collected just before. An update requested while the
 * object is inactive or not started is deferred and replayed from OnEnabling.
 */
using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Utils;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.Core
{
    public abstract class NguiBaseBinding : InstantiateInitBehaviour, IBinding
    {
        /// <summary>
        /// Needs IsStarted and the object active in the hierarchy; while this is false, lazy
        /// updates are deferred.
        /// </summary>
        protected virtual bool CanUpdateContext
        {
            get { return IsStarted && gameObject != null && gameObject.activeSelf && gameObject.activeInHierarchy; }
        }
        
        /// <summary>
        /// When true, updates requested while CanUpdateContext is false set _contextDirty and rerun
        /// on the next enable.
        /// </summary>
        protected virtual bool UseLazyContextUpdate { get { return true; } }

        /// <summary>
        /// When false, the context walk in NotifyControllers runs only on the first update, and
        /// later updates reuse its result.
        /// </summary>
        protected virtual bool CheckControllersEveryUpdate { get { return false; } }

        private bool _pathsRegistered;

        private bool _contextDirty;
        private bool _controllersUpdated;

        protected bool ContextUpdating { get; private set; }

        protected abstract void RegisterPaths();
        
        private readonly List<BindingPath> _paths = new List<BindingPath>();
        /// <summary>
        /// Contexts found walking up from this object, nearest first; a path's depth indexes this
        /// list.
        /// </summary>
        private readonly List<NguiDataContext> _dataContexts = new List<NguiDataContext>();

        /// <summary>
        /// Binding events would only occur if change values were actually done and processed. UI's native events are unreliable.
        /// This event is not triggered by value changes or unbinds, but when binding value processing has accomplished.
        /// </summary>
        public event System.Action OnBindingValueProcessed;

        [ContextMenu("Force Update Context")]
        public void UpdateContext()
        {
            ContextUpdating = true;

            RegisterPathsInternal();

            // Unbind runs before a possible deferral, so a deferred binding has already released
            // its previous bind.
            Unbind();

            if (TryPostponeContextUpdate()) return;
            
            // Must precede Bind, because it fills _dataContexts and the master paths that the
            // lookups in Bind read.
            NotifyControllers();

            Bind();

            OnChange();

            ContextUpdating = false;
        }

        public void ResetContext()
        {
            Unbind();
        }

        private void RegisterPathsInternal()
        {
            // Runs once per component, so a path object assigned to a field after the first update
            // is not registered.
            if (_pathsRegistered) return;
            
            _pathsRegistered = true;
            RegisterPaths(); 
        }

        public void RegisterPath(ref BindingPath path)
        {
            // A null path is replaced with an empty one and written back through ref, so the
            // caller's field is non-null afterwards; duplicates are not checked.
            if (path == null) path = new BindingPath(string.Empty);
            _paths.Add(path);
        }

        protected void RegisterNotEmptyPath(BindingPath path)
        {
            if (path != null && !path.Empty) _paths.Add(path);
        }

        protected void Awake()
        {
            OnAwake();
        }

        protected sealed override void OnEnabling()
        {
            LazyContextUpdate();

            OnEnabled();
        }

        protected sealed override void OnStarting()
        {
            OnStart();

            // The first context update happens at Start, after the subclass's OnStart.
            UpdateContext();
        }

        protected void OnDestroy()
        {
            // OnDestroyed2 runs while still bound, and OnDestroyed runs after Unbind.
            OnDestroyed2();
            Unbind();
            OnDestroyed();
        }

        private NguiDataContext GetDataContext(BindingPath path)
        {
            if (path == null)
            {
                Debug.LogError("BindingPath cannot be null", this);
                return null;
            }

            path.Validate();
            if (path.Empty)
            {
                Debug.LogError("BindingPath cannot be empty", this);
                return null;
            }

            // An unregistered path is only logged, and the lookup continues.
            if (!_paths.Contains(path))
                Debug.LogError("BindingPath is not registered: " + path, this);

            // A missing depth means 0, the nearest context; with contexts [own, parent], depth 1
            // yields the parent's. Out-of-range depths return null without logging.
            var depth = path.Depth ?? 0;
            if (_dataContexts.Count == 0 || depth < 0 || depth >= _dataContexts.Count)
                return null;

            return _dataContexts[depth];
        }

        /// <summary>
        /// Returns NguiDataContext current context.
        /// Of cource this can be null.
        /// </summary>
        /// <param name="path">BindingPath of context</param>
        /// <returns>NguiDataContext's context (can be null)</returns>
        protected IContext GetContext(BindingPath path)
        {
            var dataContext = GetDataContext(path);
            return dataContext == null ? null : dataContext.Context;
        }

        /// <summary>
        /// Finds Command instance depends on BindingPath.
        /// </summary>
        /// <param name="path">BindingPath data</param>
        /// <returns>Instance of Command (Action delegate)</returns>
        protected Delegate FindCommand(BindingPath path)
        {
            var ctx = GetContext(path);
            if (ctx == null) return null;
            // Exceptions from the context lookup are swallowed and reported as not found, here and
            // in the lookups below.
            try
            {
                return ctx.FindCommand(path, this);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Finds Property instance depends on BindingPath.
        /// </summary>
        /// <param name="path">BindingPath data</param>
        /// <returns>Property instance</returns>
        protected Property FindProperty(BindingPath path)
        {
            var context = GetContext(path);
            if (context == null) return null;
            try
            {
                return context.FindProperty(path, this);
            }
            catch
            {
                return null;
            }
        }

        protected bool HasCollection(BindingPath path)
        {
            var context = GetContext(path);
            if (context == null) return false;
            try
            {
                return context.HasCollection(path, this);
            }
            catch
            {
                return false;
            }
        }

        protected IContextCollection FindCollection(BindingPath path)
        {
            var context = GetContext(path);
            if (context == null) return null;
            try
            {
                return context.FindCollection(path, this);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Finds Property object by specified path. Specified path will be validated.
        /// if Property is not found instance of NonFoundProperty will be returned, so do not forget to
        /// do checks by yourself.
        /// </summary>
        /// <typeparam name="T">data type</typeparam>
        /// <param name="path">BindingPath data</param>
        /// <returns>Property object or NotFoundProperty</returns>
        protected Property<T> FindProperty<T>(BindingPath path)
        {
            var prop = FindProperty(path);
            if (prop == null)
                return null;
            var notFoundProp = prop as NotFoundProperty;
            if (notFoundProp != null)
                return notFoundProp.Convert<T>();
            return prop as Property<T>;
        }

        protected virtual void OnEnabled()
        {
        }

        protected virtual void OnAwake()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void Bind() 
        {
        }

        protected virtual void Unbind()
        {
        }

        protected virtual void OnChange()
        {
            BaseOnChange();
        }

        /// <summary>
        /// Raises OnBindingValueProcessed on its own, for OnChange overrides that do not call the
        /// base method.
        /// </summary>
        protected void BaseOnChange()
        {
            if (OnBindingValueProcessed != null) OnBindingValueProcessed();
        }

        protected virtual void OnDestroyed()
        {
        }

        protected virtual void OnDestroyed2()
        {
        }

        private bool TryPostponeContextUpdate()
        {
            if (UseLazyContextUpdate && !CanUpdateContext)
            {
                _contextDirty = true;
                return true;
            }

            return false;
        }

        private void LazyContextUpdate()
        {
            if (UseLazyContextUpdate && _contextDirty && CanUpdateContext)
            {
                _contextDirty = false;
                UpdateContext();
            }
        }

        /// <summary>
        /// Detaches OnChange and nulls the caller's reference, so a second call does nothing.
        /// </summary>
        protected void Unsubscribe(ref Property p)
        {
            if (p != null)
            {
                p.OnChange -= OnChange;
                p = null;
            }
        }

        protected void Unsubscribe<T>(ref Property<T> p)
        {
            if (p != null)
            {
                p.OnChange -= OnChange;
                p = null;
            }
        }

        [ContextMenu("Notify Controllers")]
        private void NotifyControllers()
        {
            if (_controllersUpdated && !CheckControllersEveryUpdate) return;

            _controllersUpdated = true;

            // The first pass validates each path, finds the deepest depth needed and clears master
            // paths left from an earlier walk.
            var depth = 0;
            for (int i = 0; i < _paths.Count; i++)
            {
                BindingPath path = _paths[i];
                path.Validate();
                int pathDepth = _paths[i].Depth ?? 0;
                if (pathDepth > depth) depth = pathDepth;
                path.ClearMasterPaths();
            }
            // An NguiIgnoreMasterPath on this object skips that many of the nearest master paths;
            // without one the count is -1.
            var ignoreMasterPath = GetComponent<NguiIgnoreMasterPath>();
            int ignoreCount = ignoreMasterPath == null ? -1 : ignoreMasterPath.IgnoreCount;

            Transform currentGo = gameObject.transform;
            _dataContexts.Clear();
            // Walks toward the root until it passes it or has collected depth+1 contexts. j is
            // incremented before ProcessMasterPath when the current object holds a context, so a
            // master path beside the first context applies to depth-1 paths and one below it
            // applies to depth 0. Example with depth 0: a binding on C under P, where P holds a
            // context and a master path; C is processed with j 0, P with j 1, and then the loop
            // ends.
            for (int j = 0; currentGo != null && j <= depth; currentGo = currentGo.parent)
            {
                var context = currentGo.GetComponent<NguiDataContext>();
                if (context != null)
                {
                    ++j;
                    _dataContexts.Add(context);
                }
                ProcessMasterPath(currentGo, j, ref ignoreCount);
            }
        }

        private void ProcessMasterPath(Transform go, int currentDepth, ref int ignoreCount)
        {
            var masterPathCtrl = go.GetComponent<NguiMasterPath>();
            if (masterPathCtrl != null)
            {
                // Each master path met decrements the count and is skipped while the count was
                // positive: IgnoreCount 1 skips only the nearest one, and starting from -1 nothing
                // is skipped.
                if (ignoreCount-- > 0) return;

                for (int i = 0; i < _paths.Count; i++)
                {
                    var path = _paths[i];
                    int pathDepth = path.Depth ?? 0;
                    // Appended nearest first, since the walk goes upward.
                    if (pathDepth == currentDepth)
                        path.AddMasterPath(masterPathCtrl.MasterPath);
                }
            }
        }
    }
}
