/*
 * Fills the heading and text of a building info screen from a scene object: leveled name, level
 * string, description, type id and preview level. For a built Logistics Center below its maximum
 * level, it also shows an extra line and the user's construction block count.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    public class BuildingDescriptionContext : SimpleContext
    {
        public readonly BoolProperty ShowAdditionalInfo = new BoolProperty();
        public readonly StringProperty CurrentLevel = new StringProperty();
        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty Text = new StringProperty();
        public readonly StringProperty AdditionalInfoText = new StringProperty();
        public readonly IntProperty TypeId = new IntProperty();
        public readonly IntProperty Level = new IntProperty();
        public readonly ResourcesContext AdditionalResources = new ResourcesContext();

        public BuildingDescriptionContext()
        {
        }

        public void SetDescriptionInfo(UserReadContext user, SceneObject sceneObject)
        {
            Name.Set(BuildingInfoHelper.GetBuildingLeveledName(sceneObject));
            CurrentLevel.Set(BuildingInfoHelper.GetBuildingLevelString(sceneObject));
            // The extended description is used when it is not null; otherwise the plain
            // description is used.
            Text.Set(sceneObject.Type.DescriptionExteneded ?? sceneObject.Type.Description);
            TypeId.Set(sceneObject.TypeId);
            Level.Set(BuildingFormatHelper.GetBuildingPreviewLevel(sceneObject));
            // Everything after this line runs only when the extra info is shown; otherwise
            // AdditionalInfoText and AdditionalResources keep what they last held.
            ShowAdditionalInfo.Set(sceneObject.TypeId == BuildingTypeId.BuildingIdLogisticsCenter && sceneObject.IsBuilt && sceneObject.Level != sceneObject.MaxLevel);
            if (!ShowAdditionalInfo.Value)
                return;
            AdditionalInfoText.Set(Localizer.Instance.Localize("forms-buildingInfo-additionalInfoSpecialResourceAvailableQuantity", new object[0]));
            // Turned off before the blocks are applied, so the construction block entry is
            // displayed even when its count is empty.
            AdditionalResources.ConstructionBlocks.IsHideEmpty = false;
            AdditionalResources.SetConstructionBlocks(user.Invitation.ConstructionBlocks, true, string.Empty);
        }
    }
}
