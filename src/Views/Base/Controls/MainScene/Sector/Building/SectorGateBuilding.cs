/*
 * Gate building image that, besides the base sprite, fills its left and right wall sprites from
 * the same name with "_1" and "_2" suffixes. The wall sprites are skipped when the name is null or
 * empty.
 */
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using Assets.Views.Base.Common.Misc;

namespace Assets.Views.Base.Controls.MainScene.Sector.Building
{
    public class SectorGateBuilding : SectorSlotImage
    {
        public UISprite LeftWall;
        public UISprite RightWall;

        public override void Set(string spriteName, string path, SectorBuildingInfoContext.BuildingState state)
        {
            base.Set(spriteName, path, state);
            if (string.IsNullOrEmpty(spriteName))
                return;
            StaticAtlasesManager.Instance.SetUiSprite(LeftWall, spriteName + "_1");
            StaticAtlasesManager.Instance.SetUiSprite(RightWall, spriteName + "_2");
        }
    }
}
