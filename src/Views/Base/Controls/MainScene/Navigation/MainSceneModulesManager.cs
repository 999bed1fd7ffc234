/*
 * Plain holder of references to the global map view and the sector view.
 */
using Assets.Views.Base.Controls.MainScene.Sector;
using Assets.Views.Base.GlobalMap;

namespace Assets.Views.Base.Controls.MainScene.Navigation
{
    public class MainSceneModulesManager
    {
        public GlobalMapViewTdr Map;
        public SectorView Sector;
    }
}
