/*
 * Derives display categories for a building scene object from its type and level data: its
 * functional kind, its lock state, its description kind, which construction panel to show, and its
 * level labels and storage strings. The methods are stateless and pass results by value: the state
 * from GetBuildingStateType is the input that GetConstructionInfoType, GetDefenceButtonsVisibility
 * and GetBuildingDescriptionType take. Several methods share one level rule: a built object uses
 * its current level and an unbuilt one uses its next level.
 */
namespace Assets.Model.Base.Common.Misc
{
    using System;
    using System.Linq;
    using Gameplay;
    using Gameplay.Common.SceneObjects;
    using Gameplay.Common.SceneObjectTypes;
    using Gameplay.Common.SceneObjectTypes.Info;
    using Localization;
    using ViewModel.Base.Forms.BuildingInfo;

    public static class BuildingInfoHelper
    {
        /// <summary>
        /// Slot kind is checked first, so a building in a turret, robot, gate or decor slot is
        /// Defense even when its type is also marked as decor. Only buildings outside those slots
        /// reach the decor flag and then the military flag.
        /// </summary>
        public static BuildingFunctionType GetBuildingFunctionalType(SceneObject so)
        {
            var buildingInfo = so.Type.BuildingInfo;
            switch (buildingInfo.SlotKind)
            {
                case SlotKindId.Turrets:
                case SlotKindId.Robots:
                case SlotKindId.Gate:
                case SlotKindId.Decor:
                    return BuildingFunctionType.Defense;
            }

            if (buildingInfo.IsDecor)
                return BuildingFunctionType.Decor;
            return buildingInfo.IsMilitary ? BuildingFunctionType.Military : BuildingFunctionType.Regular;
        }

        /// <summary>
        /// True only for a built resource building whose level info exists for the given level and
        /// has a positive local storage limit. The level is passed in here, while IsResourceClicker
        /// reads it from the object.
        /// </summary>
        public static bool IsBuildingWithStorage(SceneObject sceneObject, int level)
        {
            BuildingTypeInfo buildInfo = sceneObject.Type.BuildingInfo;
            BuildingLevelInfo levelInfo = buildInfo.GetLevelInfo<BuildingLevelInfo>(level);
            return buildInfo.IsResource && levelInfo != null &&
                   levelInfo.LocalStorageLimit != null && levelInfo.LocalStorageLimit.GetAny() > 0 &&
                   sceneObject.IsBuilt;
        }

        /// <summary>
        /// Checks run in order and the first match wins. Example: a built level 1 building with a
        /// bonus and dependent objects fails the first check (not military) and the second (Build
        /// at level 1). It also fails the third (dependents exist) and ends at the fourth as
        /// BonusWithoutDependences. The same building at level 0 returns None.
        /// </summary>
        public static BuildingDescriptionType GetBuildingDescriptionType(SceneObject sceneObject, int level, BuildingBonusHelper.BuildingBonusType bonusType, bool dependentObjExistance, BuildingFunctionType functionType, BuildingStateType stateType)
        {
            // A military building with dependents gets the dependency description whenever it is
            // not built, whatever its bonus.
            if (dependentObjExistance && functionType == BuildingFunctionType.Military &&
                stateType != BuildingStateType.Build)
            {
                return BuildingDescriptionType.DependencesWithoutBonus;
            }

            if (dependentObjExistance && bonusType != BuildingBonusHelper.BuildingBonusType.None &&
                (stateType != BuildingStateType.Build || level > 1))
            {
                return BuildingDescriptionType.BonusWithDependences;
            }

            if (!dependentObjExistance && bonusType != BuildingBonusHelper.BuildingBonusType.None)
            {
                return BuildingDescriptionType.BonusWithoutDependences;
            }

            if (level > 0 && bonusType != BuildingBonusHelper.BuildingBonusType.None)
            {
                return BuildingDescriptionType.BonusWithoutDependences;
            }

            return BuildingDescriptionType.None;
        }

        /// <summary>
        /// An achievement requirement takes priority over other missing objects, so the caller gets
        /// the achievement id to show. A non-null missing-object list without one means Locked.
        /// </summary>
        public static BuildingStateType GetBuildingStateType(UserReadContext user, SceneObject so, out int? missingAchievementId)
        {
            missingAchievementId = null;
            if (so.Buyable.MissingObjects != null)
            {
                var missingAchievement = so.Buyable.MissingObjects.FirstOrDefault(mo => mo.RequiredType == RequiredType.Achievement);
                if (missingAchievement != null)
                {
                    missingAchievementId = missingAchievement.TypeId;
                    return BuildingStateType.LockedRequireAchievement;
                }
            }

            if (so.Buyable.MissingObjects != null)
                return BuildingStateType.Locked;

            if (!so.IsBuilt)
                return BuildingStateType.Unlocked;

            return BuildingStateType.Build;
        }

        /// <summary>
        /// A mode of None hides the panel outright. Otherwise the construction info is shown when
        /// the building is unlocked, is built and upgradeable, is broken, needs an achievement or
        /// is at max level. In any other state a Locked building gets the requirements view and the
        /// rest get nothing.
        /// </summary>
        public static BuildingConstructionInfoType GetConstructionInfoType(SceneObject sceneObject, BuildingStateType stateType, BuildingInfoContext.BuildingInfoMode mode)
        {
            if (mode == BuildingInfoContext.BuildingInfoMode.None)
                return BuildingConstructionInfoType.None;

            if (stateType != BuildingStateType.Unlocked && (stateType != BuildingStateType.Build || !sceneObject.IsUpgradeable || !sceneObject.IsBuilt) &&
                !sceneObject.BuildingInfo.Broken && stateType != BuildingStateType.LockedRequireAchievement &&
                !sceneObject.IsMaxLevel)
            {
                return stateType == BuildingStateType.Locked
                           ? BuildingConstructionInfoType.RequiredInfo
                           : BuildingConstructionInfoType.None;
            }

            return BuildingConstructionInfoType.ConstructionInfo;
        }

        /// <summary>
        /// For a level 0 object the troop type is read from the level 1 data of the passed type
        /// info. Otherwise it comes from the object's current level info.
        /// </summary>
        public static int? GetTroopTypeId(SceneObject so, BuildingTypeInfo buildingInfo)
        {
            return so.Level == 0 ? buildingInfo.GetLevelInfo<BuildingLevelInfo>(1).TroopsTypeId : so.GetBuildingLevelInfo().TroopsTypeId;
        }

        /// <summary>
        /// True only for a built robot-kind defensive building with no construction running.
        /// </summary>
        public static bool GetDefenceButtonsVisibility(SceneObject sceneObject, BuildingTypeInfo buildingInfo, BuildingStateType buildingState)
        {
            return buildingState == BuildingStateType.Build && buildingInfo.IsDefensive
                   && buildingInfo.DefensiveKind == DefensiveKind.Robot && !sceneObject.ConstructionInfo.IsInProgress;
        }

        /// <summary>
        /// Same test as IsBuildingWithStorage, but at the object's current level and with a
        /// non-empty storage limit instead of a positive one.
        /// </summary>
        public static bool IsResourceClicker(SceneObject sceneObject)
        {
            BuildingTypeInfo buildInfo = sceneObject.Type.BuildingInfo;
            BuildingLevelInfo levelInfo = buildInfo.GetLevelInfo<BuildingLevelInfo>(sceneObject.Level);
            return buildInfo.IsResource && levelInfo != null &&
                   levelInfo.LocalStorageLimit != null && !levelInfo.LocalStorageLimit.IsEmpty() &&
                   sceneObject.IsBuilt;
        }

        /// <summary>
        /// Bunker and logistics center always get their own text. Any other type gets the resource
        /// production text only when it is a resource clicker, and an empty string otherwise.
        /// </summary>
        public static string GetResourceBuildingDescription(SceneObject sceneObject)
        {
            if (sceneObject.TypeId != BuildingTypeId.BuildingIdBunker && !IsResourceClicker(sceneObject) && sceneObject.TypeId != BuildingTypeId.BuildingIdLogisticsCenter)
                return string.Empty;

            switch (sceneObject.TypeId)
            {
                case BuildingTypeId.BuildingIdBunker:
                    return Localizer.Instance.Localize("forms-buildingInfo-bunkerRecommendation");
                case BuildingTypeId.BuildingIdLogisticsCenter:
                    return Localizer.Instance.Localize("forms-buildingInfo-logisticCenterExtraText");
                default:
                    return Localizer.Instance.Localize("forms-buildingInfo-resourceProduction-description");
            }
        }

        public static int GetBuildingLevel(SceneObject sceneObject)
        {
            return sceneObject.IsBuilt ? sceneObject.Level : sceneObject.NextLevel;
        }

        /// <summary>
        /// Unlike GetBuildingLevel, a built object with work in progress reports its next level,
        /// unless it is broken, in which case the current level is kept.
        /// </summary>
        public static int GetBuildingLevelWithProgress(SceneObject sceneObject)
        {
            int level = 0;

            bool isBroken = sceneObject.BuildingInfo != null && sceneObject.BuildingInfo.Broken;

            if (sceneObject.IsBuilt)
            {
                level = sceneObject.InProgress && !isBroken ? sceneObject.NextLevel : sceneObject.Level;
            }
            else
            {
                level = sceneObject.NextLevel;
            }

            return level;
        }

        /// <summary>
        /// Produces text such as "(Level 3/10)" with the localized word. Unbuilt objects and types
        /// with no levels get an empty string, so GetBuildingLeveledName leaves the name bare.
        /// </summary>
        public static string GetBuildingLevelString(SceneObject sceneObject)
        {
            if (!sceneObject.IsBuilt || sceneObject.Type.SaleableInfo.LevelsCount < 1)
                return string.Empty;

            var levelStr = Localizer.Instance.Localize("forms-common_level_big");
            return string.Format("({0} {1}/{2})", levelStr, GetBuildingLevel(sceneObject), sceneObject.MaxLevel);
        }

        public static string GetBuildingLeveledName(SceneObject sceneObject)
        {
            string name = sceneObject.Type.Name;
            string buildingLevel = GetBuildingLevelString(sceneObject);
            if (!string.IsNullOrEmpty(buildingLevel))
            {
                name += " " + buildingLevel;
            }

            return name;
        }

        /// <summary>
        /// Shows the stored amount, truncated to a whole number, against the level's limit, e.g.
        /// "120 / 500".
        /// </summary>
        public static string GetProducedResourcesString(SceneObject sceneObject, BuildingLevelInfo buildingLevelInfo)
        {
            return string.Format("{0} / {1}", (long)sceneObject.BuildingInfo.LocalStorage.GetAny(), buildingLevelInfo.LocalStorageLimit.GetAny());
        }

        /// <summary>
        /// A zero time means the storage is full, so the max text replaces the formatted time,
        /// which is built in either case.
        /// </summary>
        public static string GetStorageFillingLeftTimeString(TimeSpan time)
        {
            string leftFillingTime = DateFormatHelper.GetDateTimeString(time, DateFormatModes.Full);

            string emptyText = Localizer.Instance.Localize("controls-resourceFillingControl_max_name");
            return time == TimeSpan.Zero ? emptyText : leftFillingTime;
        }

        /// <summary>
        /// Uses the built/next level rule. A level above the number of level infos yields null
        /// instead of a lookup.
        /// </summary>
        public static BuildingLevelInfo GetBuildingLevelInfo(SceneObject sceneObject)
        {
            int lvl = sceneObject.IsBuilt ? sceneObject.Level : sceneObject.NextLevel;

            if (lvl > sceneObject.Type.BuildingInfo.LevelInfos.Length)
                return null;

            return sceneObject.Type.BuildingInfo.GetLevelInfo<BuildingLevelInfo>(lvl);
        }

        public enum BuildingFunctionType
        {
            Regular,
            Decor,
            Defense,
            Military
        }

        /// <summary>
        /// Build is the built state. Unlocked means the building is available but not yet built.
        /// </summary>
        public enum BuildingStateType
        {
            Locked,
            Unlocked,
            LockedRequireAchievement,
            Build
        }

        public enum BuildingDescriptionType
        {
            // описание в виде бонуса у сущности
            // requiredobjects присутствуют
            BonusWithDependences,

            // описание в виде бонуса у сущности
            // requiredobject отсутствуют
            BonusWithoutDependences,

            // сущность, которая задает бонусный объект
            // сущность, которая не работает сама по себе
            // отображается описание в виде всех зависимых от неё бонусных обьектов с необходимыми 
            // параметрами
            DependencesWithoutBonus,

            // у сущности нет описания
            None
        }

        /// <summary>
        /// Returned by GetConstructionInfoType to choose between the construction panel, the
        /// requirements panel and nothing.
        /// </summary>
        public enum BuildingConstructionInfoType
        {
            ConstructionInfo,
            RequiredInfo,
            None
        }
    }
}
