/*
 * Builds the list of things a building level unlocks: dependent buildings, technologies and troops
 * taken from static data. Set fetches them and trims or filters the list by mode. It then either
 * shows the objects or replaces them with one localized line naming the unlocked technology level;
 * the line is used when there are too many objects and a technology depends on this exact building
 * level. DependentObjExistance reports whether either form of output holds anything, and other
 * contexts read it when choosing a description layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.Runtime.Library.Extensions;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    public class BuildingDependentObjContext : SimpleContext
    {
        private const int MaxDependentTechCount = 5;

        public readonly Collection<RelatedObjItemContext> DependentObjList = new Collection<RelatedObjItemContext>();
        public readonly StringProperty TechUnlockText = new StringProperty();

        public BuildingDependentObjContext()
        {
        }

        public bool DependentObjExistance
        {
            get
            {
                // True when the list has entries or the tech text is non-empty, so an empty string
                // counts as nothing to show.
                return this.DependentObjList.Count != 0 || !string.IsNullOrEmpty(this.TechUnlockText.Value);
            }
        }

        public void SetFake(bool isMilitary)
        {
            // Fills the list with placeholder entries: five for a military building, one
            // otherwise.
            this.DependentObjList.SetFake(isMilitary ? 5 : 1);
        }

        public void Set(SceneObjectType sot, int level, DependentObjectsType type)
        {
            IEnumerable<SceneObjectType> e = GetDependent(sot, level);
            // Shortened mode keeps only the first object and applies no filter. Other modes keep
            // every object except troop types whose id marks them as gold.
            List<SceneObjectType> objectList = (type == DependentObjectsType.Shortened) ? e.Take(1).ToList() : e.Where(sott => !((TroopsTypeId)sott.Id).IsGold()).ToList();
            int promotingTechLevel = UnlocksTech(sot, level, objectList);
            // The list is shown when it has five or fewer items or no technology is tied to this
            // level. For example, seven objects plus a technology whose third level needs this
            // building at this level produce the text with level 3 instead.
            if (objectList.Count <= 5 || promotingTechLevel == -1)
            {
                this.DependentObjList.Set(objectList);
                this.TechUnlockText.Set(string.Empty);
            }
            else
            {
                this.TechUnlockText.Set(Localizer.Instance.Localize("forms-formBuildingInfo_unlocks_tech", (object)promotingTechLevel));
            }
        }

        private static IEnumerable<SceneObjectType> GetDependent(SceneObjectType sot, int level)
        {
            // Buildings and technologies come first in the sequence, troops after them.
            return Assets.Model.Base.Gameplay.Static.StaticData.GetDependentBuildingsAndTech(sot, level).Concat(Assets.Model.Base.Gameplay.Static.StaticData.GetDependentTroops(sot, level));
        }

        /// <summary>
        /// Returns the highest technology level (index plus one) whose requirements name this
        /// building type at exactly this level, or -1 if none does; non-technology objects are
        /// skipped.
        /// </summary>
        private static int UnlocksTech(SceneObjectType sot, int level, List<SceneObjectType> dependentObjects)
        {
            int unlockedTechLevel = -1;
            foreach (SceneObjectType objectType in dependentObjects)
            {
                if (objectType.IsTechnology)
                {
                    for (int levelIndex = 0; levelIndex < objectType.SaleableInfo.LevelInfos.Length; ++levelIndex)
                    {
                        SaleableLevelInfo levelInfo = objectType.SaleableInfo.LevelInfos[levelIndex];
                        for (int requirementIndex = 0; requirementIndex < levelInfo.RequiredObjects.Length; ++requirementIndex)
                        {
                            RequiredObject requiredObject = levelInfo.RequiredObjects[requirementIndex];
                            if (requiredObject.TypeId == sot.Id && requiredObject.Level == level)
                                unlockedTechLevel = Mathf.Max(unlockedTechLevel, levelIndex + 1);
                        }
                    }
                }
            }
            return unlockedTechLevel;
        }

        public enum DependentObjectsType
        {
            Shortened,
            Total,
        }
    }
}
