/*
 * Keeps building and treasure views on the sector in step with the sector context's observable
 * Buildings and Treasures collections. Treasures are built at once, while single building inserts
 * are queued by index and built by a coroutine, up to two per frame. When the building collection
 * is cleared, building views are parked in reuse caches rather than destroyed, and those caches
 * are emptied on a memory warning or on destruction. Sector editing events track the active view,
 * the view of a newly placed building and the views hidden by deletion, so that a cancel can
 * restore the hidden views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Sector;
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Base.Common.Cameras;
using Assets.Views.Base.Controls.MainScene.Sector.Building;
using Assets.Views.Base.Wizard2.UI;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Cameras;
using Assets.Views.Controls.Bindings;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Sector
{
    public class SectorBinding : NguiBinding
    {
		#region DefenseSlot

		public class DefenseSlot
    	{
			public int X;
			public int Y;
			public int Width;
			public int Height;
			public bool Flipped;
		}

		#endregion

		#region inspector

		public GameObject SectorBuildingTutorialPrefab;
		public GameObject SectorBuildingPrefab;
        public GameObject SectorTreasurePrefab;
        public UIWidget SectorWidget;
        public DragCamera SectorDragCamera;
        public ZoomCamera SectorZoomCamera;
        public SectorView View;
        public GameObject BuildingsContainer;
        public GameObject TreasureContainer;
        public GameObject CellPrefab;
		public List<GameObject> AnimationContainer;
		public List<GameObject> StaticGraphicsContainer;
        public Vector2 SlotsOffset;
		[Serializable]
		public class StaticBuildingView
		{
			public SectorBuildingView View;
			public BindingPath Path;
		}

		/// <summary>
		/// Views to initialize with context binding on creation
		/// Useful for static objects on scene like main townhall
		/// </summary>
		public List<StaticBuildingView> StaticViews;
		/// <summary>
		/// These values are handed to every building view in CreateElement, and the ZFactor and
		/// shifted-container offset also go to each treasure view.
		/// </summary>
		public int ZFactor = -2;
        public int DetailsDepthOffset = 10;
		public int SelectionFrameDepthOffset = -10;
		public int PressAnimationDepthOffset = 20;
		public int ShiftedContainerDepthOffset = 100;
        public List<GameObject> BuildingDetailsTemplates;

        // Trigger Drag Enable Changes
        public event Action DragEnableChanged;

        #endregion

        #region props

        public Vector2 SectorSize
        {
            get
            {
                return new Vector2(SectorWidget.width, SectorWidget.height);
            }
        }
        
        /// <summary>
        /// This reads the local settings flag, while AnimationEnabledChanged switches objects on
        /// UiSceneContext.IsAnimationEnabled instead.
        /// </summary>
        public bool AnimationEnabled
	    {
			get { return AppModel.Settings.AnimationEnabledLocal; }
		}

        #endregion

        #region members

        private SectorContext _context;

        /// <summary>
        /// Once the pending queue is empty, each index here matches the same index in
        /// _context.Buildings, and the remove handler relies on that.
        /// </summary>
        private readonly List<SectorBuildingView> _views = new List<SectorBuildingView>(80);

        /// <summary>
        /// Both lists are recreated when an editing session starts and set to null when it ends, so
        /// the move, flip and delete handlers only work inside a session.
        /// </summary>
        private List<SectorBuildingView> _changedViews = new List<SectorBuildingView>();
        private List<SectorBuildingView> _hiddenViews = new List<SectorBuildingView>();

        /// <summary>
        /// The view built for a building placed during editing is kept outside _views, so it never
        /// shifts collection indexes. Apply or cancel destroys it.
        /// </summary>
        private SectorBuildingView _newView;
        private SectorBuildingView _activeView;

        private readonly List<SectorTreasureView> _treasures = new List<SectorTreasureView>();

        /// <summary>
        /// Keyed by collection index, and sorted so that the lowest pending index is built first.
        /// Queuing a second insert at an index that is still pending makes Add throw
        /// ArgumentException.
        /// </summary>
        private readonly SortedDictionary<int, Context> _viewsToAdd =
            new SortedDictionary<int, Context>();

        /// <summary>
        /// Deactivated views kept for reuse by CreateElement. Decor and leveled decor views go in
        /// the second list, all others in the first.
        /// </summary>
        private List<SectorBuildingView> _cachedViews = new List<SectorBuildingView>();
        private List<SectorBuildingView> _cachedDecorViews = new List<SectorBuildingView>();

        #endregion

        #region overrides

        private void OnDragEnableChanged()
        {
            if (Application.isPlaying && DragEnableChanged != null)
                DragEnableChanged();
        }

        /// <summary>
        /// Unity stops coroutines when the object is deactivated, so a queue left unfinished is
        /// resumed here.
        /// </summary>
        protected override void OnEnabled()
        {
            if (_viewsToAdd.Count > 0)
                StartCoroutine("CreateViewsAsync");
        }

        /// <summary>
        /// Live views and both caches are destroyed. Contexts still queued in _viewsToAdd are never
        /// built.
        /// </summary>
        protected override void OnDestroyed2()
        {
            foreach (var view in _views)
                DestroyElement(view);
            _views.Clear();

            ClearViewsCaches();

            base.OnDestroyed2();
        }

        #endregion

        #region implementation

        /// <summary>
        /// Throws if the SectorView or its context is missing. The collection events are subscribed
        /// before the existing items are replayed, so inserts made afterwards reach the handlers.
        /// </summary>
        protected override void Bind()
        {
            if (View == null || View.Context == null)
                throw new InvalidOperationException("SET SectorView");

	        _context = View.Context;
            _context.OnMoveToPosition += SectorOnMoveToPosition;
            _context.SectorEditingStarted += OnSectorEditingStarted;
            _context.SectorEditingCancelled += OnSectorEditingCancelled;
            _context.SectorEditingApplied += OnSectorEditingApplied;
            _context.NewBuildingAdded += OnNewBuildingAdded;
            _context.BuildingMadeActive += OnBuildingMadeActive;
            _context.BuildingMoved += OnBuildingMoved;
            _context.BuildingFlipped += OnBuildingFlipped;
            _context.BuildingDeleted += OnBuildingDeleted;

            AnimationEnabledChanged();
            AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled.OnChange += AnimationEnabledChanged;

            ProcessStaticBuildings(_context);

            if (SectorDragCamera != null)
                SectorDragCamera.OnCameraDrag += HideSelectionByCameraDrag;

	        _context.Buildings.OnItemsRangeInsert += BuildingsOnItemsRangeInsert;
	        _context.Buildings.OnItemRemove += BuildingsOnItemRemove;
	        _context.Buildings.OnItemInsert += BuildingsOnItemInsert;
	        _context.Buildings.OnItemsClear += BuildingsOnItemsClear;
			// Existing buildings are replayed as one range insert at index 0, which builds them
			// synchronously and leaves _views aligned with the collection from the start.
			BuildingsOnItemsRangeInsert(0, EnumerateBuildings());

	        _context.Treasures.OnItemsRangeInsert += TreasuresOnItemsRangeInsert;
	        _context.Treasures.OnItemRemove += TreasuresOnItemRemove;
	        _context.Treasures.OnItemInsert += TreasuresOnItemInsert;
	        _context.Treasures.OnItemsClear += TreasuresOnItemsClear;
			TreasuresOnItemsRangeInsert(0, EnumerateTreasures());

			StaticEvent.SubscribeAsyncOnMainThread<AppView.MemoryWarningData>("MemoryWarningData", OnMemoryWarningReceived);
        }

        /// <summary>
        /// Returns at once when nothing is bound. After the context is dropped, building views go
        /// to the caches through BuildingsOnItemsClear and treasure views are destroyed.
        /// </summary>
        protected override void Unbind()
        {
            if (_context == null)
                return;
            
            if (SectorDragCamera != null)
                SectorDragCamera.OnCameraDrag -= HideSelectionByCameraDrag;
            _context.Buildings.OnItemsRangeInsert -= BuildingsOnItemsRangeInsert;
            _context.Buildings.OnItemRemove -= BuildingsOnItemRemove;
            _context.Buildings.OnItemInsert -= BuildingsOnItemInsert;
            _context.Buildings.OnItemsClear -= BuildingsOnItemsClear;
            _context.OnMoveToPosition -= SectorOnMoveToPosition;
            _context.SectorEditingStarted -= OnSectorEditingStarted;
            _context.SectorEditingCancelled -= OnSectorEditingCancelled;
            _context.SectorEditingApplied -= OnSectorEditingApplied;
            _context.NewBuildingAdded -= OnNewBuildingAdded;
            _context.BuildingMadeActive -= OnBuildingMadeActive;
            _context.BuildingMoved -= OnBuildingMoved;
            _context.BuildingFlipped -= OnBuildingFlipped;
            _context.BuildingDeleted -= OnBuildingDeleted;
            AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled.OnChange -= AnimationEnabledChanged;

			_context.Treasures.OnItemsRangeInsert -= TreasuresOnItemsRangeInsert;
			_context.Treasures.OnItemRemove -= TreasuresOnItemRemove;
			_context.Treasures.OnItemInsert -= TreasuresOnItemInsert;
			_context.Treasures.OnItemsClear -= TreasuresOnItemsClear;

			_context = null;

            BuildingsOnItemsClear();
            TreasuresOnItemsClear();
            StaticEvent.Unsubscribe<AppView.MemoryWarningData>(OnMemoryWarningReceived);
		}

		/// <summary>
		/// A static view with an empty binding path gets the sector context itself. Otherwise the
		/// inner context is resolved along its path.
		/// </summary>
		private void ProcessStaticBuildings(SectorContext context)
		{
			if (StaticViews == null || StaticViews.Count <= 0) return;

			foreach (var staticBuilding in StaticViews)
			{
				if (staticBuilding.View == null) continue;

				IContext innerContext = context;

				if (!staticBuilding.Path.Empty)
				{
					innerContext = ContextHelper.FindInnerContext(context, staticBuilding.Path, this);
				}

				staticBuilding.View.SetContext(innerContext, this);
			}
		}

        /// <summary>
        /// The drag camera's tween calls SetSelection when it finishes, which tells the context
        /// that the move has ended. A zoom with no position still runs, and in that case no
        /// completion callback is sent.
        /// </summary>
        private void SectorOnMoveToPosition(Vector2? sectorBuildingPos, float? zoom)
        {
            if (sectorBuildingPos != null)
                SectorDragCamera.MoveCameraWithTweener(sectorBuildingPos.Value, SetSelection);            

            if (zoom != null)
                SectorZoomCamera.ZoomCameraWithTweener(sectorBuildingPos, zoom.Value);
        }

	    private void OnSectorEditingStarted()
		{
			_changedViews = new List<SectorBuildingView>();
			_hiddenViews = new List<SectorBuildingView>();
		}

		/// <summary>
		/// Views hidden by deletion are reactivated, which undoes OnBuildingDeleted, because
		/// deletion only deactivates them.
		/// </summary>
		private void OnSectorEditingCancelled()
		{
			if (_newView != null)
				DestroyElement(_newView);

			foreach(var view in _hiddenViews)
			{
				if(view != null && view.gameObject != null)
				{
					view.gameObject.SetActive(true);
				}
			}

			_activeView = null;
			_changedViews = null;
			_hiddenViews = null;
			_newView = null;
		}

		/// <summary>
		/// Hidden views stay inactive and remain in _views. Only the preview view of a newly placed
		/// building is destroyed here.
		/// </summary>
		private void OnSectorEditingApplied()
	    {
			if(_newView != null)
				DestroyElement(_newView);

			_activeView = null;
			_changedViews = null;
			_hiddenViews = null;
			_newView = null;
		}

		private void OnNewBuildingAdded (SectorBuildingContext buildingContext)
		{
			_newView = CreateElement(buildingContext);
		}

        /// <summary>
        /// Views are matched by BuildingId. When no placed view matches, the new building's view
        /// becomes active. A null context leaves the previous active view unchanged.
        /// </summary>
        private void OnBuildingMadeActive(SectorBuildingContext buildingContext)
	    {
		    if(buildingContext == null) return;
            
            _activeView = _views.Find(v => buildingContext.Context.Value.Building.Value.BuildingId == v.BaseContext.Context.Value.Building.Value.BuildingId);
			_activeView = _activeView ?? _newView;
	    }
	    
		/// <summary>
		/// OnBuildingMadeActive must have set _activeView first. The Contains check keeps each view
		/// in _changedViews only once, however many moves it gets.
		/// </summary>
		private void OnBuildingMoved(SectorBuildingContext buildingContext)
		{
			if(_activeView.BaseContext.Context.Value.Building.Value.BuildingId != buildingContext.Context.Value.Building.Value.BuildingId)
				throw new Exception("Trying to move inactive building");

			if(!_changedViews.Contains(_activeView))
				_changedViews.Add(_activeView);
		}

		private void OnBuildingFlipped(SectorBuildingContext buildingContext)
		{
			if(_activeView.BaseContext.Context.Value.Building.Value.BuildingId != buildingContext.Context.Value.Building.Value.BuildingId)
				throw new Exception("Trying to flip inactive building");

			// The flip state comes from the temporary position, so the view shows the flip that
			// has not yet been applied.
			_activeView.Flip(_activeView.BaseContext.Context.Value.Building.Value.TemporaryPosition.Flipped);

			if(!_changedViews.Contains(_activeView))
				_changedViews.Add(_activeView);
		}

		/// <summary>
		/// The view is hidden rather than destroyed, so a cancel can show it again. The active view
		/// is then cleared.
		/// </summary>
		private void OnBuildingDeleted (SectorBuildingContext buildingContext)
		{
			if(_activeView.BaseContext.Context.Value.Building.Value.BuildingId != buildingContext.Context.Value.Building.Value.BuildingId)
				throw new Exception("Trying to deleted inactive building");

			HideElement(_activeView);

			if(!_hiddenViews.Contains(_activeView))
				_hiddenViews.Add(_activeView);

			_activeView = null;
		}

        private void OnMemoryWarningReceived(AppView.MemoryWarningData data)
        {
            ClearViewsCaches();
        }

        private void ClearViewsCaches()
        {
            foreach (var view in _cachedViews)
                DestroyElement(view);
            _cachedViews.Clear();

            foreach (var view in _cachedDecorViews)
                DestroyElement(view);
            _cachedDecorViews.Clear();
        }

        #endregion

        #region handlers

        private void SetSelection()
        {
            _context.OnSectorMoveFinished();
        }
        
        /// <summary>
        /// Animated and static graphics are switched in opposite directions, and only when both
        /// lists are assigned. Live building views are refreshed either way.
        /// </summary>
        private void AnimationEnabledChanged()
	    {
			if(AnimationContainer != null && StaticGraphicsContainer != null)
			{
				foreach(var view in AnimationContainer)
				{
					view.SetActive(AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled.Value);
				}
				foreach(var view in StaticGraphicsContainer)
				{
					view.SetActive(!AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled.Value);
				}
			}
				
			foreach(var view in _views)
			{
				view.UpdateAnimationState();
			}
	    }

        private void HideSelectionByCameraDrag()
        {		
            _context.OnSectorMoveStarted();
        }

        /// <summary>
        /// Queued indexes refer to the cleared collection, so the coroutine and the queue are
        /// dropped first. Each view is classified before its context is detached, because the type
        /// is read from view.Context. It is then moved far off-screen and deactivated.
        /// </summary>
        private void BuildingsOnItemsClear()
        {
            StopCoroutine("CreateViewsAsync");
            _viewsToAdd.Clear();

            foreach (var view in _views)
            {
                if (((SectorBuildingContext)view.Context).ContextType == SectorBuildingContext.SectorBuildingContextType.Decor ||
                    ((SectorBuildingContext)view.Context).ContextType == SectorBuildingContext.SectorBuildingContextType.LeveledDecor)
                    _cachedDecorViews.Add(view);
                else
                    _cachedViews.Add(view);
                
                view.SetContext(null, this);
                view.gameObject.transform.localPosition = new Vector3(10000f, 10000f, 0);
                view.gameObject.SetActive(false);
            }
		    _views.Clear();
        }

        /// <summary>
        /// The coroutine is started only when the queue goes from empty to one entry. For example,
        /// inserts at 3 and then 5 in one frame share one coroutine, which builds 3 and then 5.
        /// </summary>
        private void BuildingsOnItemInsert(int position, Context insertedItem)
	    {
	        _viewsToAdd.Add(position, insertedItem);

	        if (_viewsToAdd.Count == 1)
	            StartCoroutine("CreateViewsAsync");
	    }

		private void BuildingsOnItemRemove(int position)
		{
			// Pending inserts are built now, so _views is aligned with the collection again.
			StopCoroutine("CreateViewsAsync");
			while (_viewsToAdd.Count != 0)
			{
				CreateFirstPendingView();
			}

			// For example, if index 2 is queued and index 4 is removed, index 2 is built first, so
			// _views[4] is the right view.
			var view = _views[position];
			DestroyElement(view);
			_views.RemoveAt(position);
		}

		/// <summary>
		/// The contexts are built synchronously as InsertRange enumerates the lazy Select.
		/// </summary>
		private void BuildingsOnItemsRangeInsert(int position, IEnumerable<IContext> insertedItems)
		{
			_views.InsertRange(position, insertedItems.Select(CreateElement));
		}

	    /// <summary>
	    /// Treasures are never queued or cached. Their views are destroyed and rebuilt with the
	    /// collection.
	    /// </summary>
	    private void TreasuresOnItemsClear()
	    {
	        foreach (var cx in _treasures)
	            DestroyTreasure(cx);
	        _treasures.Clear();
	    }

	    private void TreasuresOnItemInsert(int position, Context insertedItem)
	    {
	        // CreateTreasure may return null, which is stored as is. DestroyTreasure skips such
	        // entries.
	        _treasures.Insert(position, CreateTreasure(insertedItem));
	    }

	    private void TreasuresOnItemRemove(int position)
	    {
	        var view = _treasures[position];
	        DestroyTreasure(view);
	        _treasures.RemoveAt(position);
	    }

	    private void TreasuresOnItemsRangeInsert(int position, IEnumerable<IContext> insertedItems)
	    {
	        _treasures.InsertRange(position, insertedItems.Select(CreateTreasure));
        }

        #endregion

        #region	helpers

        /// <summary>
        /// Yields nothing when unbound. Count is read at every step, so the sequence follows the
        /// live collection.
        /// </summary>
        private IEnumerable<IContext> EnumerateBuildings()
        {
            if (_context == null) yield break;

            for (int index = 0; index < _context.Buildings.Count; index++)
                yield return _context.Buildings[index];
        }

        private IEnumerable<IContext> EnumerateTreasures()
        {
            if (_context == null) yield break;

            for (int i = 0; i < _context.Treasures.Count; i++)
                yield return _context.Treasures[i];
        }

        private SectorBuildingView CreateElement(IContext iCx)
        {
            SectorBuildingView view;

            var cx = (SectorBuildingContext) iCx;
            // && binds tighter than ||, so a new object is made whenever _cachedViews is empty, or
            // when a decor-type context finds _cachedDecorViews empty. For example, a Decor
            // context with two cached decor views and no cached plain views still creates a new
            // object.
            if ((cx.ContextType == SectorBuildingContext.SectorBuildingContextType.Decor || cx.ContextType == SectorBuildingContext.SectorBuildingContextType.LeveledDecor) 
                && _cachedDecorViews.Count == 0
                || _cachedViews.Count == 0)
            {
				GameObject buildingGo = NGUITools.AddChild(BuildingsContainer ?? gameObject, SectorBuildingPrefab);
                view = (buildingGo != null) ? buildingGo.GetComponent<SectorBuildingView>() : null;

                // Fresh objects cannot have a tutorial child yet, so no existing check is done,
                // and leveled decor is included here.
                if(cx.ContextType != SectorBuildingContext.SectorBuildingContextType.Decor)
                    AddTutorialObjectIfNeeded(cx, buildingGo, false);
            }
            else
            {
                // Only plain Decor takes from the decor cache. A LeveledDecor context reaching
                // this branch takes from _cachedViews.
                if (cx.ContextType == SectorBuildingContext.SectorBuildingContextType.Decor)
                {
                    view = _cachedDecorViews.Last();
                    _cachedDecorViews.Remove(view);
                }
                else
                {
                    view = _cachedViews.Last();
                    _cachedViews.Remove(view);
                    // Reused views may already carry a tutorial child from an earlier context, so
                    // the check is made to avoid adding a duplicate.
                    AddTutorialObjectIfNeeded(cx, view.gameObject, true);
                }
            }

			if(view != null)
			{
				// The selection frame offset is passed relative to the details offset. With the
				// defaults, that is -10 - 10 = -20.
				view.Initialize(iCx, this, ZFactor, DetailsDepthOffset, (SelectionFrameDepthOffset - DetailsDepthOffset), PressAnimationDepthOffset, ShiftedContainerDepthOffset);
			}
			else
			{
				// The null result is still returned and is stored by the caller.
				Debug.LogWarning(string.Format("Cannot create Sector Element for context = {0}", iCx));
			}

            return view;
        }

        /// <summary>
        /// Only the five listed building types get the tutorial object. The scan includes inactive
        /// children and pre-existing bindings, and each found binding is pointed at the building
        /// collider or the view object.
        /// </summary>
        private void AddTutorialObjectIfNeeded(SectorBuildingContext sectorBuildingContext, GameObject result, bool checkExisting)
        {
            int buildingType = sectorBuildingContext.TypeId;
            if (buildingType != BuildingTypeId.BuildingIdHousingEstate &&
                buildingType != BuildingTypeId.BuildingIdTitaniumShaft &&
                buildingType != BuildingTypeId.BuildingIdUraniumMine &&
                buildingType != BuildingTypeId.BuildingIdBarracks &&
                buildingType != BuildingTypeId.BuildingIdHeroBuilding)
                return;

            if (!checkExisting || (result.GetComponentInChildren<WizardViewActivity>() == null))
            {
                var wizardActivityGo = NGUITools.AddChild(result, SectorBuildingTutorialPrefab);
                var testView = result.GetComponent<SectorBuildingView>();

                var lbinds = result.GetComponentsInChildren<MultiDepthBinding>(true);
                for (int i = 0; i < lbinds.Length; i++)
                {
                    lbinds[i].Target = testView.Building.Collider.gameObject;
                }

				var tbinds = result.GetComponentsInChildren<WizardViewSectorMove>(true);
				for (int i = 0; i < tbinds.Length; i++)
				{
					tbinds[i].Target = testView.gameObject;
				}
            }
        }

        /// <summary>
        /// A prefab without a SectorTreasureView logs a warning and yields null. The depth settings
        /// are set after the context is bound.
        /// </summary>
        private SectorTreasureView CreateTreasure(IContext iCx)
        {
            var go = NGUITools.AddChild(TreasureContainer ?? gameObject, SectorTreasurePrefab);
            var cx = (go != null) ? go.GetComponent<SectorTreasureView>() : null;
            if (cx == null)
            {
                Debug.LogWarning(string.Format("Cannot create Sector Treasure for context = {0}", iCx));
                return null;
            }

            cx.SetContext(iCx, this);
            cx.ShiftedContainerDepthOffset = ShiftedContainerDepthOffset;
            cx.ZFactor = ZFactor;

            return cx;
        }

	    private void DestroyTreasure(SectorTreasureView cx)
	    {
			// Unity's overloaded bool check treats destroyed objects as false, as well as null
			// references.
			if (cx && cx.gameObject)
			{
				cx.SetContext(null);
				cx.Destroy();
			}
	    }

		/// <summary>
		/// Unlike treasures, the whole building GameObject is destroyed with Object.Destroy.
		/// </summary>
		private void DestroyElement(SectorBuildingView cx)
		{
			if (cx && cx.gameObject)
			{
				cx.SetContext(null);
				Destroy(cx.gameObject);
			}
		}
		
		/// <summary>
		/// The view keeps its context and its place in _views, so the cancel handler can reactivate
		/// it.
		/// </summary>
		private void HideElement(SectorBuildingView cx)
		{
			if(cx && cx.gameObject)
			{
				cx.gameObject.SetActive(false);
			}
		}
		
        /// <summary>
        /// The first yield moves all work to the next frame, so inserts made in the same frame are
        /// batched. Each later frame builds at most two views.
        /// </summary>
        private IEnumerator CreateViewsAsync()
        {
            yield return null;

            while (_viewsToAdd.Count != 0)
            {
                CreateFirstPendingView();

                if (_viewsToAdd.Count != 0)
                {
                    CreateFirstPendingView();
                }

                yield return null;
            }
        }

        /// <summary>
        /// The lowest index is built first, so inserting in ascending order keeps every later
        /// queued position valid.
        /// </summary>
        private void CreateFirstPendingView()
        {
            var first = _viewsToAdd.First();
            _views.Insert(first.Key, CreateElement(first.Value));
            _viewsToAdd.Remove(first.Key);
        }

        #endregion
    }
}
