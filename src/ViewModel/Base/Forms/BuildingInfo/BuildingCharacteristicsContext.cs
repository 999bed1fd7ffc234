/*
 * Gathers what the characteristics part of a building info screen shows: resource output,
 * dependent objects, bonuses and an alliance wonder bonus. Set is the single entry point. It works
 * out the building level, computes current and next bonuses, classifies them, and then fills the
 * child contexts. The order matters because the description type is chosen from whether dependent
 * objects exist, so DependentObjects must be filled first. Set also keeps the alliance's wonder
 * id, which OnBonusNameClick later uses to open the wonder screen.
 */
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    public class BuildingCharacteristicsContext : SimpleContext
    {
        /// <summary>
        /// Stays null until Set runs for a user in an alliance; OnBonusNameClick does nothing while
        /// it is null.
        /// </summary>
        private long? _wonderId;
        public readonly IntProperty DescriptionTypeId = new IntProperty();
        public readonly ResourcePerfomanceContext ResourcesInfo = new ResourcePerfomanceContext();
        public readonly BuildingDependentObjContext DependentObjects = new BuildingDependentObjContext();
        public readonly StatueAchievementProgressContext StatueProgress = new StatueAchievementProgressContext();
        public readonly BuildingBonusesContext Bonuses = new BuildingBonusesContext();
        public readonly BoolProperty HasBonusEffect = new BoolProperty();
        public readonly BoolProperty HasResourceStorage = new BoolProperty();
        public readonly StringProperty BonusName = new StringProperty();

        private readonly SceneObjectFinder _soFinder = new SceneObjectFinder();

        public BuildingCharacteristicsContext()
        {
        }

        public void Set(UserReadContext user, SceneObject objectRef, BuildingInfoHelper.BuildingStateType buldingStateType)
        {
            if (objectRef == null)
                return;
            _soFinder.SetObject(objectRef);
            // The level comes from the helper rather than straight from objectRef.Level. This
            // value drives the level info, both bonus lists and the description type.
            int level = BuildingInfoHelper.GetBuildingLevel(objectRef);
            BuildingLevelInfo levelInfo = objectRef.Type.BuildingInfo.GetLevelInfo<BuildingLevelInfo>(level);
            List<BuildingBonus> currentBonuses = BuildingBonusHelper.GetBonuses(objectRef.Type, level, objectRef.Level);
            // A building that cannot be upgraded has no next bonuses, so null is passed on.
            // Otherwise both the computed level and the object's own level are advanced by one.
            List<BuildingBonus> nextBonuses = (!objectRef.IsUpgradeable) ? null : BuildingBonusHelper.GetBonuses(objectRef.Type, level + 1, objectRef.Level + 1);
            BuildingBonusHelper.BuildingBonusType bonusType = BuildingBonusHelper.GetBuildingBonusType(objectRef, currentBonuses, nextBonuses);
            // Must run before the description type is chosen, because that call reads
            // DependentObjects.DependentObjExistance, which this step fills.
            SetStateDependentInfo(objectRef, levelInfo);
            BuildingInfoHelper.BuildingFunctionType funcType = BuildingInfoHelper.GetBuildingFunctionalType(objectRef);
            BuildingInfoHelper.BuildingDescriptionType descriptionType = BuildingInfoHelper.GetBuildingDescriptionType(objectRef, level, bonusType, DependentObjects.DependentObjExistance, funcType, buldingStateType);
            DescriptionTypeId.Set((int)descriptionType);
            HasResourceStorage.Set(BuildingInfoHelper.IsBuildingWithStorage(objectRef, level));
            Bonuses.Set(objectRef, level, bonusType);
            CheckWonderBonus(user, objectRef);
            // Only alliance members get a wonder id, and that id is what OnBonusNameClick needs to
            // open the wonder form.
            if (user.Alliance.HasAlliance)
                _wonderId = user.Alliance.WonderId;
        }

        /// <summary>
        /// Decides whether the alliance's applied wonder bonus affects this building and, if it
        /// does, shows the bonus name. The flags are left untouched unless the user is in an
        /// alliance, a wonder bonus is applied and the building is a resource building.
        /// </summary>
        private void CheckWonderBonus(UserReadContext user, SceneObject sceneObject)
        {
            if (!user.Alliance.HasAlliance)
                return;
            if (!user.Alliance.AppliedWonderBonus.HasValue)
                return;
            if (!sceneObject.Type.BuildingInfo.IsResource)
                return;
            bool hasBonusEffect = false;
            WonderBonus wonderBonus = Assets.Model.Base.Gameplay.Static.StaticData.Current.WonderData.GetWonderBonus(user.Alliance.AppliedWonderBonus.Value);
            // Each effect's stat is matched against the building types it boosts. For example, a
            // SectorMiningUranium effect on a Uranium Ore building sets the flag, and the break
            // below stops the scan at that first match.
            foreach (EntityStatEffect effect in wonderBonus.Effects)
            {
                switch (effect.Stat)
                {
                    case EntityStatKindId.SectorStorageCapacity:
                        if (sceneObject.TypeId == BuildingTypeId.BuildingIdWarehouse || sceneObject.TypeId == BuildingTypeId.BuildingIdBank)
                            hasBonusEffect = true;
                        break;
                    case EntityStatKindId.SectorMiningMoney:
                        if (sceneObject.TypeId == BuildingTypeId.BuildingIdHousingEstate)
                            hasBonusEffect = true;
                        break;
                    case EntityStatKindId.SectorMiningTitanite:
                        if (sceneObject.TypeId == BuildingTypeId.BuildingIdTitaniumShaft || sceneObject.TypeId == BuildingTypeId.BuildingIdTitaniumOre)
                            hasBonusEffect = true;
                        break;
                    case EntityStatKindId.SectorMiningUranium:
                        if (sceneObject.TypeId == BuildingTypeId.BuildingIdUraniumMine || sceneObject.TypeId == BuildingTypeId.BuildingIdUraniumOre)
                            hasBonusEffect = true;
                        break;
                    // Stats not listed skip straight to the next effect without reaching the match
                    // check.
                    default:
                        continue;
                }
                if (hasBonusEffect)
                    break;
            }
            HasBonusEffect.Set(hasBonusEffect);
            // The bonus name is written only when an effect matches this building.
            if (!hasBonusEffect)
                return;
            BonusName.Set(wonderBonus.Name);
        }

        private void SetStateDependentInfo(SceneObject sceneObject, BuildingLevelInfo levelInfo)
        {
            BuildingTypeInfo buildingInfo = sceneObject.Type.BuildingInfo;
            // Resource output is filled only for a built resource building whose level info lists
            // resources. The dependent-object list is always rebuilt, in Total mode, from the
            // object's own level.
            if (sceneObject.IsBuilt && buildingInfo.IsResource && levelInfo.Resources != null)
                ResourcesInfo.Set(sceneObject);
            DependentObjects.Set(sceneObject.Type, sceneObject.Level, BuildingDependentObjContext.DependentObjectsType.Total);
        }

        public void OnBonusNameClick()
        {
            // Needs the id saved by Set; the wonder info form opens straight on its bonuses tab.
            if (!_wonderId.HasValue)
                return;
            var wonderInfoState = new Wonder.WonderInfoContext.State
            {
                TabToOpen = Wonder.WonderInfoContext.Tab.Bonuses,
                WonderId = _wonderId.Value
            };
            AppViewModel.Forms.Open(FormType.WonderInfoForm, wonderInfoState);
        }
    }
}
