/*
 * Builds display entries for rewards. Each Set method records the kind and type id through
 * SetKind, fills the name, description, icon or icon URL as far as its source provides them, and
 * formats the amount through SetCount. The two static builders turn a whole prize, or a map of
 * quest points, into a list of entries, in a fixed order for prizes, and can hide every count at
 * the end.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Controls
{
    /// <summary>
    /// One reward entry: its kind (TrophyHelper.Types), name, icon and amount. Each Set method
    /// fills the entry for one kind of reward and returns this for chaining.
    /// </summary>
    public class TrophyItemContext : SimpleContext
    {
        public readonly IntProperty TrophyType = new IntProperty();
        /// <summary>
        /// Troop, item or material type id; 0 for resources and points.
        /// </summary>
        public readonly IntProperty TypeId = new IntProperty();
        /// <summary>
        /// Only SetMaterial sets a grade.
        /// </summary>
        public readonly IntProperty Grade = new IntProperty();
        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty Description = new StringProperty();
        public readonly StringProperty Icon = new StringProperty();
        /// <summary>
        /// Items, materials and global event trophies set IconUrl; troops, crystals, resources and
        /// quest bonuses set Icon; points and silver set neither.
        /// </summary>
        public readonly StringProperty IconUrl = new StringProperty();
        public readonly StringProperty Count = new StringProperty();
        /// <summary>
        /// Starts true; every Set method writes it again through SetCount, and only SetCrystalItem
        /// can pass false.
        /// </summary>
        public readonly BoolProperty ShowCount = new BoolProperty(true);

        public TrophyItemContext SetPointsItem(TrophyHelper.Types type, long points)
        {
            SetKind(type, 0);
            // Hero experience gets its own label; every other type passed here shows as plain
            // experience.
            Name.Set(type == TrophyHelper.Types.HeroExperience
                ? Localizer.Instance.Localize("popups-hero_enrgExpBoost_heroExperience")
                : Localizer.Instance.Localize("forms-common_experience"));
            SetCount(points, true);
            return this;
        }

        public TrophyItemContext SetTroopItem(TroopsTypeId troopType, long count)
        {
            SetKind(TrophyHelper.Types.Troops, (int) troopType);
            var objectType = StaticData.GetObjectType((int) troopType);
            // An unknown troop type leaves name and icon unset but still shows the count.
            if (objectType != null)
            {
                Name.Set(objectType.Name);
                Icon.Set(objectType.IconName);
            }
            SetCount(count, true);
            return this;
        }

        public TrophyItemContext SetCrystalItem(double amount, bool showCount = true)
        {
            SetKind(TrophyHelper.Types.Crystals, 0);
            Name.Set(Localizer.Instance.Localize("forms-common_crystalls"));
            Icon.Set(ResourceTypeId.GoldMoney.GetIconName());
            SetCount(amount, showCount);
            return this;
        }

        public TrophyItemContext SetSilverItem(double amount)
        {
            SetKind(TrophyHelper.Types.Silver, 0);
            Name.Set(Localizer.Instance.Localize("forms-common_silver"));
            SetCount(amount, true);
            return this;
        }

        /// <summary>
        /// Several resources make one entry: the name lists each positive resource with its
        /// amount, and the icon is that of the main resource.
        /// </summary>
        public TrophyItemContext SetResourceItem(Resources resources)
        {
            SetKind(TrophyHelper.Types.Resources, 0);
            // The format leaves a space after each name and amount pair; Trim drops the last one.
            Name.Set(resources.ToFormatStr("{0}: {1} ").Trim());
            Icon.Set(resources.ToResourcesType().GetIconName());
            // The count shows resources.Capacity() rather than any single resource's amount.
            SetCount(resources.Capacity(), true);
            return this;
        }

        public TrophyItemContext SetItem(ItemType itemType, int count)
        {
            SetKind(TrophyHelper.Types.Item, itemType.Id);
            Name.Set(itemType.GraphicsInfo.Name);
            IconUrl.Set(itemType.GraphicsInfo.IconUrl);
            SetCount(count, true);
            return this;
        }

        public TrophyItemContext SetMaterial(int materialTypeId, ItemGradeId grade, int count)
        {
            SetKind(TrophyHelper.Types.Material, materialTypeId);
            Grade.Set((int) grade);
            // An unknown material type keeps only the kind, grade and count.
            var materialType = StaticData.Current.HeroData.GetCraftMaterialType(materialTypeId);
            if (materialType != null)
            {
                Name.Set(materialType.Name);
                IconUrl.Set(materialType.Url);
            }
            SetCount(count, true);
            return this;
        }

        /// <summary>
        /// A global mission reward; the amount is the content count scaled by its multiplier.
        /// </summary>
        public TrophyItemContext SetQuestBonus(GlobalMissionBonusContent bonus)
        {
            // The first part present decides the kind, checked in the order resources, troops,
            // item, positive experience; with none of them the entry is a global quest bonus. Only
            // an item gives a non-zero type id.
            SetKind(bonus.Resources != null ? TrophyHelper.Types.Resources
                : bonus.Troops != null ? TrophyHelper.Types.Troops
                : bonus.Item != null ? TrophyHelper.Types.Item
                : bonus.Experience > 0 ? TrophyHelper.Types.Experience
                : TrophyHelper.Types.GlobalQuestBonus, bonus.Item != null ? bonus.Item.Id : 0);
            Name.Set(bonus.Name);
            Icon.Set(bonus.Icon);
            // A zero or negative multiplier falls back to the plain count.
            SetCount(bonus.Multiplier > 0 ? bonus.MultipliedCount : bonus.Count, true);
            return this;
        }

        /// <summary>
        /// The points the user has gathered in a global mission, shown with the mission's bonus
        /// name and icon.
        /// </summary>
        public TrophyItemContext SetGlobalEventTrophy(UserReadContext user, int questPrototypeId, long points)
        {
            SetKind(TrophyHelper.Types.GlobalQuestBonus, questPrototypeId);
            var quest = user.Quests.GetByPrototype(questPrototypeId);
            // If the user has no quest for that prototype, only the kind and points are set.
            if (quest != null)
            {
                Name.Set(quest.GlobalMissionBonusName);
                Description.Set(quest.GlobalMissionBonusDescription);
                IconUrl.Set(quest.GlobalMissionBonusIconUrl);
            }
            SetCount(points, true);
            return this;
        }

        /// <summary>
        /// One entry per reward in the prize: experience, troops, crystals, other resources,
        /// items, materials and hero experience.
        /// </summary>
        public static List<TrophyItemContext> GetTrophiesContextsFromUserPrize(UserPrize prize, bool hideCounts)
        {
            var result = new List<TrophyItemContext>();
            // A null prize gives an empty list rather than null, so callers can loop over the
            // result directly.
            if (prize == null)
                return result;

            // Entries are added in a fixed order: experience, troops, crystals, the combined other
            // resources, silver, items, materials, hero experience.
            if (prize.Experience > 0)
                result.Add(new TrophyItemContext().SetPointsItem(TrophyHelper.Types.Experience, prize.Experience));

            if (prize.Troops != null)
                result.AddRange(prize.Troops.CountByType.Select(troop => new TrophyItemContext().SetTroopItem((TroopsTypeId) troop.Key, troop.Value)));

            if (prize.Resources != null)
            {
                // Amounts at or below 0.0001 get no entry, so a crystal amount of 0.00005 is not
                // shown.
                if (prize.Resources.GoldMoney > 0.0001)
                    result.Add(new TrophyItemContext().SetCrystalItem(prize.Resources.GoldMoney));

                // Uranium, titanite and money share one entry, made when any of them passes the
                // threshold.
                if (prize.Resources.Uranium > 0.0001 || prize.Resources.Titanite > 0.0001 || prize.Resources.Money > 0.0001)
                {
                    var otherResources = prize.Resources.Clone();
                    // Crystals and silver are zeroed here so the combined entry does not count
                    // them again; each has its own entry.
                    otherResources.GoldMoney = 0;
                    otherResources.Silver = 0;
                    result.Add(new TrophyItemContext().SetResourceItem(otherResources));
                }

                if (prize.Resources.Silver > 0.0001)
                    result.Add(new TrophyItemContext().SetSilverItem(prize.Resources.Silver));
            }

            if (prize.Items != null)
            {
                foreach (var item in prize.Items)
                {
                    // Item ids without a known item type are skipped.
                    var itemType = StaticData.Current.GetItemType(item.Key);
                    if (itemType != null)
                        result.Add(new TrophyItemContext().SetItem(itemType, item.Value));
                }
            }

            if (prize.MaterialsCountByGradesAndType != null)
            {
                foreach (var pair in prize.MaterialsCountByGradesAndType)
                {
                    // The array index is the grade: a value of {0, 3} for material 7 gives one
                    // entry of 3 at grade 1, and zero counts are skipped.
                    for (var grade = 0; grade < pair.Value.Length; grade++)
                    {
                        if (pair.Value[grade] > 0)
                            result.Add(new TrophyItemContext().SetMaterial(pair.Key, (ItemGradeId) grade, pair.Value[grade]));
                    }
                }
            }

            if (prize.HeroExperience > 0)
                result.Add(new TrophyItemContext().SetPointsItem(TrophyHelper.Types.HeroExperience, prize.HeroExperience));

            // The counts stay formatted; only ShowCount is turned off.
            if (hideCounts)
            {
                foreach (var trophy in result)
                    trophy.ShowCount.Set(false);
            }

            return result;
        }

        /// <summary>
        /// One global mission entry per quest prototype id, with the points given for it.
        /// </summary>
        public static List<TrophyItemContext> GetTrophiesContextsFromQuestBonuses(Dictionary<int, long> pointsByQuestPrototypeId)
        {
            var result = new List<TrophyItemContext>();
            // Likewise, null input gives an empty list.
            if (pointsByQuestPrototypeId == null)
                return result;

            // One read scope serves every entry, and each entry looks up its quest in it.
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                foreach (var pair in pointsByQuestPrototypeId)
                    result.Add(new TrophyItemContext().SetGlobalEventTrophy(user, pair.Key, pair.Value));
            }

            return result;
        }

        private void SetKind(TrophyHelper.Types type, int typeId)
        {
            TrophyType.Set((int) type);
            TypeId.Set(typeId);
        }

        /// <summary>
        /// The amount is formatted by Resources.ToShortValueStr; integer counts are widened to
        /// double on the way in.
        /// </summary>
        private void SetCount(double count, bool showCount)
        {
            Count.Set(Resources.ToShortValueStr(count));
            ShowCount.Set(showCount);
        }
    }
}
