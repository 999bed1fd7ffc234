/*
 * Static helpers that turn static artifact data into display data: localized names for affected
 * groups and rareness levels, per-bonus Description records with a hex color and a percent flag,
 * and color wrapping in BB-style tags. ComposeDescriptionByType builds one Description per
 * artifact type through ComposeDescription. MergeSimilarBonuses then folds descriptions with the
 * same target name into one, summing bonuses that share a specification key. No state is kept
 * between calls; names are read from StaticData and Localizer.Instance each time.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Artifacts
{
    public class ArtifactUtils
    {
        /// <summary>
        /// Bonus lines for one target: TargetName is the display name of the affected group, and
        /// Specifications maps a bonus key to its value, color and percent flag.
        /// </summary>
        public class Description
        {
            public string TargetName;
            public Dictionary<string, ColoredBonusString> Specifications = new Dictionary<string, ColoredBonusString>();
        }

        /// <summary>
        /// One bonus value. Color is a six-digit hex string, Bonus may be null, and IsNeedPercent
        /// is false only for the two sector bonuses built below.
        /// </summary>
        public class ColoredBonusString
        {
            public string Color;
            public double? Bonus;
            public bool IsNeedPercent;
        }

        /// <summary>
        /// Single-unit groups resolve to the Name of the matching troop type in static data, while
        /// broad groups resolve to localized category text.
        /// </summary>
        public static string GetAffectedGroupNameById(AffectedGroupId groupId)
        {
            switch (groupId)
            {
                case AffectedGroupId.Trooper:
                    // Each lookup indexes StaticData by the troop type's integer id and reads Name
                    // from the result.
                    return StaticData.GetObjectType((int)TroopsTypeId.InfantryUnit1).Name;                    
                case AffectedGroupId.Cyberdog:
                    return StaticData.GetObjectType((int)TroopsTypeId.InfantryUnit2).Name;
                case AffectedGroupId.Gladiator:
                    return StaticData.GetObjectType((int)TroopsTypeId.InfantryUnit3).Name;
                case AffectedGroupId.Valkyrie:
                    return StaticData.GetObjectType((int)TroopsTypeId.InfantryUnit4).Name;
                case AffectedGroupId.DefensiveUnit1:
                    return StaticData.GetObjectType((int)TroopsTypeId.DefensiveInfantryUnit1).Name;
                case AffectedGroupId.DefensiveUnit2:
                    return StaticData.GetObjectType((int)TroopsTypeId.DefensiveInfantryUnit2).Name;
                case AffectedGroupId.DefensiveUnit3:
                    return StaticData.GetObjectType((int)TroopsTypeId.DefensiveInfantryUnit3).Name;
                case AffectedGroupId.DefensiveUnit4:
                    return StaticData.GetObjectType((int)TroopsTypeId.DefensiveInfantryUnit4).Name;
                case AffectedGroupId.SpecialUnit1:
                    return StaticData.GetObjectType((int)TroopsTypeId.SpecialForcesInfantryUnit1).Name;
                case AffectedGroupId.SpecialUnit2:
                    return StaticData.GetObjectType((int)TroopsTypeId.SpecialForcesInfantryUnit2).Name;
                case AffectedGroupId.Armored1:
                    return StaticData.GetObjectType((int)TroopsTypeId.ArmoredUnit1).Name;
                // The mapping does not follow the suffix order: SiegeTank uses ArmoredUnit4 and
                // LightTank uses ArmoredUnit2.
                case AffectedGroupId.SiegeTank:
                    return StaticData.GetObjectType((int)TroopsTypeId.ArmoredUnit4).Name;
                case AffectedGroupId.LightTank:
                    return StaticData.GetObjectType((int)TroopsTypeId.ArmoredUnit2).Name;                    
                case AffectedGroupId.Armored3:
                    return StaticData.GetObjectType((int)TroopsTypeId.ArmoredUnit3).Name;                
                case AffectedGroupId.SpecialUnit3:
                    return StaticData.GetObjectType((int)TroopsTypeId.SpecialForcesInfantryUnit3).Name;
                case AffectedGroupId.Air1:
                    return StaticData.GetObjectType((int)TroopsTypeId.AirUnit1).Name;                    
                case AffectedGroupId.Air2:
                    return StaticData.GetObjectType((int)TroopsTypeId.AirUnit2).Name;
                   
                case AffectedGroupId.Air3:
                    return StaticData.GetObjectType((int)TroopsTypeId.AirUnit3).Name;
                case AffectedGroupId.SpecialUnit4:
                    return StaticData.GetObjectType((int)TroopsTypeId.SpecialForcesInfantryUnit4).Name;
                case AffectedGroupId.IncubatorUnit3:
                    return StaticData.GetObjectType((int)TroopsTypeId.IncubatorUnit3).Name;
                case AffectedGroupId.IncubatorUnit2:
                    return StaticData.GetObjectType((int)TroopsTypeId.IncubatorUnit2).Name;
                case AffectedGroupId.IncubatorUnit1:
                    return StaticData.GetObjectType((int)TroopsTypeId.IncubatorUnit1).Name;
                case AffectedGroupId.Artillery1:
                    return StaticData.GetObjectType((int)TroopsTypeId.ArtilleryUnit1).Name;
                case AffectedGroupId.Artillery2:
                    return StaticData.GetObjectType((int)TroopsTypeId.ArtilleryUnit2).Name;                    
                case AffectedGroupId.Artillery4:
                    return StaticData.GetObjectType((int)TroopsTypeId.ArtilleryUnit4).Name;
                case AffectedGroupId.IncubatorUnit4:
                    return StaticData.GetObjectType((int)TroopsTypeId.IncubatorUnit4).Name;                    

                case AffectedGroupId.Infantry:
                    return Localizer.Instance.Localize("forms-formChoseTroops_infantry");
                case AffectedGroupId.Armored:
                    return Localizer.Instance.Localize("forms-formChoseTroops_armoured");
                // Joins two localized strings: an armoured label A and a defense label B give "A
                // (B)".
                case AffectedGroupId.ArmoredDeffence:
                    return Localizer.Instance.Localize("forms-formChoseTroops_armoured") +
                           " (" +
                           Localizer.Instance.Localize("forms-artifacts_affectedGroupId_defense") +
                           ")";
                case AffectedGroupId.Artillery:
                    return Localizer.Instance.Localize("forms-formChoseTroops_artillery");
                case AffectedGroupId.AirForce:
                    return Localizer.Instance.Localize("forms-formChoseTroops_aviation");

                case AffectedGroupId.Technology:
                    return Localizer.Instance.Localize("controls-menu-menuControl_tech");

                case AffectedGroupId.ResourceMining:
                    return Localizer.Instance.Localize("forms-artifacts_affectedGroupId_resourceMining");
                
                case AffectedGroupId.ResourceConsumption:
                    return Localizer.Instance.Localize("forms-artifacts_affectedGroupId_resourceConsumption");
                
                case AffectedGroupId.Sector:
                    return Localizer.Instance.Localize("forms-artifacts_affectedGroupId_sector");                    
               
                // Any other group logs a message and returns an empty name, so callers still build
                // a Description with a blank target.
                default:
                    Debug.Log("ArtifactUtils.GetAffectedGroupNameById - Incorrect group id");
                    return string.Empty;
            }            
        }

        /// <summary>
        /// Returns the localized label for the four listed rareness values and an empty string for
        /// any other value.
        /// </summary>
        public static string GetRarenessNameById(ArtifactRareness rareness)
        {
            switch (rareness)
            {
                case ArtifactRareness.Rare:
                    return Localizer.Instance.Localize("artifactRareness_rare");
                case ArtifactRareness.Regular:
                    return Localizer.Instance.Localize("artifactRareness_regular");
                case ArtifactRareness.Set:
                    return Localizer.Instance.Localize("artifactRareness_set");
                case ArtifactRareness.Unique:
                    return Localizer.Instance.Localize("artifactRareness_unique");                
            }

            return string.Empty;
        }

        /// <summary>
        /// Produces one Description per distinct TargetName, in the order each name first appears;
        /// an empty input gives an empty list.
        /// </summary>
        public static List<Description> MergeSimilarBonuses(List<Description> toMerge)
        {
            var res = new List<Description>();

            // GroupBy accepts a null key, so descriptions without a target name are merged
            // together as well.
            var sameTargetNameDescriptions = toMerge.GroupBy(desc => desc.TargetName);

            foreach (var descriptionGroup in sameTargetNameDescriptions)
            {
                var mergedDescription = MergeDescriptionGroup(descriptionGroup);
                res.Add(mergedDescription);
            }

            return res;
        }

        /// <summary>
        /// Builds a fresh Description for one group. A key seen for the first time is stored as the
        /// same ColoredBonusString object as in the input, so later additions to it also change
        /// that input description. The merged entry keeps the Color of the first occurrence.
        /// </summary>
        private static Description MergeDescriptionGroup(IGrouping<string, Description> descriptionGroup)
        {
            var mergedDescription = new Description();
            mergedDescription.TargetName = descriptionGroup.Key;

            foreach (var desc in descriptionGroup)
            {                
                foreach (var propertyInfo in desc.Specifications)
                {
                    if (mergedDescription.Specifications.ContainsKey(propertyInfo.Key))
                    {
                        // Uses lifted nullable addition: 10 and 5 give 15, but a null on either
                        // side makes the sum null.
                        mergedDescription.Specifications[propertyInfo.Key].Bonus =
                            mergedDescription.Specifications[propertyInfo.Key].Bonus + propertyInfo.Value.Bonus;
                        // The merged value is marked as a percentage only if every contributor is;
                        // one false makes it false.
                        mergedDescription.Specifications[propertyInfo.Key].IsNeedPercent &= propertyInfo.Value.IsNeedPercent;
                    }
                    else
                    {
                        mergedDescription.Specifications.Add(propertyInfo.Key, propertyInfo.Value);
                    }                    
                }
            }

            return mergedDescription;
        }

        /// <summary>
        /// Wraps one bonus in a ColoredBonusString and adds it under specificationKey;
        /// isNeedPercent defaults to true.
        /// </summary>
        private static void ComposeDescription(ref Description desc, double? bonus, string color, string specificationKey, bool isNeedPercent = true)
        {            
            var coloredBonusString = new ColoredBonusString
            {
                Bonus = bonus,
                Color = color,
                IsNeedPercent = isNeedPercent
            };

            // Dictionary.Add throws ArgumentException on a duplicate key. The error is logged with
            // that key, and the entry already stored under it is kept.
            try
            {
                desc.Specifications.Add(specificationKey, coloredBonusString);                
            }
            catch(System.ArgumentException e)
            {
                UnityEngine.Debug.LogError(string.Format("Message: {0}, caused key: {1}", e.Message, specificationKey));
            }            
        }

        /// <summary>
        /// Turns an artifact type's bonuses into one Description, adding one entry for each
        /// non-null bonus field in a fixed order. A null typeInfo returns a Description with a null
        /// TargetName and no entries.
        /// </summary>
        public static Description ComposeDescriptionByType(ArtifactTypeInfo typeInfo)
        {
            var desc = new Description();

            if (typeInfo != null)
            {
                // The target name is set first, so an unknown group still yields a Description,
                // just with an empty name.
                desc.TargetName = GetAffectedGroupNameById(typeInfo.AffectedGroupId);
                                
                // For most bonuses a positive value is green (00ff00), and zero or a negative
                // value is red (ff0000); for example, 10 is green and 0 is red.
                if (typeInfo.AttackBonus != null)
                {
                    ComposeDescription(ref desc, 
                        typeInfo.AttackBonus, 
                        typeInfo.AttackBonus != null && typeInfo.AttackBonus.Value > 0 ? "00ff00" : "ff0000",
                        "forms-artifacts_bonuses_attack");
                }

                if (typeInfo.DefenseBonus != null)
                {
                    ComposeDescription(ref desc, 
                        typeInfo.DefenseBonus,
                        typeInfo.DefenseBonus != null && typeInfo.DefenseBonus.Value > 0 ? "00ff00" : "ff0000",
                        "forms-artifacts_bonuses_defense");
                }

                if (typeInfo.IntelligenceBonus != null)
                {
                    ComposeDescription(ref desc, 
                        typeInfo.IntelligenceBonus,
                        typeInfo.IntelligenceBonus != null && typeInfo.IntelligenceBonus.Value > 0 ? "00ff00" : "ff0000",
                        "forms-artifacts_bonuses_intelligence");
                }
               
                if (typeInfo.MovementSpeedBonus != null)
                {
                    ComposeDescription(ref desc, 
                        typeInfo.MovementSpeedBonus,
                        typeInfo.MovementSpeedBonus != null && typeInfo.MovementSpeedBonus.Value > 0 ? "00ff00" : "ff0000",
                        "forms-artifacts_bonuses_movementSpeed");
                }

                // Construction speed, price and resource consumption invert the colors: a negative
                // value is green and zero or a positive value is red, so -10 is green and 5 is
                // red.
                if (typeInfo.ConstructionSpeedBonus != null)
                {
                    ComposeDescription(ref desc,
                    typeInfo.ConstructionSpeedBonus,
                    typeInfo.ConstructionSpeedBonus != null && typeInfo.ConstructionSpeedBonus.Value < 0 ? "00ff00" : "ff0000",
                    "forms-artifacts_bonuses_constructionSpeed");
                }

                if (typeInfo.PriceBonus != null)
                {
                    // The lifted comparison on the nullable PriceBonus is reached only with a
                    // non-null value, because of the check above.
                    ComposeDescription(
                    ref desc, 
                    typeInfo.PriceBonus,
                    typeInfo.PriceBonus < 0 ? "00ff00" : "ff0000",
                    "forms-artifacts_bonuses_priceDiscount");
                }

                if (typeInfo.CarryingCapacityBonus != null)
                {
                    ComposeDescription(ref desc,
                        typeInfo.CarryingCapacityBonus,
                        typeInfo.CarryingCapacityBonus != null && typeInfo.CarryingCapacityBonus.Value > 0 ? "00ff00" : "ff0000",
                        "forms-artifacts_bonuses_carryingCapacity");
                }

                if (typeInfo.TechResearchSpeedBonus != null)
                {
                    ComposeDescription(ref desc,
                        typeInfo.TechResearchSpeedBonus,
                        typeInfo.TechResearchSpeedBonus != null && typeInfo.TechResearchSpeedBonus.Value > 0 ? "00ff00" : "ff0000",
                        "forms-artifacts_bonuses_techResearchedSpeed");
                }

                // Both sector bonuses pass isNeedPercent false, so their entries are not marked as
                // percentages.
                if (typeInfo.SectorDefenseBonus != null)
                {
                    ComposeDescription(ref desc,
                                typeInfo.SectorDefenseBonus,
                                typeInfo.SectorDefenseBonus != null && typeInfo.SectorDefenseBonus.Value > 0 ? "00ff00" : "ff0000",
                                "forms-formBlackMarket_bonusTitle",
                                false);
                }

                if (typeInfo.SectorIntelligenceDefenseBonus != null)
                {
                    ComposeDescription(ref desc,
                        typeInfo.SectorIntelligenceDefenseBonus,
                        typeInfo.SectorIntelligenceDefenseBonus != null && typeInfo.SectorIntelligenceDefenseBonus.Value > 0 ? "00ff00" : "ff0000",
                        "forms-artifacts_bonuses_sectorIntelligenceDefense",
                        false);
                }

                if (typeInfo.ResourcesConsumptionBonus != null)
                {
                    ComposeDescription(ref desc,
                                typeInfo.ResourcesConsumptionBonus,
                                typeInfo.ResourcesConsumptionBonus != null && typeInfo.ResourcesConsumptionBonus.Value < 0 ? "00ff00" : "ff0000",
                                "forms-artifacts_bonuses_resourcesConsumption");
                }

                // The mining bonus splits into three resources, and each is added only when
                // nonzero. For example, Money 20, Uranium 0 and Titanite -5 give a green money
                // entry, no uranium entry and a red titanium entry.
                if (typeInfo.ResourcesMiningBonus != null)
                {
                    if (typeInfo.ResourcesMiningBonus.Money != 0)
                    {
                        ComposeDescription(ref desc,
                                    typeInfo.ResourcesMiningBonus.Money,
                                    typeInfo.ResourcesMiningBonus.Money > 0 ? "00ff00" : "ff0000",
                                    "forms-artifacts_bonuses_resourcesMiningBonus_money");
                    }

                    if (typeInfo.ResourcesMiningBonus.Uranium != 0)
                    {
                        ComposeDescription(ref desc,
                                    typeInfo.ResourcesMiningBonus.Uranium,
                                    typeInfo.ResourcesMiningBonus.Uranium > 0 ? "00ff00" : "ff0000",
                                    "forms-artifacts_bonuses_resourcesMiningBonus_uranium");
                    }

                    if (typeInfo.ResourcesMiningBonus.Titanite != 0)
                    {
                        ComposeDescription(ref desc,
                                    typeInfo.ResourcesMiningBonus.Titanite,
                                    typeInfo.ResourcesMiningBonus.Titanite > 0 ? "00ff00" : "ff0000",
                                    "forms-artifacts_bonuses_resourcesMiningBonus_titanium");
                    }
                }
            }
            
            return desc;
        }

        /// <summary>
        /// Wraps text in BB-style color tags: WrapByBBColor("+10%", "00ff00") gives
        /// "[00ff00]+10%[-]".
        /// </summary>
        public static string WrapByBBColor(string str, string color)
        {
            return "[" + color + "]" + str + "[-]";
        }
    }
}
