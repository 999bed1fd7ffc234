/*
 * Builds the bonus entries a building shows for one level and decides which bonus sections apply.
 * GetBonuses reads the level info of a scene object type and turns each field that is set into a
 * BuildingBonus, with a localization key as Name and a formatted Value, Resources or PostValue;
 * the order of its checks is the order of the list. GetBuildingBonusType checks lists like these
 * through IsBonusesEmpty to set the CurrentLevel and NextLevel flags. The stat-effect helpers map
 * stat kinds to localization keys and building type ids to a "%" suffix.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using System.Linq;

namespace Assets.Model.Base.Common.Misc
{
    public static class BuildingBonusHelper
    {
        /// <summary>
        /// Bit flags, so one result can hold both sections: CurrentLevel | NextLevel has the value
        /// 3.
        /// </summary>
        [Flags]
        public enum BuildingBonusType
        {
            None = 0,
            CurrentLevel = 1 << 0,
            NextLevel = 1 << 1,
        }

        /// <summary>
        /// Combines the flags from the bonus lists themselves, so a section is reported only when
        /// its list has something to show. For example, a built building whose bonuses list has
        /// entries but whose next-level list is null gives CurrentLevel only.
        /// </summary>
        public static BuildingBonusType GetBuildingBonusType(SceneObject sceneObject, List<BuildingBonus> bonuses, List<BuildingBonus> nextLevelBonuses)
        {
            // A life tower reports no section at all, whatever the lists contain.
            if (sceneObject.TypeId == SceneObjectType.LifeTower)
                return BuildingBonusType.None;

            var result = BuildingBonusType.None;

            if (!IsBonusesEmpty(bonuses))
                result |= BuildingBonusType.CurrentLevel;

            // The next-level section needs a built object as well as a non-empty list, so an
            // object under construction shows at most the current level.
            if (sceneObject.IsBuilt && !IsBonusesEmpty(nextLevelBonuses))
                result |= BuildingBonusType.NextLevel;

            return result;

        }

        /// <summary>
        /// A list counts as empty when it is null, has no items, or has no item with a non-null
        /// Name or with Resources whose GetAny() value differs from zero by more than 0.0001.
        /// GetBonuses never leaves Name null (stat effects with no key get string.Empty), so any
        /// item from that method makes the list non-empty.
        /// </summary>
        private static bool IsBonusesEmpty(List<BuildingBonus> bonuses)
        {
            if (bonuses == null || bonuses.Count == 0)
                return true;

            var result = true;
            for (int i = 0; i < bonuses.Count; i++)
            {
                // The loop does not stop at the first match; result only ever turns from true to
                // false.
                if (bonuses[i].Name != null || (bonuses[i].Resources != null && Math.Abs(bonuses[i].Resources.GetAny()) > 0.0001))
                    result = false;
            }


            return result;
        }

        /// <summary>
        /// Decides without looking at any bonus data: an upgradeable, built object gets both
        /// sections, and every other object gets CurrentLevel only, even when it is not built.
        /// </summary>
        public static BuildingBonusType GetBuildingBonusType(SceneObject sceneObject)
        {
            return (sceneObject.IsUpgradeable && sceneObject.IsBuilt) ? BuildingBonusType.CurrentLevel | BuildingBonusType.NextLevel : BuildingBonusType.CurrentLevel;
        }

        /// <summary>
        /// Maps a stat kind to the localization key of its description; stats not listed get
        /// string.Empty, and GetBonuses still adds an entry with that empty name.
        /// </summary>
        public static string GetStatEffectDescription(EntityStatKindId kindId)
        {
            switch (kindId)
            {
                case EntityStatKindId.UserBattleExperience: return "forms-formBuildingInfo_radarSecondBonusDecription";
                case EntityStatKindId.TroopsPower: return "forms-formBuildingInfo_senateBonusDecription_powerBoost";
                case EntityStatKindId.TroopsAttack: return "forms-formBuildingInfo_titaniumSecondBonusDecription";
                case EntityStatKindId.TroopsDefenseAvg: return "forms-formBuildingInfo_uraniumSecondBonusDecription";
                case EntityStatKindId.TroopsConsumption: return "forms-formBuildingInfo_embassyBonusDecription_creditConsumption";
                case EntityStatKindId.HeroCraftSpeed: return "forms-BuildingInfo_heroWorkshopBonus_craftSpeed";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Same kind of mapping for the detailed stats popup, which covers only attack and average
        /// defense.
        /// </summary>
        public static string GetPopupStatEffectDescription(EntityStatKindId kindId)
        {
            switch (kindId)
            {
                case EntityStatKindId.TroopsAttack: return "popups-detailedStatsPopup_researchCenter_secondBonus_attack";
                case EntityStatKindId.TroopsDefenseAvg: return "popups-detailedStatsPopup_researchCenter_secondBonus_defense";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Returns the unit suffix for stat-effect values. The switch mixes BuildingTypeId
        /// constants with SceneObjectType.ExtractorRig, so these ids must be int constants compared
        /// against the same type id.
        /// </summary>
        public static string GetStatEffectValueType(int typeId)
        {
            switch (typeId)
            {
                case BuildingTypeId.BuildingIdSenate:
                case BuildingTypeId.BuildingIdConsulate:
                case BuildingTypeId.BuildingIdUraniumMine:
                case BuildingTypeId.BuildingIdTitaniumShaft:
                case BuildingTypeId.BuildingIdResearchCenter:
                case BuildingTypeId.BuildingIdIndustrialRadar:
                case BuildingTypeId.BuildingIdHeroCraftWorkshop:
                case SceneObjectType.ExtractorRig:
                    return "%";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns a new list every time; an empty list means there is nothing to show.
        /// currentLevel only affects the extractor rig entry near the end. Each later block checks
        /// one field of the level info and adds at most one entry, apart from the stat effects,
        /// which add one entry each.
        /// </summary>
        public static List<BuildingBonus> GetBonuses(SceneObjectType type, int level, int? currentLevel = null)
        {
            var destBonuses = new List<BuildingBonus>();
            var bi = type.BuildingInfo;
            // Level 0, a level above the number of LevelInfos, or a type with no BuildingInfo all
            // return the empty list before GetLevelInfo is called.
            if (bi == null || bi.LevelInfos.Length < level || level == 0)
                return destBonuses;
            
            var li = bi.GetLevelInfo(level);

            var resources = li.Resources;
            var localStorageLimit = li.LocalStorageLimit;
            var storageLimit = li.StorageLimit;
            var miningAcceleration = li.MiningAcceleration;


            // The sign in front of the acceleration depends on Localizer.IsRussian: "+" when it is
            // true, "-" otherwise. A value of 10 gives "+10%" or "-10%".
            if (li.BuildingAcceleration != null)
            {
                destBonuses.Add(new BuildingBonus
                {
                    Name = "model-data-scenes-types-info-buildingTypeInfo-buildingSpeed",
                    Value = string.Format("{0}{1}%" , (Localizer.IsRussian ? "+" : "-"), li.BuildingAcceleration)
                });
            }
            // A resource set equal to Resources.GetMaxValue() is skipped, as is one with no
            // positive Money, Uranium, Titanite or Silver.
            if (resources != null && !resources.Equals(Resources.GetMaxValue()))
            {
                if (resources.Money > 0 || resources.Uranium > 0 || resources.Titanite > 0 || resources.Silver > 0)
                {
                    // Headquarters never gets the production entry, even when its level info lists
                    // resources.
                    if (type.Id != SceneObjectType.Headquarters)
                    {
                        destBonuses.Add(new BuildingBonus { Name = "model-data-scenes-types-info-buildingTypeInfo-produces", Resources = resources, IsResourcesProduction = true });    
                    }                    
                }
            }
            if (localStorageLimit != null && !localStorageLimit.Equals(Resources.GetMaxValue()))
            {
                if (localStorageLimit.Money > 0 || localStorageLimit.Uranium > 0 || localStorageLimit.Titanite > 0 || localStorageLimit.Silver > 0)
                {
                    destBonuses.Add(new BuildingBonus { Name = "forms-formBuildingInfo_capacity", Resources = localStorageLimit });
                }
            }
            // The caravan count is followed by the localized word for items, with a space in
            // between.
            if (li.CaravanQuantity != null)
                destBonuses.Add(new BuildingBonus { Name = "model-data-scenes-types-info-buildingTypeInfo-caravans", Value = string.Format("{0} {1}", li.CaravanQuantity, Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-items")) });
            if (li.CaravanCapacityPercent != null)
                destBonuses.Add(new BuildingBonus { Name = "model-data-scenes-types-info-buildingTypeInfo-caravanCapacity", Value = string.Format("+{0}%", li.CaravanCapacityPercent) });
            if (li.CaravanSpeed != null)
            {
                // Absolute speed is the base speed scaled by the percentage and then multiplied by
                // 60. With CaravanSpeed 20 and a base of 1 this gives 1.2 * 1 * 60 = 72, shown
                // after the "+20%" value with the localized unit.
                var description = string.Format("({0} {1})", (li.CaravanSpeed + 100)/100.0 *
                                                             StaticData.Current.CaravanSpeed*60,
                                                Localizer.Instance.Localize("forms-formUnitDescription_kmh"));
                destBonuses.Add(new BuildingBonus
                {
                    Name = "model-data-scenes-types-info-buildingTypeInfo-caravanSpeed",
                    Value = string.Format("+{0}%", li.CaravanSpeed),
                    PostValue = description
                });                
            }
            if (li.DefenceBonusPoints != null)
                destBonuses.Add(new BuildingBonus { Name = "model-data-scenes-types-info-buildingTypeInfo-defence", Value = string.Format("+{0}", li.DefenceBonusPoints) });

            if (li.FreeLossesResurrectionPercent != null)
                destBonuses.Add(new BuildingBonus { Name = "model-data-scenes-types-info-buildingTypeInfo-freeResurrectionInfo", Value = string.Format("{0}%", li.FreeLossesResurrectionPercent.Value) });
            

            if (li.DefenceIntelligencePoints != null)
                destBonuses.Add(new BuildingBonus { Name = "model-data-scenes-types-info-buildingTypeInfo-defenceFromIntelligence", Value = string.Format("+{0}", li.DefenceIntelligencePoints) });

            // The ally and cyborg entries appear only for this embassy type; other types skip
            // these fields even when they are set.
            if (type.Id == SceneObjectType.EmbassyMerkator)
            {
                if (li.NumberOfAllies != null)
                    destBonuses.Add(new BuildingBonus { Name = "model-data-scenes-types-info-buildingTypeInfo-alliesMax", Value = string.Format("+{0}", li.NumberOfAllies) });
                
                if (li.CyborgsPerDay != null)
                    destBonuses.Add(new BuildingBonus { Name = "forms-formBuildingInfo_embassyBonusDecription_cyborgsPerDay", Value = string.Format("+{0}", li.CyborgsPerDay) });
                
                if (li.CyborgsTotalLimit != null)
                    destBonuses.Add(new BuildingBonus { Name = "forms-formBuildingInfo_embassyBonusDecription_cyborgsTotalLimit", Value = string.Format("+{0}", li.CyborgsTotalLimit) });
            }

            if (type.Id == SceneObjectType.MineRig)
            {
                if (li.MineRadarRadius != null)
                    destBonuses.Add(new BuildingBonus { Name = "model-data-scenes-types-info-buildingTypeInfo-searchRedius", Value = string.Format("{0} {1}", li.MineRadarRadius, Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-km")) });
                
                if (li.ExtraInfestationsToAdd != null)
                    destBonuses.Add(new BuildingBonus { Name = "forms-formBuildingInfo_radarBonusDecription", Value = string.Format("+{0}", li.ExtraInfestationsToAdd) });
            }
            if (type.Id == SceneObjectType.IndustrialSyndicate && li.OccupiedLocationsLimit != null)
            {
                destBonuses.Add(new BuildingBonus { Name = "forms-formBuildingInfo_industrialSyndicateBonusDecription_mineMax", Value = string.Format("{0}", li.OccupiedLocationsLimit.Value) });
            }
            // Bunkers always get the protected-resources entry, even if ProtectedResources is
            // null.
            if (type.Id == SceneObjectType.Bunker)
            {
                destBonuses.Add(new BuildingBonus { Name = "forms_Bunker_resources_capacity", Resources = li.ProtectedResources});
            }
            
            
            // Each auto-hide troop group id becomes its localized title, and the titles are joined
            // with ", " into one value.
            if (type.Id == SceneObjectType.Bunker && li.TroopsAutoHideGroups != null &&
                li.TroopsAutoHideGroups.Count > 0)
            {
                var lst = new List<string>();
                foreach (var id in li.TroopsAutoHideGroups)
                {
                    lst.Add(Localizer.Instance.Localize(TroopsLocalizationHelper.GetTroopsGroupIdTitle(id)));
                }
                destBonuses.Add(new BuildingBonus { Name = "forms_bunker_AdditionalBonus_autohide", Value = string.Join(", ", lst.ToArray()) });
               
            }
            
            if (li.ResearchAcceleration != null)
                destBonuses.Add(new BuildingBonus { Name = "model-data-scenes-types-info-buildingTypeInfo-researchSpeed", Value = string.Format("+{0}%", li.ResearchAcceleration) });
            if (storageLimit != null && !storageLimit.Equals(Resources.GetMaxValue()) && !storageLimit.IsEmpty())
            {
                destBonuses.Add(new BuildingBonus { Name = "model-data-scenes-types-info-buildingTypeInfo-containingCapacity", Resources = storageLimit });                
            }
            // Mining acceleration is treated as a fraction and multiplied by 100 for display, so
            // 0.15 becomes 15 with a "%" PostValue. Silver is not checked here, unlike in the
            // production and capacity blocks.
            if (miningAcceleration != null && !miningAcceleration.Equals(Resources.GetMaxValue()))
            {
                if (miningAcceleration.Money > 0 || miningAcceleration.Uranium > 0 || miningAcceleration.Titanite > 0)
                {
                    var bonus = new Resources(0, miningAcceleration.Money*100, miningAcceleration.Uranium*100,
                        miningAcceleration.Titanite*100, 0, 0, 0);
                    destBonuses.Add(new BuildingBonus
                    {
                        Name = "model-data-scenes-types-info-buildingTypeInfo-bonus",
                        PostValue = "%",
                        Resources = bonus,
                        IsExtractorRig = type.Id == SceneObjectType.ExtractorRig
                    });
                    
                }
            }
            // For an extractor rig this adds a second bonus entry, on top of any entry from the
            // block above. It is added when the caller passes a currentLevel below 1, or when the
            // requested level is 1.
            if (type.Id == SceneObjectType.ExtractorRig && ((currentLevel != null && currentLevel < 1) || level == 1))
            {
                // A currentLevel below 1 gives a fixed 5 in the Uranium and Titanite slots;
                // otherwise the level's mining acceleration is scaled by 100, as in the block
                // above.
                var bonus = currentLevel != null && currentLevel < 1 ? new Resources(0, 0, 5, 5, 0, 0, 0) : 
                        new Resources(0, miningAcceleration.Money * 100, miningAcceleration.Uranium * 100,
                            miningAcceleration.Titanite * 100, 0, 0, 0);
                destBonuses.Add(new BuildingBonus
                {
                    Name = "model-data-scenes-types-info-buildingTypeInfo-bonus",
                    Resources = bonus,
                    PostValue = GetStatEffectValueType(type.Id),
                    IsExtractorRig = true
                });

            }
            // Only the first element of TroopsAcceleration is shown; any others are ignored.
            if (li.TroopsAcceleration != null && li.TroopsAcceleration.Count > 0)
            {
                var troopsAcc = li.TroopsAcceleration.First();
                destBonuses.Add(new BuildingBonus { Name = "model-data-scenes-types-info-buildingTypeInfo-troopsAcceleration", Value = string.Format("{0}%", troopsAcc.Value) });
            }
            // The first queue limit is read as a number of hours and shown as a short duration
            // string built by DateFormatHelper.
            if (li.TroopsQueueHoursLimit != null && li.TroopsQueueHoursLimit.Count() != 0)
            {
                var limit = li.TroopsQueueHoursLimit.First();
                var span = TimeSpan.FromHours(limit.Value);
                var str = DateFormatHelper.GetDateTimeString(span, DateFormatModes.Short, false, true, false);
                destBonuses.Add(new BuildingBonus { Name = "model-data-scenes-types-info-buildingTypeInfo-troopsQueue", Value = str });
            }
            // Each stat effect adds one entry: its signed value text, followed by "%" for the
            // building ids listed in GetStatEffectValueType and by nothing for any other id.
            if (li.StatEffects != null)
            {
                for (var i = 0; i < li.StatEffects.Count; i++)
                {
                    destBonuses.Add(new BuildingBonus
                    {
                        Name = GetStatEffectDescription(li.StatEffects[i].Stat),
                        Value = string.Format("{0}{1}", li.StatEffects[i].ValueTextSigned,
                            GetStatEffectValueType(type.Id))
                    });
                }
            }
            
            return destBonuses;
        }

    }
}
