/*
 * Base for view components that bind to view-model contexts found on this object or its ancestors.
 * UpdateContext drives the whole cycle. It registers paths once and unbinds. If the object is not
 * started or not active it only marks the context dirty, and OnEnabling later replays the update.
 * Otherwise it gathers NguiDataContext components up the transform chain, applies master paths,
 * then calls Bind and OnChange. Lookups such as FindProperty pick a data context by the path's
 * Depth, return null or false on any exception, and subclasses supply RegisterPaths plus the Bind,
 * Unbind and OnChange hooks.
 */
using System;
using System.Collections.Generic;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Utils;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;


namespace Assets.Views.Base.Common.Binding2
{
   public abstract class BindingBase : InstantiateInitBehaviour, IBinding
   {
      /// <summary>
      /// Guards RegisterPaths so it runs once per instance; later context updates reuse the same
      /// _paths list.
      /// </summary>
      private bool _pathsRegistered;
      /// <summary>
      /// Set when an update is postponed because the object cannot update yet; LazyContextUpdate
      /// clears it and reruns UpdateContext.
      /// </summary>
      private bool _contextDirty;
      /// <summary>
      /// Once set, NotifyControllers skips the hierarchy scan unless CheckControllersEveryUpdate
      /// returns true, so contexts are normally gathered only on the first full update.
      /// </summary>
      private bool _controllersUpdated;
      private readonly List<BindingPath> _paths = new List<BindingPath>();
      /// <summary>
      /// Indexed by path depth: entry 0 is the nearest NguiDataContext on this object or an
      /// ancestor, entry 1 the next one up, and so on.
      /// </summary>
      private readonly List<NguiDataContext> _dataContexts = new List<NguiDataContext>();

      public event Action OnBindingValueProcessed;
      protected abstract void RegisterPaths();

      protected BindingBase()
      {
      }

      protected virtual bool CanUpdateContext
      {
         get { return IsStarted && gameObject.activeSelf && gameObject.activeInHierarchy; }
      }

      protected virtual bool UseLazyContextUpdate
      {
         get { return true; }
      }

      protected virtual bool CheckControllersEveryUpdate
      {
         get { return false; }
      }

      protected bool ContextUpdating { get; private set; }

      [ContextMenu("Force Update Context")]
      public void UpdateContext()
      {
         // If the update is postponed below, the method returns before this flag is reset, so it
         // stays true until a later full update finishes.
         ContextUpdating = true;

         RegisterPathsInternal();

         // Unbind runs before the postpone check, so a postponed update leaves the binding
         // unsubscribed until it is replayed.
         Unbind();

         if (TryPostponeContextUpdate())
            return;

         // Contexts must be gathered before Bind, because Bind resolves paths through
         // _dataContexts.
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
         if (_pathsRegistered)
            return;

         _pathsRegistered = true;
         RegisterPaths();
      }

      /// <summary>
      /// A null path is replaced by an empty one, so the caller's field is never left null. The
      /// empty path is still registered, although GetDataContext rejects empty paths when they are
      /// looked up.
      /// </summary>
      public void RegisterPath(ref BindingPath path)
      {
         if (path == null)
            path = new BindingPath(string.Empty);

         _paths.Add(path);
      }

      protected void RegisterNotEmptyPath(BindingPath path)
      {
         if (path != null && path.Empty == false)
            _paths.Add(path);
      }

      protected void Awake()
      {
         OnAwake();
      }

      /// <summary>
      /// A postponed update is replayed before the subclass's OnEnabled, so subclass code sees
      /// fresh bindings.
      /// </summary>
      protected sealed override void OnEnabling()
      {
         LazyContextUpdate();
         OnEnabled();
      }

      protected sealed override void OnStarting()
      {
         // OnStart runs before the first UpdateContext; IsStarted is then expected to be true so
         // CanUpdateContext can pass.
         OnStart();
         UpdateContext();
      }

      protected void OnDestroy()
      {
         // Destruction order: the extra hook first, then Unbind, then OnDestroyed, so subclasses
         // still have their subscriptions inside OnDestroyed2.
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

         // An unregistered path is only logged; it is still resolved below.
         if (_paths.Contains(path) == false)
         {
            Debug.LogError("BindingPath is not registered: " + path, this);
         }

         // A null Depth counts as 0. With two contexts found, depth 1 picks the second one, and
         // depth 2 or a negative depth returns null.
         var depth = path.Depth ?? 0;

         if (_dataContexts.Count == 0 || depth < 0 || depth >= _dataContexts.Count)
            return null;

         return _dataContexts[depth];
      }

      protected IContext GetContext(BindingPath path)
      {
         var dataContext = GetDataContext(path);
         return dataContext == null ? null : dataContext.Context;
      }

      public Delegate FindCommand(BindingPath path)
      {
         var context = GetContext(path);

         if (context == null)
            return null;

         // Any exception from the context lookup is swallowed and reported as a missing command;
         // the property and collection lookups below do the same.
         try
         {
            return context.FindCommand(path, this);
         }
         catch
         {
            return null;
         }
      }

      public Property FindProperty(BindingPath path)
      {
         var context = GetContext(path);

         if (context == null)
            return null;

         try
         {
            return context.FindProperty(path, this);
         }
         catch
         {
            return null;
         }
      }

      public bool TryFindProperty(BindingPath path, out Property property)
      {
         property = FindProperty(path);
         return property != null;
      }

      public bool HasCollection(BindingPath path)
      {
         var context = GetContext(path);

         if (context == null)
            return false;

         try
         {
            return context.HasCollection(path, this);
         }
         catch
         {
            return false;
         }
      }

      public IContextCollection FindCollection(BindingPath path)
      {
         var context = GetContext(path);

         if (context == null)
            return null;

         try
         {
            return context.FindCollection(path, this);
         }
         catch
         {
            return null;
         }
      }

      protected Property<T> FindProperty<T>(BindingPath path)
      {
         var property = FindProperty(path);

         if (property == null)
            return null;

         // A not-found placeholder is converted to the requested type. Any other property whose
         // type does not match yields null through the cast.
         var notFoundProperty = property as NotFoundProperty;

         if (notFoundProperty != null)
            return notFoundProperty.Convert<T>();

         return property as Property<T>;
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

      // Присваивает значения свойством и обновляет UI.
      public virtual void OnChange()
      {
         BaseOnChange();
      }

      /// <summary>
      /// Raises OnBindingValueProcessed. Subclasses that override OnChange can call this to keep
      /// the event firing.
      /// </summary>
      public void BaseOnChange()
      {
         if (OnBindingValueProcessed != null)
            OnBindingValueProcessed();
      }

      protected virtual void OnDestroyed()
      {
      }

      protected virtual void OnDestroyed2()
      {
      }

      private bool TryPostponeContextUpdate()
      {
         // Postponing happens only when lazy updates are on; with UseLazyContextUpdate false the
         // update runs even on an inactive object.
         if (UseLazyContextUpdate && CanUpdateContext == false)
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
      /// Removes this binding's OnChange handler and clears the caller's field, so calling it twice
      /// is harmless.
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
         if (_controllersUpdated && !CheckControllersEveryUpdate)
            return;

         _controllersUpdated = true;
         _dataContexts.Clear();

         var maxDepth = 0;

         for (int i = 0; i < _paths.Count; i++)
         {
            var currentPath = _paths[i];

            currentPath.Validate();

            // maxDepth is the deepest context any path asks for; the upward scan stops once that
            // many plus one contexts are found.
            if (_paths[i].Depth is int && _paths[i].Depth > maxDepth)
               maxDepth = _paths[i].Depth.Value;

            // Master paths are rebuilt from scratch on each scan.
            currentPath.ClearMasterPaths();
         }

         var ignorePathComp = GetComponent<NguiIgnoreMasterPath>();
         // -1 means no master paths are skipped, because the decrement test in ProcessMasterPath
         // never passes.
         var ignoreCount = ignorePathComp == null ? -1 : ignorePathComp.IgnoreCount;

         var toScan = gameObject.transform;

         // depth counts the contexts found so far, including one on the current transform.
         // Example: with maxDepth 0 and a context on this object, depth becomes 1 and the loop
         // stops after this transform.
         for (int depth = 0; toScan != null && depth <= maxDepth; toScan = toScan.parent)
         {
            var dataContext = toScan.GetComponent<NguiDataContext>();
            if (dataContext != null)
            {
               depth++;
               _dataContexts.Add(dataContext);
            }

            ProcessMasterPath(toScan, depth, ref ignoreCount);
         }
      }

      private void ProcessMasterPath(Transform go, int currentDepth, ref int ignoreCount)
      {
         var masterPath = go.GetComponent<NguiMasterPath>();
         if (masterPath != null)
         {
            // The first IgnoreCount master paths met on the way up are skipped. With IgnoreCount 2
            // the counter goes 2 to 1 (skip), 1 to 0 (skip), then the third master path is
            // applied.
            if (ignoreCount-- > 0)
               return;

            for (int j = 0; j < _paths.Count; j++)
            {
               var path = _paths[j];

               var d = path.Depth ?? 0;

               // A master path is added to the paths whose depth equals the number of contexts
               // found so far. Master paths below the nearest context therefore go to depth-0
               // paths.
               if (d == currentDepth)
                  path.AddMasterPath(masterPath.MasterPath);

            }
         }
      }

   }
}
