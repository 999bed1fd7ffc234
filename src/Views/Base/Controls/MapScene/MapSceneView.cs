/*
 * Root view of the map scene. Awake binds it to the scene manager's map context and enables the
 * global map before base setup, and Update polls the back keys every frame.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Base.Common;
using Assets.Views.Base.Wizard2.UI;
using UnityEngine;

namespace Assets.Views.Base.Controls.MapScene
{
    public class MapSceneView : BaseView
    {
        protected sealed override void Awake()
        {
            Context = AppViewModel.SceneManager.MapSceneContext;
            AppViewModel.SceneManager.MapSceneContext.GlobalMap.Enable();
            base.Awake();
        }

        private void Update()
        {
            ProcessBackButton();
        }

        private static void ProcessBackButton()
        {
            const KeyCode escape = KeyCode.Escape;
            const KeyCode menu = KeyCode.Menu;
            // Returns unless Escape or Menu went down this frame; an open wizard popup also
            // swallows the key.
            if (!Input.GetKeyDown(escape) && !Input.GetKeyDown(menu) || WizardPopup.IsAlive()) {
                return;
            }

            // An open form chain takes priority. Only without one does the key act on the map:
            // Towers inverts the map mode, Normal opens the sector, and other states ignore the
            // key.
            if (AppViewModel.Forms.FormsChainOpened.Value) {
                AppViewModel.Forms.OpenPrevious();
                return;
            }
            GlobalMapContext mapCtx = AppViewModel.SceneManager.MapSceneContext.GlobalMap;
            switch (mapCtx.GlobalMapState) {
            case GlobalMapContext.GlobalMapStates.Towers:
                mapCtx.InvertMapMode();
                break;
            case GlobalMapContext.GlobalMapStates.Normal:
                AppViewModel.SceneManager.OpenSector(true);
                break;
            }
        }
    }
}
