/*
 * Drives one building's view on a sector map. It shows the building sprite and its details, keeps
 * draw depth in step, and routes press, drag, long-press and click input from the active drag
 * handler to the view model. Bind subscribes to the context's Building, State and OnSectorState
 * changes, and Unbind removes those subscriptions. UpdateBuilding, UpdateCurrentState and
 * UpdateClickHandlerState then pick which collider handler is live, and EnableCurrentClickHandler
 * wires its events. During a drag, OnPress records the grab offset, ChildOnDragEvent snaps the
 * building to a slot and reports the move, and CurrentHandlerOnDrag scrolls the camera near the
 * screen edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Sector;
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using Assets.Views.Base.Common.Misc;
using Assets.Views.Common.Buttons;
using UnityEngine;
using BuildingOnSectorState = Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings.SectorBuildingInfoContext.BuildingOnSectorState;

namespace Assets.Views.Base.Controls.MainScene.Sector.Building
{
    public class SectorBuildingView : SectorBuildingDetailsView
    {
        /// <summary>
        /// Length of the HSV highlight tween that OnPress starts.
        /// </summary>
        private const float Duration = 0.1f;
        public SectorBuildingImage Building;
        public UIPanel PressAnimationPrefab;

        private UIPanel _pressAnimation;
        private ActiveStates _currentState;
        /// <summary>
        /// Chooses which entry of _handlers is live. CurrentHandler reads it on every access, so
        /// changing it changes what Bind, Unbind and EnableDrag act on.
        /// </summary>
        [NonSerialized] public ColliderTypeStates ColliderState;
        private static readonly Vector3 SlotFrom = new Vector3(0, 1, 1);
        private static readonly Vector3 SlotTo = new Vector3(0, 1.5f, 1.5f);
        private static readonly Vector3 BuildingFrom = new Vector3(0, 1, 1);
        private static readonly Vector3 BuildingTo = new Vector3(0, 1.5f, 1.5f);
        private static readonly AnimationCurve AnimationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        private bool _isDragged;
        /// <summary>
        /// Kept from Initialize so the press animation panel created in OnPress gets the same z
        /// factor as the building.
        /// </summary>
        private int _zFactor;

        public int DetailsDepthOffset { get; private set; }
        public int SelectionFrameZOffset { get; private set; }
        public int PressAnimationDepthOffset { get; private set; }
        public int ShiftedContainerDepthOffset { get; private set; }
        /// <summary>
        /// Keys are ColliderTypeStates cast to int. A null value marks a state with no handler, and
        /// EnableCurrentClickHandler skips it.
        /// </summary>
        private Dictionary<int, IDragHandler> _handlers;
        private IDragHandler CurrentHandler
        {
            get { return GetHandler(ColliderState); }
        }
        /// <summary>
        /// Screen-space offset between the touch point and the building's centre, set in OnPress
        /// and subtracted in ChildOnDragEvent so the building does not jump to the finger.
        /// </summary>
        private Vector2 _delta = Vector2.zero;

        protected override void Awake()
        {
            base.Awake();
            // The Details entry starts null; OnDetailsRemoving disables whatever it holds and
            // resets it to null.
            _handlers = new Dictionary<int, IDragHandler>
                {
                    {(int)ColliderTypeStates.Building, Building},
                    {(int)ColliderTypeStates.Details, null}
                };
        }

        protected override void OnDestroy()
        {
            // Unbind runs before base teardown, while Context is still reachable, so no OnChange
            // or Draged subscription outlives the view.
            Unbind();
            base.OnDestroy();
        }

        protected override void UpdateView()
        {
            // Unbinding first and binding after keeps each handler subscribed once, whichever
            // Context base.UpdateView leaves in place.
            Unbind();
            base.UpdateView();
            Bind();
        }

        protected void Bind()
        {
            if (Context == null)
                return;

            if (_pressAnimation != null)
                _pressAnimation.gameObject.SetActive(false);

            // Reset so that a context with no building info leaves the sprite hidden;
            // UpdateBuilding sets BuildingActive only when info exists.
            _currentState = ActiveStates.None;
            Context.Building.OnChange += UpdateBuilding;
            // Called right after subscribing so the view reflects the current values without
            // waiting for a change event; this also sets ColliderState before CurrentHandler is
            // read below.
            UpdateBuilding();
            Context.State.OnChange += UpdateBuildingState;
            Context.OnSectorState.OnChange += UpdateBuildingOnSectorState;
            UpdateBuildingOnSectorState();
            // Adds the edge-scroll handler alongside the handlers EnableCurrentClickHandler
            // attached; CurrentHandlerOnDrag only acts while a press is active.
            if (CurrentHandler != null)
                CurrentHandler.Draged += CurrentHandlerOnDrag;
        }

        protected void Unbind()
        {
            if (Context == null)
                return;
            Context.Building.OnChange -= UpdateBuilding;
            Context.State.OnChange -= UpdateBuildingState;
            Context.OnSectorState.OnChange -= UpdateBuildingOnSectorState;
            if (CurrentHandler != null)
                CurrentHandler.Draged -= CurrentHandlerOnDrag;
        }

        protected override void OnDetailsRemoving()
        {
            // The handler's events are detached before the reference is dropped; otherwise it
            // would keep calling into this view.
            DisableClickHandler(_handlers[(int)ColliderTypeStates.Details]);
            _handlers[(int)ColliderTypeStates.Details] = null;
        }

        protected override void OnDetailsAdded()
        {
            if (Details == null)
                return;

            // force is true, so the collider handler is re-chosen and rewired even when
            // ColliderState would be unchanged.
            UpdateClickHandlerState(true);
        }

        public void Flip(bool value)
        {
            Building.Flip(value);
            if (Details != null)
                Details.SetFlip(value);
        }

        /// <summary>
        /// UpdateDepth reads the offsets stored here, so they are set before SetContext hands over
        /// the context. The z factor goes to both Details and Building so both sort on the same
        /// scale.
        /// </summary>
        public void Initialize(IContext context, SectorBinding parentView, int zFactor, int detailsDepthOffset, int selectionFrameZOffset, int pressAnimationDepthOffset, int shiftedContainerDepthOffset)
        {
            DetailsDepthOffset = detailsDepthOffset;
            SelectionFrameZOffset = selectionFrameZOffset;
            PressAnimationDepthOffset = pressAnimationDepthOffset;
            ShiftedContainerDepthOffset = shiftedContainerDepthOffset;
            gameObject.SetActive(true);
            _zFactor = zFactor;
            if (Details != null)
                Details.ZFactor = zFactor;
            if (Building != null)
            {
                Building.MarkStaticDirty();
                Building.ZFactor = zFactor;
            }

            SetContext(context, parentView);
        }

        private void UpdateBuilding()
        {
            if (_pressAnimation != null)
                _pressAnimation.gameObject.SetActive(false);

            // With no info the building is hidden and the Details collider becomes active, through
            // UpdateClickHandlerState.
            var info = Context.Building.Value;
            if (info == null)
            {
                UpdateCurrentState();
                return;
            }

            // A prefab path is passed only when the app feature flag and the UI scene's animation
            // setting are both on; otherwise null selects the plain sprite.
            Building.Set(info.SpriteName, Model.Base.AppModel.Settings.Features.IsAnimationEnabled && ViewModel.Base.AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled.Read() ? GetAnimationPrefabPath() : null, info.InitState);
            Building.SetOffset(info.OffsetX, info.OffsetY);
            _currentState = ActiveStates.BuildingActive;
            UpdateCurrentState();
            // Falls back to 1 when CellSize is zero or negative so the size calculations below
            // never produce zero-sized frames.
            var cellSize = SectorUtilities.CellSize > 0 ? SectorUtilities.CellSize : 1;

            var state = Context.OnSectorState.Read();
            // Static buildings keep their placed position; every other state is moved to the
            // temporary position and flipped to match it.
            if (state != BuildingOnSectorState.Static)
            {
                transform.localPosition = SectorUtilities.CalculatePosition(info.TemporaryPosition.X, info.TemporaryPosition.Y, info.OffsetX, info.OffsetY, info.TemporaryPosition.Flipped);
                Flip(info.TemporaryPosition.Flipped);
            }
            // Depth depends on transform position, so it is computed after the move above.
            UpdateDepth();

            if (Details != null)
            {
                // Each cell is widened by 5 here. For example, Width 3 with cellSize 20 gives
                // (int)(3*25) = 75.
                Details.SetWidth((int) (info.Width*(cellSize + 5d)));
                Details.SetHeight((int) (info.Height*(cellSize + 5d)));
                if (Details.AreaFrame != null)
                {
                    // Unlike the details size, 5 is added once to the whole frame. Width 3 with
                    // cellSize 20 gives (int)(60+5) = 65.
                    Details.AreaFrame.width = (int) (info.Width*cellSize + 5d);
                    Details.AreaFrame.height = (int)(info.Height * cellSize + 5d);
                }
            }

            if (Building != null)
            {
                if (Building.Collider != null)
                {
                    var height = Building.Sprite.height;
                    // The click collider spans the footprint width in cells but takes its height
                    // from the sprite, so tall sprites stay clickable over their full height.
                    Building.SetClickColliderDimensions((int)(info.Width * cellSize), height);
                }
                Building.MarkStaticDirty();
            }
        }

        private void UpdateBuildingState()
        {
            Building.SetState(Context.State.Value);
        }
        private void UpdateBuildingOnSectorState()
        {
            SetOnSectorState(Context.OnSectorState.Value);
        }

        /// <summary>
        /// Returns null to force a static sprite when the parent view has animation off or the type
        /// is not one of the animated types in GetIfShouldBeAnimated.
        /// </summary>
        private string GetAnimationPrefabPath()
        {
            if (!ParentView.AnimationEnabled)
                return null;
            var info = Context.Building.Value;
            if (info == null)
                return string.Empty;
            if (!GetIfShouldBeAnimated(info.TypeId))
                return null;
            return "3dModels/SectorBuildings/";         
        }

        private void UpdateCurrentState()
        {
            if (Building != null)
                Building.gameObject.SetActive(_currentState == ActiveStates.BuildingActive);
            UpdateClickHandlerState(true);
        }

        private void UpdateDepth()
        {
            var info = Context.Building.Value;
            if (info == null || ParentView == null)
                return;
            // Depth comes from the building's position within the sector widget. The two listed
            // mine types are pushed one step further, and details sit DetailsDepthOffset above
            // that. For example, depth 40 for a titanium shaft becomes 41, and with offset 3 the
            // details get 44.
            Building.Depth = SectorBuildingDepthManager.GetDepthRelativeToSector(ParentView.SectorWidget, transform);
            if (Context.Building.Value.TypeId == BuildingTypeId.BuildingIdTitaniumShaft || Context.Building.Value.TypeId == BuildingTypeId.BuildingIdUraniumMine)
            {
                Building.Depth += 1;
            }
            if (Details != null)
            {
                Details.ShiftedContainerDepthOffset = ShiftedContainerDepthOffset;
                Details.SelectionFrameZOffset = SelectionFrameZOffset;
                Details.Depth = Building.Depth + DetailsDepthOffset;
            }
        }

        /// <summary>
        /// Re-sets the sprite with the current state rather than info.InitState, so toggling
        /// animation keeps the building's present look.
        /// </summary>
        public void UpdateAnimationState()
        {
            var info = Context.Building.Value;
            if (info != null && ParentView != null)
            {
                Building.Set(info.SpriteName, Model.Base.AppModel.Settings.Features.IsAnimationEnabled && ViewModel.Base.AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled.Read() ? GetAnimationPrefabPath() : null, Context.State.Value);
                UpdateDepth();
            }
        }

        private void UpdateClickHandlerState(bool force)
        {
			var info = Context == null ? null : Context.Building.Value;
			var hasInfo = info != null;
			// No info selects Details. Info with an active building selects Building. Info while
			// the building is inactive selects None, which GetHandler maps to no handler.
			var newState = hasInfo
                               ? (_currentState == ActiveStates.BuildingActive ? ColliderTypeStates.Building : ColliderTypeStates.None)
                               : ColliderTypeStates.Details;
			if(!force && newState == ColliderState) return;
			switch(newState)
			{
			case ColliderTypeStates.Building:
				// The drag camera is handed to the building handler before it is enabled so drag
				// events can resolve screen positions.
				Building.SetDragCamera(ParentView.SectorDragCamera);
				break;
			}
			// The old handler must be disabled while ColliderState still names it, because
			// CurrentHandler is derived from ColliderState; switching first would leave the old
			// handler subscribed.
			DisableClickHandler(CurrentHandler);
			ColliderState = newState;
			EnableCurrentClickHandler();
		}

        private void SetOnSectorState(BuildingOnSectorState value)
        {
            // Long press is off for Static and Slot buildings, and for every building while the
            // sector is in editing mode.
            Building.LongPressEnabled = value != BuildingOnSectorState.Static && value != BuildingOnSectorState.Slot;
            if (AppViewModel.SceneManager.MainSceneContext.Sector.SectorEditing.Value)
                Building.LongPressEnabled = false;

            // Drag is allowed only for Active buildings that are not resource buildings;
            // EnableDrag applies it to whichever handler is current.
            EnableDrag(value == BuildingOnSectorState.Active && !AppViewModel.SceneManager.MainSceneContext.Sector.IsResourceBuilding(Context.Building.Value.TypeId));
            Building.ShouldColliderBeOnTop = value == BuildingOnSectorState.Active;
            Building.MarkStaticDirty();
        }

        private void EnableCurrentClickHandler()
        {
            IDragHandler handler = null;
            if (_handlers == null)
                return;

            // Every non-null handler other than the current one is disabled, so at most one
            // handler has this view's events attached.
            foreach (var kvp in _handlers)
            {
                if (kvp.Value == null)
                    continue;

                if (kvp.Key == (int)ColliderState)
                {
                    handler = kvp.Value;
                }
                else
                {
                    DisableClickHandler(kvp.Value);
                }
            }

            if (handler == null)
                return;

            // Resident users get a handler that ignores clicks, drags and long presses, and no
            // events are attached, so they cannot change the sector.
            if (AppModel.ResidentUserContext != null && AppModel.ResidentUserContext.IsResident)
            {
                handler.ClickEnabled = false;
                handler.DragEnabled = false;
                handler.LongPressEnabled = false;
            }
            else
            {
                if (Context != null)
                {
                    // Recomputes the same rules SetOnSectorState applies, so a newly enabled
                    // handler starts with correct flags. Long press is also off while this
                    // building is being edited.
                    handler.LongPressEnabled = !Context.IsBuildingEditing.Read() && Context.OnSectorState.Read() != BuildingOnSectorState.Static && Context.OnSectorState.Read() != BuildingOnSectorState.Slot;
                    handler.DragEnabled = Context.OnSectorState.Read() == BuildingOnSectorState.Active && !AppViewModel.SceneManager.MainSceneContext.Sector.IsResourceBuilding(Context.Building.Value.TypeId);
                }
                handler.ClickEnabled = true;
                EventDelegate.Add(handler.OnClicked, ChildOnClick);
                handler.Pressed += OnPress;
                handler.Released += OnRelease;
                handler.Draged += ChildOnDragEvent;
                handler.LongPressed += OnBuildingLongPress;
            }
        }

        private void DisableClickHandler(IDragHandler handler)
        {
            if (handler == null)
                return;
            
            handler.ClickEnabled = false;
            handler.DragEnabled = false;
            handler.LongPressEnabled = false;

            EventDelegate.Remove(handler.OnClicked, ChildOnClick);
            handler.Pressed -= OnPress;
            handler.Released -= OnRelease;
            handler.LongPressed -= OnBuildingLongPress;
            handler.Draged -= ChildOnDragEvent;
        }

        private void ChildOnClick()
        {
            if (Context != null)
                Context.Click();
        }

        private void ChildOnDragEvent(Vector2 delta)
        {
            // Converts the touch minus the grab offset back to world space, placing the building's
            // centre where it sat relative to the finger at press time.
            var cam = ParentView.SectorDragCamera.draggableCamera.GetComponent<Camera>();
            // Setting offset for more realistic drag and drop movement across whole sector
            var new_pos = cam.ScreenToWorldPoint(UICamera.currentTouch.pos - _delta);

            transform.position = new Vector3(new_pos.x, new_pos.y, 0);
            var pos_view = transform.localPosition;

            pos_view.x = (delta.x > 0 ? (float)Math.Ceiling(pos_view.x / SectorUtilities.CellHypotenuse) : (float)Math.Floor(pos_view.x / SectorUtilities.CellHypotenuse)) * SectorUtilities.CellHypotenuse;
            pos_view.y = (delta.y > 0 ? (float)Math.Ceiling(pos_view.y / (SectorUtilities.CellHypotenuse / 2)) : (float)Math.Floor(pos_view.y / (SectorUtilities.CellHypotenuse / 2))) * (SectorUtilities.CellHypotenuse / 2);
            // Calculating closest position
            if (Context.Building != null)
            {
                // The unsnapped local position is turned into sector coordinates, and a nearby
                // legal slot is then chosen by building category.
                var building_pos = SectorUtilities.FromViewSpace(new Vector3(transform.localPosition.x, transform.localPosition.y, 0));
                var flipped = Context.Building.Value.TemporaryPosition.Flipped;
                var is_wall = BuildingTypeId.BuildingIdsWalls.Contains(Context.Building.Value.TypeId);

                var is_special_or_turret = BuildingTypeId.BuildingIdsTowers.Contains(Context.Building.Value.TypeId)
                                            || BuildingTypeId.BuildingIdsDetectors.Contains(Context.Building.Value.TypeId)
                                            || BuildingTypeId.BuildingIdsTurrets.Contains(Context.Building.Value.TypeId);

                if (is_wall)
                {
                    // Wall wants it's own routine. We'll find the closest wall.
                    var wall_pos = AppViewModel.SceneManager.MainSceneContext.Sector.ChooseCloseWallSlot((int)building_pos.x, (int)building_pos.y);
                    var new_wall_pos = SectorUtilities.ToViewSpace(wall_pos.X, wall_pos.Y);

                    transform.localPosition = new Vector3(new_wall_pos.x, new_wall_pos.y);
                    // Wall slots carry their own orientation; the sector flips the building when
                    // it differs from the current temporary flip.
                    if (flipped != wall_pos.Flipped)
                    {
                        AppViewModel.SceneManager.MainSceneContext.Sector.FlipBuilding();
                    }

                    Context.Building.Value.TemporaryPosition = wall_pos;
                }
                else if (is_special_or_turret)
                {
                    var pass_type = SectorUtilities.PassabilityType.Turrets;
                    // Towers, detectors and turrets use the Turrets passability grid and ignore
                    // the current flip.
                    var pos = AppViewModel.SceneManager.MainSceneContext.Sector.ChooseCloseSlot(pass_type, (int)building_pos.x, (int)building_pos.y, false, false);
                    var new_pos_2 = SectorUtilities.ToViewSpace(pos.X, pos.Y);
                    transform.localPosition = new Vector3(new_pos_2.x, new_pos_2.y);

                    Context.Building.Value.TemporaryPosition = pos;
                }
                else
                {
                    var pass_type = SectorUtilities.PassabilityType.NormalBuildings;
                    // All other buildings use the NormalBuildings grid and pass their current
                    // flip.
                    var slot_pos = AppViewModel.SceneManager.MainSceneContext.Sector.ChooseCloseSlot(pass_type, (int)building_pos.x, (int)building_pos.y, flipped, true);
                    var new_slot_pos = SectorUtilities.ToViewSpace(slot_pos.X, slot_pos.Y);

                    transform.localPosition = new Vector3(new_slot_pos.x, new_slot_pos.y);

                    Context.Building.Value.TemporaryPosition = slot_pos;
                }

                // The snapped position changes sorting, so depth is recomputed before the sector
                // is told about the move.
                UpdateDepth();

                // Do callback
                AppViewModel.SceneManager.MainSceneContext.Sector.MoveBuilding(Context.Building.Value.BuildingId);
            }
            Building.MarkStaticDirty();
        }

        private void OnBuildingLongPress()
        {
            if (Building == null)
                return;

            // Long press starts sector editing for this building only when it is not already being
            // edited, and hides the press animation started in OnPress.
            if (!Context.IsBuildingEditing.Read())
            {
                AppViewModel.SceneManager.MainSceneContext.Sector.EnterSectorEditing(Context.Building.Value.BuildingId);
                if (_pressAnimation != null)
                    _pressAnimation.gameObject.SetActive(false);
            }
        }

        private void EnableDrag(bool state)
        {
            if (CurrentHandler != null)
                CurrentHandler.DragEnabled = state;
        }

        /// <summary>
        /// Scrolls the sector camera while a pressed building is dragged near a screen edge. It
        /// acts only for the building the sector treats as active, and it returns early if any
        /// camera or scene link is missing.
        /// </summary>
        public void CurrentHandlerOnDrag(Vector2 delta)
        {
            if ((null == ParentView)
                || (null == ParentView.SectorDragCamera)
                || (null == ParentView.SectorDragCamera.draggableCamera)) 
            {
                return;
            }

			var cam = ParentView.SectorDragCamera.draggableCamera.GetComponent<Camera>();

			if((AppViewModel.SceneManager == null) ||
				(AppViewModel.SceneManager.MainSceneContext == null) ||
				(AppViewModel.SceneManager.MainSceneContext.Sector == null))
				return;

			var buildingContex = AppViewModel.SceneManager.MainSceneContext.Sector.ActiveBuildingContext;

			// _isDragged is set only between OnPress and OnRelease, so plain drags of the map
			// never move the camera here.
			if (!_isDragged || buildingContex == null || !buildingContex.HasInfoContext ||
			    Context.Building.Value.BuildingId != buildingContex.Context.Value.Building.Value.BuildingId) return;

			var newPos = cam.transform.position;
			var viewPos = cam.WorldToViewportPoint(transform.position);
			var cameraDrag = cam.GetComponent<UIDraggableCamera>();

			// Thresholds are viewport fractions. A building at viewport x 0.95 moves the camera
			// +0.05 world units per drag event. Because newPos is shared, a corner position such
			// as (0.95, 0.95) moves it on both axes in one event.
			if (viewPos.x > 0.9)
			{
				newPos.x += 0.05f;
				cam.transform.position = newPos;
				cameraDrag.ConstrainToBounds(true);
			}
			if (viewPos.x < 0.1)
			{
				newPos.x -= 0.05f;
				cam.transform.position = newPos;
				cameraDrag.ConstrainToBounds(true);
			}
			if (viewPos.y > 0.9)
			{
				newPos.y += 0.05f;
				cam.transform.position = newPos;
				cameraDrag.ConstrainToBounds(true);
			}
			// The bottom margin is 0.15 rather than the 0.1 used on the other edges.
			if (viewPos.y < 0.15)
			{
				newPos.y -= 0.05f;
				cam.transform.position = newPos;
				cameraDrag.ConstrainToBounds(true);
			}
        }
        
        /// <summary>
        /// Marks the start of a drag, records the grab offset, and highlights the building. For
        /// example, a touch at (500,300) on a building drawn at screen (480,320) gives _delta
        /// (20,-20).
        /// </summary>
        private void OnPress()
        {
            _isDragged = true;
            
            var camera = ParentView.SectorDragCamera.draggableCamera.GetComponent<Camera>();
            Vector2 touch_pos = UICamera.currentTouch.pos;
            Vector3 obj_pos = camera.WorldToScreenPoint(transform.position);
            // Calculating offset from objecct's center and mouse/finger
            _delta.x = touch_pos.x - obj_pos.x;
            _delta.y = touch_pos.y - obj_pos.y;

            if (Building)
            {   
                Building.SetHsv(BuildingFrom, BuildingTo, AnimationCurve, Duration, HsvParams.Saturation | HsvParams.Brightness);
            }

            // The press animation only appears when long press is possible, since it signals the
            // hold that leads to OnBuildingLongPress. It is created lazily once and reused, placed
            // PressAnimationDepthOffset above the building.
            if (PressAnimationPrefab != null && !Context.IsBuildingEditing.Read() && CurrentHandler.LongPressEnabled)
            {
                if (_pressAnimation == null)
                {
                    var press_animation_go = NGUITools.AddChild(gameObject, PressAnimationPrefab.gameObject);
                    _pressAnimation = press_animation_go.GetComponent<UIPanel>();
                    SectorBuildingDepthManager.SetSectorObjectDepth(_pressAnimation, Building.Depth + PressAnimationDepthOffset, _zFactor, true, true);
                }

                _pressAnimation.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Ends the drag window for CurrentHandlerOnDrag and undoes the press highlight and
        /// animation.
        /// </summary>
        private void OnRelease()
        {
            _isDragged = false;

            if (Building)
            {
                Building.ResetHsv();
            }

            if (_pressAnimation != null)
                _pressAnimation.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only the Building state has a handler; Details and None yield null, so CurrentHandler is
        /// null in those states.
        /// </summary>
        private IDragHandler GetHandler(ColliderTypeStates state)
        {
            switch (state)
            {
                case ColliderTypeStates.Building:
                    return Building;
            }

            return null;
        }

        private bool GetIfShouldBeAnimated(int typeId)
        {
            return typeId == BuildingTypeId.BuildingIdGunTurrets || typeId == BuildingTypeId.BuildingIdDetectors || typeId == BuildingTypeId.BuildingIdExtractorRig || typeId == BuildingTypeId.BuildingIdIndustrialRadar || typeId == BuildingTypeId.BuildingIdHeroBuilding;
        }

        private enum ActiveStates
        {
            None,
            BuildingActive = 2,
        }

        public enum ColliderTypeStates
        {
            None,
            Details,
            Building
        }
    }

}
