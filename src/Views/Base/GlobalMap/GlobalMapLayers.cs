/*
 * Keeps pooled map element views for emitters, mines, monsters, raids and sectors in step with an
 * observable set of contexts. A GlobalMapLayer binds to the set and handles its Changed event.
 * Removed items send their views to a cache list, and added items are queued and given views by a
 * coroutine that reuses cached views first. Each element view listens to a change event on its
 * context and passes the new position to a callback, which the layer routes to the chunk
 * controller's PositionElement. ElementPosition splits a world coordinate into a grid cell and a
 * fractional offset by rounding toward negative infinity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Views.Base.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Base.GlobalMap {

	/// <summary>
	/// Component that only carries tile data, a map position and DefaultId, which starts at -1;
	/// nothing in this code reads them.
	/// </summary>
	public class ChunkTileView : UnityEngine.MonoBehaviour {
		public Assets.Model.Base.Gameplay.Map.ChunkTile TileData;
		public ViewModel.Base.Controls.MainScene.Map.MapPosStruct MapPosition;
		public int DefaultId = -1;
	}

	/// <summary>
	/// Grid cell, world coordinate and in-cell offset of a point; GridStep is fixed at construction
	/// and is the divisor for every conversion.
	/// </summary>
	public class ElementPosition
	{
		private int _gridStep = 1;

		public ElementPosition(int gridStep)
		{
			GridStep = gridStep;
		}

		public ElementPosition(ViewModel.Base.Controls.MainScene.Map.MapPosStruct pos, int gridStep)
		{
			GridStep = gridStep;
			SetPosition(pos);
		}

		public ViewModel.Base.Controls.MainScene.Map.MapPosStruct WorldPosition { get; private set; }

		public ViewModel.Base.Controls.MainScene.Map.MapPosStruct GridPosition { get; private set; }

		public UnityEngine.Vector2 Offset { get; private set; }

		/// <summary>
		/// Offset shifted by -0.1 on both axes.
		/// </summary>
		public UnityEngine.Vector2 SectorOffset
		{
			get { return Offset + new UnityEngine.Vector2(-0.1f, -0.1f); }
		}

		/// <summary>
		/// Multiplication binds tighter than ^, so this is X ^ (Y * 397), computed as int and
		/// widened to long.
		/// </summary>
		public long GetHash()
		{
			return GridPosition.X ^ GridPosition.Y * 397;
		}

		public bool IsInitialized { get; private set; }

		public int GridStep
		{
			get { return _gridStep; }
			private set { _gridStep = value; }
		}

		/// <summary>
		/// Floors the division for negatives, where C# division truncates toward zero. Step 10, X =
		/// -13: -13 / 10 is -1, remainder -3 is non-zero, so the cell is -2 and the offset is (10 -
		/// 3) / 10 = 0.7, giving -2 * 10 + 7 = -13. X = 13 gives cell 1 and offset 0.3. X = -20
		/// divides exactly, giving cell -2 and offset 0.
		/// </summary>
		public void SetPosition(ViewModel.Base.Controls.MainScene.Map.MapPosStruct pos)
		{
			WorldPosition = pos;

			GridPosition = new ViewModel.Base.Controls.MainScene.Map.MapPosStruct
			{
				X = pos.X / _gridStep + (pos.X < 0 && pos.X % _gridStep != 0 ? -1 : 0),
				Y = pos.Y / _gridStep + (pos.Y < 0 && pos.Y % _gridStep != 0 ? -1 : 0),
			};

			var offset = new UnityEngine.Vector2();
			if (pos.X < 0 && pos.X % _gridStep != 0)
			{
				offset.x = (float) (_gridStep - Math.Abs(pos.X) % _gridStep)/_gridStep;
			}
			else
			{
				offset.x = (float) (pos.X % _gridStep)/_gridStep;
			}

			if (pos.Y < 0 && pos.Y % _gridStep != 0)
			{
				offset.y = (float) (_gridStep - Math.Abs(pos.Y) % _gridStep)/_gridStep;
			}
			else
			{
				offset.y = (float) (pos.Y % _gridStep)/_gridStep;
			}

			Offset = offset;

			IsInitialized = true;
		}

		/// <summary>
		/// Inverse direction: the world position is the cell's corner, with Z 0 and a zero offset.
		/// </summary>
		public void SetGridPosition(ViewModel.Base.Controls.MainScene.Map.MapPosStruct pos)
		{
			GridPosition = pos;
			WorldPosition = new ViewModel.Base.Controls.MainScene.Map.MapPosStruct(GridPosition.X*_gridStep, GridPosition.Y*_gridStep, 0);
			Offset = new UnityEngine.Vector2(0, 0);

			IsInitialized = true;
		}

		/// <summary>
		/// Only an exact ElementPosition counts, so subclasses never compare equal; equality and
		/// hash use WorldPosition alone.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof (ElementPosition)) return false;
			return WorldPosition.Equals(((ElementPosition) obj).WorldPosition);
		}

		public override int GetHashCode()
		{
			return WorldPosition.GetHashCode();
		}
	}

	public abstract class GlobalMapElementView<TContext> : NguiVariableDataContext where TContext : ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext
	{
		public event System.Action ContextChanged;

		public bool ForceUpdate { get; set; }

		public bool MustDisableGameObject { get; set; }

		public TContext Context { get; private set; }

		protected Views.Common.Cameras.DragCamera DragCamera { get; private set; }

		/// <summary>
		/// Assigning the current context again returns at once, so no re-subscription happens and
		/// ContextChanged is not raised.
		/// </summary>
		public void SetContext(TContext context)
		{
			if (ReferenceEquals(Context, context))
			{
				return;
			}

			// The old context must be unsubscribed before the switch, because the Subscribe and
			// Unsubscribe overrides read Context.
			if (Context != null)
			{
				UnsubscribePosChanged();
			}

			Context = context;
			// Both the typed property and the base class's Context receive the value before
			// UpdateContext runs.
			base.Context = context;
			UpdateContext();

			if (Context == null)
			{
				Deactivate();
			}
			else
			{
				Activate();
			}

			if (ContextChanged != null)
			{
				ContextChanged();
			}
		}

		public Views.Common.Buttons.DragHandler ElementClickHandler;
		public Views.Common.Buttons.DragHandler BriefClickHandler;
		public Views.Common.Buttons.DragHandler OccupantBriefClickHandler;
		public TweenAlpha AppearanceTweener;

		/// <summary>
		/// Set by the layer in AddView to forward to ChunksController.PositionElement; the
		/// subclasses call it without a null check.
		/// </summary>
		protected System.Action<UnityEngine.GameObject, ViewModel.Base.Controls.MainScene.Map.MapPosStruct> OnPositionAction;

		public void SetPositionAction(Action<UnityEngine.GameObject, ViewModel.Base.Controls.MainScene.Map.MapPosStruct> act)
		{
			OnPositionAction = act;
		}

		protected abstract void OnMapPosChanged();
		protected abstract void SubscribePosChanged();
		protected abstract void UnsubscribePosChanged();
		public abstract ViewModel.Base.Controls.MainScene.Map.MapPosStruct GetPosition();

		/// <summary>
		/// Passes the camera to each assigned click handler; the sector view overrides this to add
		/// its logo handlers.
		/// </summary>
		public virtual void SetDragCamera(Views.Common.Cameras.DragCamera dragCamera)
		{
			DragCamera = dragCamera;
			if (ElementClickHandler != null)
			{
				ElementClickHandler.DragCamera = dragCamera;
			}

			if (BriefClickHandler != null)
			{
				BriefClickHandler.DragCamera = dragCamera;
			}

			if (OccupantBriefClickHandler != null)
			{
				OccupantBriefClickHandler.DragCamera = dragCamera;
			}
		}

		protected void PlayAppearance()
		{
			// A tween is not started on an object that is inactive in the hierarchy.
			if (AppearanceTweener == null || !gameObject.activeInHierarchy)
			{
				return;
			}

			AppearanceTweener.ResetToBeginning();
			AppearanceTweener.PlayForward();
		}

		/// <summary>
		/// Snaps the fade to its end value and stops it, so the element shows without animating.
		/// </summary>
		protected void ResetAppearence()
		{
			if (AppearanceTweener == null)
			{
				return;
			}

			AppearanceTweener.ResetToEnd();
			AppearanceTweener.Stop();
		}

		/// <summary>
		/// Positions immediately only when the context is already initialized; otherwise the first
		/// change event places it. A handler OnEnable attached when the object was switched on is
		/// removed before subscribing, so only one remains.
		/// </summary>
		private void Activate()
		{
			// Set only when the layer's ResetContexts is true, so sector views are never switched
			// on or off here. Turning the object on runs OnEnable, which already subscribes.
			if (MustDisableGameObject && !gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}

			if (Context.Initialized)
			{
				OnMapPosChanged();
			}

			UnsubscribePosChanged();
			SubscribePosChanged();
		}

		private void Deactivate()
		{
			// Views from sector layers stay active with a null context.
			if (MustDisableGameObject)
			{
				gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Element and brief clicks both open the same context menu.
		/// </summary>
		private void OnClickHandler()
		{
			if (Context != null)
			{
				Context.OpenMenu();
			}
		}

		private void OnOccupantClickHandler()
		{
			if (Context != null)
			{
				Context.OpenOccupantMenu();
			}
		}

		/// <summary>
		/// Click handlers go through NGUI EventDelegate lists, and OnDisable removes them, so
		/// enabling and disabling must stay paired.
		/// </summary>
		protected virtual void OnEnable()
		{
			if (ElementClickHandler != null)
			{
				EventDelegate.Add(ElementClickHandler.OnClicked, OnClickHandler);
			}

			if (BriefClickHandler != null)
			{
				EventDelegate.Add(BriefClickHandler.OnClicked, OnClickHandler);
			}

			if (OccupantBriefClickHandler != null)
			{
				EventDelegate.Add(OccupantBriefClickHandler.OnClicked, OnOccupantClickHandler);
			}

			SubscribePosChanged();
		}

		protected virtual void OnDisable()
		{
			UnsubscribePosChanged();

			if (ElementClickHandler != null)
			{
				EventDelegate.Remove(ElementClickHandler.OnClicked, OnClickHandler);
			}

			if (BriefClickHandler != null)
			{
				EventDelegate.Remove(BriefClickHandler.OnClicked, OnClickHandler);
			}

			if (OccupantBriefClickHandler != null)
			{
				EventDelegate.Remove(OccupantBriefClickHandler.OnClicked, OnOccupantClickHandler);
			}
		}
	}

	/// <summary>
	/// Positioned from its context's View change; EmitterMode makes it use OriginalPosition instead
	/// of Position.
	/// </summary>
	public class GlobalMapEmitterElementView : GlobalMapElementView<ViewModel.Base.Controls.MainScene.Map.GlobalMapTowerLocationContext>
	{
		private ViewModel.Base.Controls.MainScene.Map.MapPosStruct _mapPosition;
		public bool EmitterMode;

		protected override void OnMapPosChanged()
		{
			// Nothing happens until View carries a value, because the name comes from it.
			if (Context != null&&Context.View!=null && Context.View.Value!=null)
			{
			    name = Context.View.Value.Name;

				var pos = EmitterMode ? Context.OriginalPosition.Value : Context.Position.Value;

			    // Cached so GetPosition returns the last position sent to the chunk controller.
			    _mapPosition = pos;

				OnPositionAction(gameObject, pos);
			}
		}

		protected override void SubscribePosChanged()
		{
			if (Context != null&&Context.View!=null)
			{
				Context.View.OnChange += OnMapPosChanged;
			}
		}

		protected override void UnsubscribePosChanged()
		{
			if (Context != null && Context.View!=null)
			{
				Context.View.OnChange -= OnMapPosChanged;
			}
		}

		public override ViewModel.Base.Controls.MainScene.Map.MapPosStruct GetPosition()
		{
			return _mapPosition;
		}
	}

	/// <summary>
	/// Pools emitter views over tower location contexts with the default reset behaviour.
	/// </summary>
	public class GlobalMapEmittersLayer : GlobalMapLayer<GlobalMapEmitterElementView, ViewModel.Base.Controls.MainScene.Map.GlobalMapTowerLocationContext>
	{
	}

	/// <summary>
	/// Pools element views for one bound set. _views holds views with live items, _viewsCache holds
	/// idle ones, and _itemsToAdd queues contexts that still need a view.
	/// </summary>
	public abstract class GlobalMapLayer<TElementView, TElementContext> : UnityEngine.MonoBehaviour
		where TElementView : GlobalMapElementView<TElementContext>
		where TElementContext : ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext
	{
		public UnityEngine.GameObject ElementTemplate;

		public MapBaseController ChunksController;

		public UnityEngine.Camera GlobalMapCamera;

		public UnityEngine.GameObject SubpanelTemplate;

		/// <summary>
		/// Number of views built and parked in the cache at Start.
		/// </summary>
		public int CacheStartAmount = 30;

		private readonly List<TElementView> _views = new List<TElementView>();
		private readonly LinkedList<TElementView> _viewsCache = new LinkedList<TElementView>();
		private readonly LinkedList<TElementContext> _itemsToAdd = new LinkedList<TElementContext>();
		/// <summary>
		/// Removals that arrive while the layer is inactive, replayed by UpdateElements.
		/// </summary>
		private readonly List<TElementContext> _removedWhileDisabled = new List<TElementContext>();
		private ViewModel.Base.Common.Contextes.Core.ObservableSetBase<TElementContext> _collection;

		/// <summary>
		/// When true, views lose their context on removal and are disabled. The sector layer
		/// returns false so views keep their contexts and can be matched again.
		/// </summary>
		protected virtual bool ResetContexts
		{
			get { return true; }
		}

		private UnityEngine.Coroutine _updateItemsCoroutine;

		private void Start()
		{
			CreateCache();
		}

		private void CreateCache()
		{
			for (int i = 0; i < CacheStartAmount; i++)
			{
				var v = AddView();
				// Parked far back on Z before entering the cache.
				v.gameObject.transform.position = new UnityEngine.Vector3(0, 0, -10000f);
				MoveViewToCache(v);
			}
		}

		/// <summary>
		/// Only rebuilds after Bind; OnDisable has destroyed every view, so this repopulates from
		/// the full set.
		/// </summary>
		private void OnEnable()
		{
			if (_collection != null)
			{
				UpdateElements();
			}
		}

		protected void OnDestroy()
		{
			DestroyCache();
		}

		/// <summary>
		/// Disabling throws away all views, cached ones too; CreateCache runs only in Start, so
		/// later views come from AddView.
		/// </summary>
		private void OnDisable()
		{
			DestroyCache();
		}

		/// <summary>
		/// Subscribes, then queues every current context at once. A later Bind without Unbind
		/// leaves the earlier handler attached.
		/// </summary>
		public void Bind(ViewModel.Base.Common.Contextes.Core.ObservableSetBase<TElementContext> collection)
		{
			_collection = collection;
			_collection.Changed += OnElementsChanged;
			UpdateElements();
		}

		public void Unbind()
		{
			if (_collection == null)
			{
				return;
			}

			_collection.Changed -= OnElementsChanged;
			_collection = null;
		}

		public TElementView FindView(Predicate<TElementContext> predicate)
		{
			return _views.Find(v => predicate(v.Context));
		}

		/// <summary>
		/// Moves all live views to the cache, then treats the whole set as added and the remembered
		/// removals as removed.
		/// </summary>
		protected void UpdateElements()
		{
			Clear();

			if(_collection==null || _removedWhileDisabled==null) {return;}
			OnElementsChanged(_collection.Contexts, _removedWhileDisabled);
		}

		private void OnElementsChanged(IEnumerable<TElementContext> added, IEnumerable<TElementContext> removed)
		{
			// While inactive, only removals are kept, without duplicates. Additions can be dropped
			// because UpdateElements re-adds the full set on enable.
			if (!enabled || !gameObject || !gameObject.activeSelf || !gameObject.activeInHierarchy)
			{
				var list=removed.Where(el => !_removedWhileDisabled.Contains(el));
				_removedWhileDisabled.AddRange(list);
				return;
			}

			// The running coroutine reads _itemsToAdd, so it is stopped before the queue changes
			// and restarted at the end if work remains.
			if (_updateItemsCoroutine != null)
			{
				StopCoroutine(_updateItemsCoroutine);
				_updateItemsCoroutine = null;
			}

			if (removed != null)
			{
				bool resetContexts = ResetContexts;
				foreach (TElementContext element in removed)
				{
					// Contexts match by reference or by EqualsData, so a removal also cancels a
					// queued add for an equal but distinct instance.
					var pendingAdd = FindInLinkedList(_itemsToAdd, i => ReferenceEquals(i, element) || i.EqualsData(element));
					if (pendingAdd != null)
					{
						_itemsToAdd.Remove(pendingAdd);
					}

					TElementView view = _views.Find(v => ReferenceEquals(v.Context, element) || v.Context.EqualsData(element));
					if (view == null)
					{
						continue;
					}

					// With ResetContexts false the view keeps its old context in the cache, which
					// lets UpdateItemsCoroutine hand it back to an equal context.
					if (resetContexts)
					{
						view.SetContext(null);
					}

					ChunksController.OnElementViewRemoved(view.gameObject);

					MoveViewToCache(view);
				}
			}

			if (added != null)
			{
				foreach (TElementContext element in added)
				{
					// No match queues the item. A distinct instance with equal data replaces the
					// queued one and moves to the tail. The same instance is left where it is.
					var pendingAdd = FindInLinkedList(_itemsToAdd, i => ReferenceEquals(i, element) || i.EqualsData(element));
					if (pendingAdd == null)
					{
						_itemsToAdd.AddLast(element);
					}
					else if (!ReferenceEquals(pendingAdd.Value, element))
					{
						if (pendingAdd.Value.EqualsData(element))
						{
							_itemsToAdd.Remove(pendingAdd);
							_itemsToAdd.AddLast(element);
						}
					}
				}
			}

			if (_itemsToAdd.Count > 0)
			{
				_updateItemsCoroutine = StartCoroutine(UpdateItemsCoroutine());
			}
		}

		/// <summary>
		/// AddFirst puts recently freed views at the front, where FindInLinkedList looks first.
		/// </summary>
		private void MoveViewToCache(TElementView view)
		{
			_views.Remove(view);
			_viewsCache.AddFirst(view);
		}

		/// <summary>
		/// Takes items from the head in order. Lookup prefers a cached view already bound to an
		/// equal context, then a cached view with no context, then a new view. ForceUpdate makes
		/// the sector view reposition even if its position looks unchanged.
		/// </summary>
		private System.Collections.IEnumerator UpdateItemsCoroutine()
		{
			int added = 0;
			while (_itemsToAdd.Count > 0)
			{
				TElementContext item = _itemsToAdd.First.Value;
				_itemsToAdd.RemoveFirst();

				TElementView view;
				if (_viewsCache.Count > 0)
				{
					var cacheElement = FindInLinkedList(_viewsCache, v => v.Context != null && (ReferenceEquals(v.Context, item) || v.Context.EqualsData(item)));
					if (cacheElement != null)
					{
						view = cacheElement.Value;
						view.ForceUpdate = true;
						_views.Add(view);
					}
					else
					{
						cacheElement = FindInLinkedList(_viewsCache, v => v.Context == null);
						if (cacheElement == null)
						{
							view = AddView();
						}
						else
						{
							view = cacheElement.Value;
							view.ForceUpdate = true;
							_views.Add(view);
						}
					}

					// The chosen node leaves the cache here. A view from AddView was never in it
					// and is already in _views.
					if (cacheElement != null)
					{
						_viewsCache.Remove(cacheElement);
					}
				}
				else
				{
					view = AddView();
				}

				// A reused view already holding this exact instance skips SetContext and does not
				// count toward the batch.
				if (view != null && !ReferenceEquals(view.Context, item))
				{
					view.SetContext(item);

					added++;

					// The counter is never reset. With ten items, the first six are assigned
					// without waiting, and from the seventh on each assignment waits for the end
					// of the frame.
					if (added > 6)
					{
						yield return new UnityEngine.WaitForEndOfFrame();
					}
				}
			}

			// Waits one more frame before marking the coroutine finished.
			yield return null;

			_updateItemsCoroutine = null;
		}

		/// <summary>
		/// Builds a view, flags it for a forced update, routes its positioning to the chunk
		/// controller and records it as live.
		/// </summary>
		private TElementView AddView()
		{
			TElementView view = CreateView();
			view.ForceUpdate = true;
			view.SetPositionAction((r, s) =>
			{
				ChunksController.PositionElement(r, s);

			});

			_views.Add(view);

			return view;
		}

		/// <summary>
		/// Linear scan from the head; it returns the first matching node, or null when the loop
		/// runs past the tail.
		/// </summary>
		private static LinkedListNode<T> FindInLinkedList<T>(LinkedList<T> list, Func<T, bool> predicate)
		{
			LinkedListNode<T> node;
			for (node = list.First; node != null; node = node.Next)
			{
				if (predicate(node.Value))
				{
					break;
				}
			}

			return node;
		}

		/// <summary>
		/// Views keep their GameObjects; only contexts are reset, and only when ResetContexts is
		/// true. Pending adds are dropped.
		/// </summary>
		private void Clear()
		{
			bool resetContexts = ResetContexts;
			foreach (TElementView view in _views)
			{
				if (resetContexts)
				{
					view.SetContext(null);
				}

				_viewsCache.AddFirst(view);
			}

			_views.Clear();
			_itemsToAdd.Clear();
		}

		private TElementView CreateView()
		{
			// New views go under SubpanelTemplate when one is assigned, otherwise under the layer
			// itself.
			GameObject parent = SubpanelTemplate;
			if (parent == null)
			{
				parent = gameObject;
			}

			GameObject newObject = NGUITools.AddChild(parent, ElementTemplate);
			if (newObject != null && ElementTemplate != null)
			{
				// Copies the template's local scale onto the new child.
				newObject.transform.localScale = ElementTemplate.transform.localScale;
			}

			newObject.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
			// Wires the drag camera into handlers found by child path "Image" and
			// "Image/Brief/AllianceLogo", and the billboard camera under "Image/Brief"; missing
			// children are skipped.
			Transform picture = newObject.transform.Find("Image");
			if (picture != null)
			{
				Views.Common.Buttons.DragHandler dh = picture.GetComponent<Views.Common.Buttons.DragHandler>();
				if (dh != null)
				{
					dh.DragCamera = ChunksController.View;
				}

				Transform probablyAllianceLogo = picture.Find("Brief/AllianceLogo");
				if (probablyAllianceLogo != null)
				{
					Views.Common.Buttons.DragHandler avatarDragHandler = probablyAllianceLogo.GetComponent<Views.Common.Buttons.DragHandler>();
					if (avatarDragHandler != null)
					{
						avatarDragHandler.DragCamera = ChunksController.View;
					}
				}
			}

			Transform brief = newObject.transform.Find("Image/Brief");
			if (brief != null)
			{
				Views.Base.Common.Modifiers.CameraFacingBillboard b = brief.GetComponent<Views.Base.Common.Modifiers.CameraFacingBillboard>();
				if (b != null)
				{
					b.Camera = GlobalMapCamera;
				}
			}

			TElementView v = newObject.GetComponent<TElementView>();
			if (v != null)
			{
				v.SetDragCamera(ChunksController.View);
				// Ties disabling the object on a null context to the layer's ResetContexts.
				v.MustDisableGameObject = ResetContexts;
			}

			return v;
		}

		/// <summary>
		/// Clears each context first so position subscriptions are removed, then destroys the
		/// objects. Stopping coroutines keeps the update coroutine from touching destroyed views.
		/// </summary>
		private void DestroyCache()
		{
			int i = 0;
			while (i < _views.Count)
			{
				_views[i].SetContext(null);
				UnityEngine.Object.Destroy(_views[i].gameObject);
				i++;
			}

			foreach (TElementView view in _viewsCache)
			{
				view.SetContext(null);
				UnityEngine.Object.Destroy(view.gameObject);
			}

			_views.Clear();
			_viewsCache.Clear();

			_itemsToAdd.Clear();

			StopAllCoroutines();
		}
	}

	/// <summary>
	/// Follows its context's View change, though the position it reads and sends comes from
	/// Position.
	/// </summary>
	public class GlobalMapMineElementView : GlobalMapElementView<ViewModel.Base.Controls.MainScene.Map.GlobalMapLocationContext>
	{
		private ViewModel.Base.Controls.MainScene.Map.MapPosStruct _mapPosition;

		protected override void OnMapPosChanged()
		{
			if (Context != null)
			{
				// The name includes NoteId and the current coordinates.
				name = "Mine#" + Context.NoteId + " x" + Context.Position.Value.X + " y" + Context.Position.Value.Y;
			    _mapPosition = Context.Position.Value;

				OnPositionAction(gameObject, Context.Position.Value);
			}
		}

		protected override void SubscribePosChanged()
		{
			if (Context != null)
			{
				Context.View.OnChange += OnMapPosChanged;
			}
		}

		protected override void UnsubscribePosChanged()
		{
			if (Context != null)
			{
				Context.View.OnChange -= OnMapPosChanged;
			}
		}

		public override ViewModel.Base.Controls.MainScene.Map.MapPosStruct GetPosition()
		{
			return _mapPosition;
		}
	}

	public class GlobalMapMinesLayer : GlobalMapLayer<GlobalMapMineElementView, ViewModel.Base.Controls.MainScene.Map.GlobalMapLocationContext>
	{
	}

	/// <summary>
	/// Unlike the other element views, it subscribes to Position directly, and GetPosition reads
	/// the live value, so a context is required.
	/// </summary>
	public class GlobalMapMonsterElementView : GlobalMapElementView<ViewModel.Base.Controls.MainScene.Map.GlobalMapMonsterContext>
	{
		protected override void OnMapPosChanged()
		{
			if (Context != null)
			{
				name = "Monster#" + Context.NoteId + " x" + Context.Position.Value.X + " y" + Context.Position.Value.Y;

				OnPositionAction(gameObject, Context.Position.Value);
			}
		}

		protected override void SubscribePosChanged()
		{
			if (Context != null)
			{
				Context.Position.OnChange += OnMapPosChanged;
			}
		}

		protected override void UnsubscribePosChanged()
		{
			if (Context != null)
			{
				Context.Position.OnChange -= OnMapPosChanged;
			}
		}

		public override ViewModel.Base.Controls.MainScene.Map.MapPosStruct GetPosition()
		{
			return Context.Position.Value;
		}
	}

	public class GlobalMapMonstersLayer : GlobalMapLayer<GlobalMapMonsterElementView, ViewModel.Base.Controls.MainScene.Map.GlobalMapMonsterContext>
	{
	}

	/// <summary>
	/// Besides positioning, replays the appearance fade and raises MapPosChanged after caching the
	/// new position.
	/// </summary>
	public class GlobalMapRaidElementView : GlobalMapElementView<ViewModel.Base.Controls.MainScene.Map.GlobalMapRaidLocationContext>
	{
		private ViewModel.Base.Controls.MainScene.Map.MapPosStruct _mapPosition;

		public event System.Action MapPosChanged;

		protected override void OnMapPosChanged()
		{
			if (Context != null)
			{
				name = "Raid#" + Context.NoteId + " x" + Context.Position.Value.X + " y" + Context.Position.Value.Y;

				OnPositionAction(gameObject, Context.Position.Value);

				PlayAppearance();

                _mapPosition = Context.Position.Value;

				if (MapPosChanged != null)
				{
					MapPosChanged();
				}
			}
		}

		protected override void SubscribePosChanged()
		{
			if (Context != null && Context.View!=null)
			{
				Context.View.OnChange += OnMapPosChanged;
			}
		}

		protected override void UnsubscribePosChanged()
		{
			if (Context != null && Context.View!=null)
			{
			    Context.View.OnChange -= OnMapPosChanged;
			}
		}

		public override ViewModel.Base.Controls.MainScene.Map.MapPosStruct GetPosition()
		{
            return _mapPosition;
		}
	}

	public class GlobalMapRaidsLayer : GlobalMapLayer<GlobalMapRaidElementView, ViewModel.Base.Controls.MainScene.Map.GlobalMapRaidLocationContext>
	{
	}

	/// <summary>
	/// Its position comes from the user's MapPosValue, which OnMapPosChanged copies into
	/// Context.Position.
	/// </summary>
	public class GlobalMapSectorElementView : GlobalMapElementView<ViewModel.Base.Controls.MainScene.Map.GlobalMapSectorContext>
	{
		/// <summary>
		/// Starts at Z -10000. ForceUpdate, set by the layer whenever it assigns a view, bypasses
		/// the equality check anyway.
		/// </summary>
		private ViewModel.Base.Controls.MainScene.Map.MapPosStruct _oldPosition = new ViewModel.Base.Controls.MainScene.Map.MapPosStruct(0, 0, -10000);

		public Views.Common.Buttons.DragHandler UserAllianceLogoClickHandler;
		public Views.Common.Buttons.DragHandler OccupantAllianceLogoClickHandler;

		public override void SetDragCamera(Views.Common.Cameras.DragCamera cam)
		{
			base.SetDragCamera(cam);
			if (UserAllianceLogoClickHandler != null)
			{
				UserAllianceLogoClickHandler.DragCamera = cam;
			}

			if (OccupantAllianceLogoClickHandler != null)
			{
				OccupantAllianceLogoClickHandler.DragCamera = cam;
			}
		}

		protected override void OnMapPosChanged()
		{
		    if(Context == null || Context.User==null || Context.User.MapPosValue==null)
                return;
            
            // An unchanged position is ignored unless the layer forced an update; the flag is
            // cleared once the position has been applied.
            if (_oldPosition == Context.User.MapPosValue.Value && !ForceUpdate)
		    {
		        return;
		    }
                
			Context.Position.Set(Context.User.MapPosValue.Value);

			ForceUpdate = false;

			_oldPosition = Context.Position.Value;

			OnPositionAction(gameObject, Context.Position.Value);

			UpdateAppearence();
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			if (UserAllianceLogoClickHandler != null)
			{
				EventDelegate.Add(UserAllianceLogoClickHandler.OnClicked, OnAllianceLogoClick);
			}

			if (OccupantAllianceLogoClickHandler != null)
			{
				EventDelegate.Add(OccupantAllianceLogoClickHandler.OnClicked, OnOccupantAllianceLogoClick);
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			if (UserAllianceLogoClickHandler != null)
			{
				EventDelegate.Remove(UserAllianceLogoClickHandler.OnClicked, OnAllianceLogoClick);
			}

			if (OccupantAllianceLogoClickHandler != null)
			{
				EventDelegate.Remove(OccupantAllianceLogoClickHandler.OnClicked, OnOccupantAllianceLogoClick);
			}
		}

		/// <summary>
		/// Both logo handlers assume Context and its user, avatar and emblem chain are present.
		/// </summary>
		private void OnAllianceLogoClick()
		{
			Context.User.AvatarContext.AllianceEmblem.OnOpenAllianceInfo();
		}

		private void OnOccupantAllianceLogoClick()
		{
			Context.OccupantUser.AvatarContext.AllianceEmblem.OnOpenAllianceInfo();
		}

		/// <summary>
		/// On screen the fade replays from the start; off screen it snaps to its end value, so
		/// nothing animates unseen.
		/// </summary>
		private void UpdateAppearence()
		{
			if (IsVisible())
			{
				PlayAppearance();
			}
			else
			{
				ResetAppearence();
			}
		}

		/// <summary>
		/// Projects the view's world position with the sector camera and tests whether it falls in
		/// the unit viewport rectangle.
		/// </summary>
		private bool IsVisible()
		{
			var viewportCoords = DragCamera.SectorCamera.WorldToViewportPoint(transform.position);

			return new UnityEngine.Rect(0, 0, 1, 1).Contains(viewportCoords);
		}

		public override ViewModel.Base.Controls.MainScene.Map.MapPosStruct GetPosition()
		{
			return _oldPosition;
		}

		protected override void SubscribePosChanged()
		{
		    if (Context != null && Context.User != null && Context.User.MapPosValue != null)
		    {
		        Context.User.MapPosValue.OnChange += OnMapPosChanged;
		    }
		}

		protected override void UnsubscribePosChanged()
		{
			if (Context != null && Context.User!=null && Context.User.MapPosValue!=null)
			{
				Context.User.MapPosValue.OnChange -= OnMapPosChanged;
			}
		}
	}

	/// <summary>
	/// Keeps contexts on removed views and never toggles their objects, so a sector that returns
	/// reuses its old view.
	/// </summary>
	public class GlobalMapSectorsLayer : GlobalMapLayer<GlobalMapSectorElementView, ViewModel.Base.Controls.MainScene.Map.GlobalMapSectorContext>
	{
		protected override bool ResetContexts
		{
			get { return false; }
		}
	}
}
