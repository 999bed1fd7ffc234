/*
 * Takes the main scene context from the scene manager and calls OpenSector(false) before base
 * Awake runs, so the base view starts with its Context already set.
 */
using Assets.ViewModel.Base;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Controls.MainScene.Navigation
{
    public class MainSceneView : BaseView
    {
        protected sealed override void Awake()
        {
            Context = AppViewModel.SceneManager.MainSceneContext;
            AppViewModel.SceneManager.OpenSector(false);
            base.Awake();
        }
    }
}
