/*
 * Shows the main scene's sector. It switches its zoom camera's GameObject on and off with the view
 * and caps the camera's zoom so the visible area fits inside the sector. Awake takes the sector
 * context from the scene manager and caches the camera object. The gentle enable and disable calls
 * act only while this GameObject is itself active and the camera object was cached.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.MainScene.Sector;
using Assets.Views.Base.Common;
using UnityEngine;
using Assets.Views.Common.Cameras;
using Assets.Views.Base.Common.Cameras;
using Assets.ViewModel.Base.Common.Navigation;

namespace Assets.Views.Base.Controls.MainScene.Sector
{
    [RequireComponent(typeof(UIPanel))]
    public sealed class SectorView : BaseView, IGentlyDisabler
    {
        public ZoomCamera SectorCameraZoom;
        public DragCamera DragCamera;
        public SectorCameraDynamicConstrain CameraConstrainControl;
        public SectorBinding Sector;

        public float AllowedCameraGap = 200f;
        private GameObject _sectorCameraObject;

        public new SectorContext Context { get; private set; }
        public override bool HoldsContext { get { return false; } }

        protected override void Awake()
        {
            // Both the typed Context and the base Context are set before base.Awake runs.
            base.Context = Context = AppViewModel.SceneManager.MainSceneContext.Sector;
            _sectorCameraObject = SectorCameraZoom.gameObject;
            base.Awake();
        }

        protected override void OnEnabled() {
            EnableGently();
        }

        #region IGentlyDisabler

        public void EnableGently()
        {
            if (!gameObject.activeSelf || _sectorCameraObject == null) {
                return;
            }
            _sectorCameraObject.SetActive(true);
        }

        public void DisableGently()
        {
            if (!gameObject.activeSelf || _sectorCameraObject == null) {
                return;
            }
            _sectorCameraObject.SetActive(false);
        }

        #endregion
        

        private void Start()
        {
            var uiRoot = GetComponentInParent<UIRoot>();

            float sectorHeight = Sector.SectorSize.y;
            float sectorWidth = Sector.SectorSize.x;

            // Without a UIRoot above, a virtual height of 1024 is assumed; the width follows the
            // screen's aspect ratio.
            int scrHeight = uiRoot == null ? 1024 : uiRoot.activeHeight;
            float scrWidth = (float)Screen.width / Screen.height * scrHeight;

            int constrainHeigth = CameraConstrainControl.TopConstrain - CameraConstrainControl.BottomConstrain;
            // Example: a 3000 x 2000 sector, a gap of 200, a UI height of 1024, constraints of 300
            // and -300 (600) and a 16:9 screen (width about 1820) give zoomH = 1800 / 424 ≈ 4.25
            // and zoomW = 2800 / 1820 ≈ 1.54, so MaxZoom is 1.54.
            float zoomH = (sectorHeight - AllowedCameraGap) / (scrHeight - constrainHeigth);
            float zoomW = (sectorWidth - AllowedCameraGap) / (scrWidth);
            SectorCameraZoom.MaxZoom = Mathf.Min(zoomW, zoomH);
        }
    }
}
