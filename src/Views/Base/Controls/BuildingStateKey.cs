/*
 * Serializable state key specialised for the sector building's state enum.
 */
using System;

using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using Assets.Views.Common.Animations;

namespace Assets.Views.Base.Controls
{
    [Serializable]
    public class BuildingStateKey : StateKey<SectorBuildingInfoContext.BuildingState>
    {
    }
}
