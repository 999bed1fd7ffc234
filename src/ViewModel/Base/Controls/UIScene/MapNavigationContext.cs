using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;

namespace Assets.ViewModel.Base.Controls.UIScene
{
    /// <summary>
    /// Navigation buttons of the global map: back to the sector, back to the own position and the
    /// switch between the normal and the towers map. IsTowersMode follows the map's mode.
    /// </summary>
    public class MapNavigationContext : SimpleContext
    {
        public readonly BoolProperty IsTowersMode = new BoolProperty();

        private static GlobalMapContext GlobalMap
        {
            get { return AppViewModel.SceneManager.MapSceneContext.GlobalMap; }
        }

        protected override void OnEnabled()
        {
            GlobalMap.GlobalMapMode.OnChange += OnModeChanged;
            OnModeChanged();
        }

        protected override void OnDisabled()
        {
            GlobalMap.GlobalMapMode.OnChange -= OnModeChanged;
        }

        public void OnGoToSectorClick()
        {
            GlobalMap.OnGoToSectorClick();
        }

        public void OnGoHomeClick()
        {
            GlobalMap.OnGoToMapLookAtOwnSector();
        }

        public void OnSwitchModeClick()
        {
            GlobalMap.OnSwitchModeClick();
        }

        private void OnModeChanged()
        {
            IsTowersMode.Set(GlobalMap.GlobalMapState == GlobalMapContext.GlobalMapStates.Towers);
        }
    }
}
