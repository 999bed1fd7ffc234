/*
 * Keeps the unit markers on the global map, refreshing its element views each time the component
 * is enabled.
 */
using UnityEngine;
using Assets.ViewModel.Base.Controls.MainScene.Map;

namespace Assets.Views.Base.GlobalMap
{
    public class GlobalMapUnitsLayer : GlobalMapLayer<GlobalMapUnitElementView, GlobalMapUnitContext>
    {

        public GlobalMapUnitsLayer()
        {
        }

        public void OnEnable()
        {
            // Runs on every enable, so elements that changed while the layer was inactive are
            // rebuilt on reactivation.
            this.UpdateElements();
        }
    }
}
