/*
 * Shows a selection frame for one building while its bound context's OnSector value is EditMoving,
 * and hides it otherwise. The frame is created from a prefab only on first need. SetContext and
 * OnDestroy manage the change subscriptions that drive this. Width, height and flip are stored
 * even before the frame exists and are reapplied when it is created, so they can be set in any
 * order. Depth updates and the drag camera are passed on to the frame, the shifting object and the
 * drag handlers.
 */
using System.Collections.Generic;
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using UnityEngine;
using Assets.Views.Base.Common.Buttons;
using Assets.Views.Common.Cameras;
using Assets.Views.Common.Buttons;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.Views.Base.Controls.MainScene.Sector.Building
{
    //------------------------------------------------------------------
    public class SectorBuildingDetailsComponent : SectorDepthMember
    //------------------------------------------------------------------
    {
        public UnityEngine.Transform ShiftingObject;
        public PressHandler Clicker;

        public UIWidget SelectionContainerPrefab;
        public UIWidget AreaFrame;
        public UISprite LevelIcon;
        public List<DragHandler> DraggableHandlers;

        private UIWidget _selectionContainer;
        private GameObject _arrowsContainer;
        private int _width;
        private int _height;
        private bool _flip;
        private SectorBuildingInfoContext _context;

        public int SelectionFrameZOffset { get; set; }
        public int ShiftedContainerDepthOffset { get; set; }

        /// <summary>
        /// Detaches from the previous context before attaching to the new one, so a component that
        /// is rebound several times reacts to only one context; passing null just detaches. No
        /// change handler runs here, so the frame's visibility follows only the next OnSector
        /// change.
        /// </summary>
        public void SetContext(SectorBuildingInfoContext context)
        {
            if (_context != null)
            {
                _context.OnSector.OnChange -= OnSectorOnChange;
                _context.IsBuildingEditing.OnChange -= IsBuildingEditingOnChange;
            }

            if (context != null)
            {
                context.OnSector.OnChange += OnSectorOnChange;
                context.IsBuildingEditing.OnChange += IsBuildingEditingOnChange;
            }

            _context = context;
        }

        /// <summary>
        /// The value is kept so that a frame created later by InitSelectionContainer gets it; it is
        /// also applied at once if the frame already exists.
        /// </summary>
        public void SetWidth(int value)
        {
            _width = value;

            if (_selectionContainer != null)
            {
                _selectionContainer.width = value;
            }
        }

        /// <summary>
        /// Same pattern as SetWidth: the height is stored for later and pushed to an existing frame
        /// immediately.
        /// </summary>
        public void SetHeight(int value)
        {
            _height = value;

            if (_selectionContainer != null)
            {
                _selectionContainer.height = value;
            }
        }

        /// <summary>
        /// With true the frame keeps x scale 1 and is rotated 45 degrees about z; with false it is
        /// mirrored to x scale -1 and rotated -45 degrees, both with the same 60 degree tilt about
        /// x.
        /// </summary>
        public void SetFlip(bool value)
        {
            _flip = value;

            if (_selectionContainer == null) return;

            var sideChar = value ? 1 : -1;
            var rot = value ? Quaternion.Euler(60f, 0, 45f) : Quaternion.Euler(60f, 0, -45f);
            _selectionContainer.transform.localScale = new Vector3(sideChar, 1, 1);
            _selectionContainer.transform.rotation = rot;
        }

        /// <summary>
        /// Unsubscribing here stops context changes from calling handlers on a destroyed component.
        /// </summary>
        void OnDestroy()
        {
            if (_context == null) return;

            _context.OnSector.OnChange -= OnSectorOnChange;
            _context.IsBuildingEditing.OnChange -= IsBuildingEditingOnChange;
            _context = null;
        }

        void IsBuildingEditingOnChange()
        {
            if (LevelIcon != null)
            {
                LevelIcon.MarkStaticDirty();
            }
        }

        /// <summary>
        /// Only EditMoving makes the frame visible; any other value hides an existing frame and
        /// creates none.
        /// </summary>
        void OnSectorOnChange()
        {
            var active = _context.OnSector.Value == SectorBuildingInfoContext.BuildingSkeletonType.EditMoving;
            InitSelectionContainer(active);
            UpdateSelectionContainer(active);
        }

        /// <summary>
        /// The frame is built once, on the first active call, and reused afterwards. Size is pushed
        /// only when both stored values are nonzero, so a zero keeps the prefab's own size. The
        /// prefab must contain SelectionContainer/ArrowsContainer, or Find returns null and reading
        /// gameObject throws.
        /// </summary>
        void InitSelectionContainer(bool selectionActive)
        {
            if (!selectionActive) return;
            if (_selectionContainer != null) return;

            _selectionContainer = NGUITools.AddChild(gameObject, SelectionContainerPrefab.gameObject).GetComponent<UIWidget>();

            if (_width != 0 && _height != 0)
            {
                SetWidth(_width);
                SetHeight(_height);
            }

            SetFlip(_flip);
            _arrowsContainer = _selectionContainer.transform.Find("SelectionContainer/ArrowsContainer").gameObject;
        }

        /// <summary>
        /// Does nothing until the frame has been created. It toggles the frame and its arrows
        /// together.
        /// </summary>
        void UpdateSelectionContainer(bool selectionActive)
        {
            if (_selectionContainer == null) return;
            _selectionContainer.gameObject.SetActive(selectionActive);
            _arrowsContainer.SetActive(selectionActive);
        }

        /// <summary>
        /// Both objects are offset from the slot depth. For example, with depth 10 and
        /// SelectionFrameZOffset 2 the frame gets depth 12. The shifting object also receives
        /// -depth as its final argument.
        /// </summary>
        protected override void UpdateDepth(int depth)
        {
            base.UpdateDepth(depth);

            if (_selectionContainer)
            {
                SectorBuildingDepthManager.SetSectorObjectDepth(_selectionContainer.gameObject, depth + SelectionFrameZOffset, ZFactor, true, false, SelectionFrameZOffset);
            }

            if (ShiftingObject)
            {
                SectorBuildingDepthManager.SetSectorObjectDepth(ShiftingObject.gameObject, depth + ShiftedContainerDepthOffset, ZFactor, true, true, -depth);
            }
        }

        /// <summary>
        /// A null or empty list is a no-op. Null entries are skipped, so the list can have
        /// unassigned slots.
        /// </summary>
        public void UpdateDragCamera(DragCamera sectorCamera)
        {
            if (DraggableHandlers == null || DraggableHandlers.Count <= 0) return;

            for (int i = 0; i < DraggableHandlers.Count; i++)
            {
                var handler = DraggableHandlers[i];
                if (handler != null)
                {
                    handler.DragCamera = sectorCamera;
                }
            }
        }
    }
}
