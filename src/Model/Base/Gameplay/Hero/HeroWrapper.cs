using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
// ReSharper disable ImplicitlyCapturedClosure
namespace Assets.Model.Base.Gameplay.Hero
{
    /// <summary>
    /// Mutable face of the hero model: each edit writes HeroData and then enqueues the matching
    /// change event, so listeners only see state that is already updated.
    /// </summary>
    public class HeroWrapper : HeroWrapperReadOnly
    {
        public HeroWrapper(User user, UserWrapper wrapper) : base(user, wrapper)
        {
        }

        // PROPERTIES --------------- -

        #region Properties

        public void Initialize(UserWrapper wrapper)
        {
            // Reschedules the energy-full alert from the stored energy, so a fresh session drops
            // any alert left from before.
            ResetEnergyNotification(wrapper.EntityEffects);
        }

        public new CraftOrder CurrentCraftOrder
        {
            get { return base.CurrentCraftOrder; }
            // The getter reads through the base class while the setter writes
            // HeroData.CraftFactory, so a new order is visible to both at once.
            set { HeroData.CraftFactory.CurrentCraftOrder = value; }
        }

        public new HeroSkillsWrapper Skills { get { return (HeroSkillsWrapper) base.Skills; } }

        #endregion

        // USER EDIT --------------- -

        #region User edit

        public void ChangeHeroSkin(int newSkinId)
        {
            HeroData.Skins.CurrentSkinId = newSkinId;
            HeroSkinChanged.Enqueue();
        }

        public void AddInventoryItem(HeroItemObject item, bool incrementSortingId = true)
        {
            // Pass false to keep an item's existing SortingId; otherwise NextSortingId advances by
            // one per item added.
            if (incrementSortingId)
                item.SortingId = HeroData.Inventory.NextSortingId++;

            Inventory.PutHeroItem(item);

            InventoryChanged.Enqueue();
        }

        public void RemoveInventoryItem(HeroItemObject item)
        {
            Inventory.RemoveHeroItem(item);
            InventoryChanged.Enqueue();
        }

        public void ClearInventory()
        {
            Inventory.HeroItems.Clear();
            InventoryChanged.Enqueue();
        }

        public void AddEquipmentItem(int slotId, HeroItemObject itemObj)
        {
            Equipment.PutItem(slotId, itemObj);
            EquipmentChanged.Enqueue();
        }

        public void RemoveEquipmentItem(int slotId)
        {
            Equipment.RemoveItem(slotId);
            EquipmentChanged.Enqueue();
        }

        /// <summary>
        /// The sum is clamped by SetEnergy, so adding past capacity just fills to the cap.
        /// </summary>
        public void AddEnergy(double value, EntityEffectsManager entityEffects, bool resetNotification = true)
        {
            SetEnergy(HeroData.Energy + value, entityEffects, resetNotification);
        }

        public void SetEnergy(double value, EntityEffectsManager entityEffects, bool resetNotification = true)
        {
            HeroData.Energy = value;

            // Capacity comes from the effects manager, not the level table, so active effects can
            // raise or lower the cap.
            var currentMaxEnergy = entityEffects.HeroGetCharacteristic(EntityStatKindId.HeroEnergyCapacityLimit);
            if (HeroData.Energy > currentMaxEnergy)
                HeroData.Energy = currentMaxEnergy;

            // Callers that set energy many times in a row can pass false and reschedule the alert
            // once at the end.
            if (resetNotification) ResetEnergyNotification(entityEffects);
            HeroEnergyChanged.Enqueue();
        }

        public void ChangeExperience(int value, EntityEffectsManager entityEffects)
        {
            HeroData.Experience += value;
            // No level-up is tried once the hero is at the last row of the level table, so
            // experience keeps growing without bound there.
            if (HeroData.Level + 1 < StaticData.Current.HeroData.HeroLevelInfoByLevel.Count)
            {
                // A single large gain can cross several thresholds; the loop applies each level in
                // turn, re-reading the last row and the threshold from the new Level.
                while (HeroData.Level + 1 < StaticData.Current.HeroData.HeroLevelInfoByLevel.Count
                       && HeroData.Experience >= StaticData.Current.HeroData.HeroLevelInfoByLevel[Level].ExperiencePointsTotal)
                {
                    ChangeLevel(1, entityEffects);
                }
            }
            HeroExperienceChanged.Enqueue();
            OnChanged.Enqueue();
        }

        private void ChangeLevel(int value, EntityEffectsManager entityEffects)
        {
            HeroData.Level += value;
            // Passes the level before the change so skill points are granted for the gap between
            // old and new level.
            Skills.UpdateSkillPoints(HeroData.Level - value);

            // Capacity depends on level, so it is recached before refilling energy; without it the
            // refill would use the old cap.
            entityEffects.Recache(EntityStatKindId.HeroEnergyCapacityLimit);
            var currentMaxEnergy = entityEffects.HeroGetCharacteristic(EntityStatKindId.HeroEnergyCapacityLimit);
            // A level-up always refills energy to full, even if it was above or below the new cap.
            HeroData.Energy = currentMaxEnergy;
            OnLevelChanged.Enqueue();
            OnChanged.Enqueue();
        }

        private void ResetEnergyNotification(EntityEffectsManager entityEffects)
        {
            // The pending alert is cancelled first, so a full hero ends up with no alert at all.
            AppModel.LocalNotifications.CancelHeroEnergyRestoration();

            var maxEnergy = entityEffects.HeroGetCharacteristic(EntityStatKindId.HeroEnergyCapacityLimit);
            if (HeroData.Energy >= maxEnergy)
                return;

            var hli = StaticData.Current.HeroData.GetHeroLevelInfo(HeroData.Level);
            // Regen per hour scaled by percent bonus: 10 per hour with a 50 bonus gives 10 * 1.5 =
            // 15 per hour.
            var energyGain = hli.EnergyRegenerationValue *
                (1 + entityEffects.GetSectorStat(EntityStatKindId.HeroEnergyRegeneration).BonusValueActiveEffects / 100.0);

            var energyDelta = maxEnergy - HeroData.Energy;
            // Missing energy over hourly gain gives hours to full: 30 missing at 15 per hour
            // schedules the alert 2 hours from now.
            var timeToEnd = TimeSpan.FromHours(energyDelta / energyGain);
            var endTime = DateTime.UtcNow + timeToEnd;
            AppModel.LocalNotifications.ScheduleHeroEnergyRestoration(endTime);
        }

        public void AddMaterial(int typeId, int grade, int count)
        {
            // The first material of a type creates a zeroed array with one slot per grade; grade
            // must be below GradesCount.
            if (!HeroData.CraftMaterials.MaterialGradesByType.ContainsKey(typeId))
                HeroData.CraftMaterials.MaterialGradesByType.Add(typeId, new int[StaticHeroData.GradesCount]);

            HeroData.CraftMaterials.MaterialGradesByType[typeId][grade] += count;
            MaterialsChanged.Enqueue();
            OnChanged.Enqueue();
        }

        public void AddMaterials(Dictionary<int, List<int>> materialGradesByType)
        {
            foreach (var grades in materialGradesByType)
            {
                foreach (var m in grades.Value)
                {
                    if (!HeroData.CraftMaterials.MaterialGradesByType.ContainsKey(grades.Key))
                        HeroData.CraftMaterials.MaterialGradesByType.Add(grades.Key, new int[StaticHeroData.GradesCount]);
                    // Each list entry is a grade index, and every occurrence adds one unit, so a
                    // grade listed twice adds two.
                    HeroData.CraftMaterials.MaterialGradesByType[grades.Key][m]++;
                }
            }
            MaterialsChanged.Enqueue();
            OnChanged.Enqueue();
        }

        public void RemoveMaterial(int typeId, int grade, int count)
        {
            HeroData.CraftMaterials.MaterialGradesByType[typeId][grade] -= count;
            // A type whose grades all reach zero is dropped, so the dictionary holds only types
            // the hero owns.
            if (HeroData.CraftMaterials.MaterialGradesByType[typeId].All(mCount => mCount == 0))
                HeroData.CraftMaterials.MaterialGradesByType.Remove(typeId);

            MaterialsChanged.Enqueue();
            OnChanged.Enqueue();
        }

        public void RemoveMaterials(Dictionary<int, List<int>> materialGradesByType)
        {
            foreach (var grades in materialGradesByType)
            {
                foreach (var m in grades.Value)
                {
                    HeroData.CraftMaterials.MaterialGradesByType[grades.Key][m]--;
                    // The empty check runs after each decrement, and the type is removed as soon
                    // as it empties; a further entry for that type would then miss its key.
                    if (HeroData.CraftMaterials.MaterialGradesByType[grades.Key].All(mCount => mCount == 0))
                        HeroData.CraftMaterials.MaterialGradesByType.Remove(grades.Key);
                }
            }
            MaterialsChanged.Enqueue();
            OnChanged.Enqueue();
        }

        public void NotifyCraftFinish()
        {
            CraftingFinished.Enqueue();
            CreateFinishCraftNotification();
        }

        public void AddCraftOrder(CraftOrder order)
        {
            // The order goes through the property setter, so HeroData holds it before the finish
            // alert is scheduled.
            CurrentCraftOrder = order;

            var item = GetCraftItem();

            if (item != null)
            {
                // A missing finish time schedules for DateTime's default value.
                AppModel.LocalNotifications.ScheduleCraft(item.Id, CurrentCraftOrder.ConstructionFinishTime.GetValueOrDefault());
            }
        }

        public void RemoveCraftOrder()
        {
            CurrentCraftOrder = null;
            CraftingOrderChanged.Enqueue();
        }

        void CreateFinishCraftNotification()
        {
            var item = GetCraftItem();
            if (item != null)
            {
                // Cancels the scheduled alert for this item, then shows a localized in-game
                // message that opens the crafting order tab.
                AppModel.LocalNotifications.CancelCraft(GetCraftItem().Id);
                AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("notification-craft_finished", item.Name), NotificationGroupId.None, NotificationTransitionType.HeroCraftingOrderTab);
            }
        }

        public HeroItemType GetCraftItem()
        {
            // Requires a current order; the null checks only help if the lookups return null for
            // unknown ids.
            var recipe = StaticData.Current.HeroData.RecipeById[CurrentCraftOrder.RecipeId];
            if (recipe != null)
            {
                var item = StaticData.Current.HeroData.HeroItemById[recipe.ApplicableToItemId];
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }

        public void ResurrectHeroByGold()
        {
            ChangeStatus(HeroState.InSector);
        }

        public void ChangeStatus(HeroState value)
        {
            HeroData.State = value;
            StatusChanged.Enqueue();
            OnChanged.Enqueue();
        }

        #endregion
    }
}
