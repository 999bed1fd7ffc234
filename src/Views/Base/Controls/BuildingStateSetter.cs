/*
 * Drives building animations by state. SetState passes a building state straight to the inherited
 * SetStateInner, which makes the setter usable through IBuildingAnimationStateSetter.
 */
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using Assets.Views.Base.Controls.MainScene.Sector.Building;
using Assets.Views.Common.Animations;

namespace Assets.Views.Base.Controls
{
    public class BuildingStateSetter : AnimationStateSetter<SectorBuildingInfoContext.BuildingState, BuildingStateKey>, IBuildingAnimationStateSetter
    {
        public void SetState(SectorBuildingInfoContext.BuildingState state)
        {
            SetStateInner(state);
        }
    }
}
