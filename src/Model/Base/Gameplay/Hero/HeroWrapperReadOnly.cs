/*
 * Read-only view of the hero that exposes its data with defaults, answers inventory, equipment,
 * skin and material questions, and produces stat effects from equipped items. Property getters
 * guard against missing HeroData and return null, 0 or HeroState.InSector. The lookup and
 * validation methods read HeroData and its sections directly. Equipment effects are built fresh on
 * each call and marked active from item durability, required level and hero state.
 * GetProducerUpdatedEvents lists the events after which those effects must be collected again.
 * Failed checks throw ClientLogicException with an error code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Hero
{
    public abstract class HeroWrapperReadOnly: IEntityEffectsProducer
    {



        /// <summary>
        /// Declared as the read-only base type, although the constructor stores a HeroSkillsWrapper
        /// in it.
        /// </summary>
        public HeroSkillsWrapperReadonly Skills;

        
        public readonly UserHeroData HeroData;

        public readonly UserEvent OnChanged = new UserEvent("Hero.OnChanged");
        public readonly UserEvent OnLevelChanged = new UserEvent("Hero.OnLevelChanged");
        public readonly UserEvent HeroSkinChanged = new UserEvent("Hero.HeroSkinChanged");
        public readonly UserEvent InventoryChanged = new UserEvent("Hero.InventoryChanged");
        public readonly UserEvent EquipmentChanged = new UserEvent("Hero.EquipmentChanged");
        public readonly UserEvent MaterialsChanged = new UserEvent("Hero.MaterialsChanged");
        public readonly UserEvent StatusChanged = new UserEvent("Hero.StatusChanged");
        public readonly UserEvent HeroEnergyChanged = new UserEvent("Hero.EnergyChanged");
        public readonly UserEvent HeroExperienceChanged = new UserEvent("Hero.ExperienceChanged");

        public readonly UserEvent CraftingFinished = new UserEvent("Hero.CraftingFinished");
        public readonly UserEvent CraftingOrderChanged = new UserEvent("Hero.CraftingOrderChanged");
        
        public readonly UserEvent<ResurrectHeroCmd.Output> HeroResurrectedWithLosses = new UserEvent<ResurrectHeroCmd.Output>("Hero.ResurrectedWithLosses");

        protected HeroWrapperReadOnly(global::Assets.Model.Base.Gameplay.Users.User user, UserWrapper wrapper)
        {
            // Skills is created before HeroData is read; the skill wrapper takes its own reference
            // to the skill data from the user.
            Skills = new HeroSkillsWrapper(user, wrapper);

            var userGameData = user.GameData.MustBeUpdatable();
            HeroData = userGameData.HeroData;
        }

        protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null when either the hero data or its inventory is missing.
        /// </summary>
        public List<HeroItemObject> HeroItems
        {
            get { return HeroData != null && HeroData.Inventory != null ? HeroData.Inventory.HeroItems : null; }
        }

        public HeroEquipment Equipment
        {
            get { return HeroData != null ? HeroData.Equipment : null; }
        }

        public HeroInventory Inventory
        {
            get { return HeroData != null ? HeroData.Inventory : null; }
        }

        public HeroMaterials CraftMaterials
        {
            get { return HeroData != null ? HeroData.CraftMaterials : null; }
        }

        public CraftOrder CurrentCraftOrder
        {
            get { return HeroData != null ? HeroData.CraftFactory.CurrentCraftOrder : null; }
        }

        public HeroState State
        {
            // With no hero data, the state defaults to InSector rather than null.
            get { return HeroData!= null ? HeroData.State : HeroState.InSector; }
        }

        public int Level
        {
            get
            {
                return HeroData != null ? HeroData.Level : 0;
            }
        }

        public double Energy
        {
            get
            {
                return HeroData != null ? HeroData.Energy : 0;
            }
        }

        public double Experience
        {
            get
            {
                return HeroData != null ? HeroData.Experience : 0;
            }
        }

        /// <summary>
        /// True exactly when the craft factory holds a current order.
        /// </summary>
        public bool CraftExists
        {
            get { return CurrentCraftOrder != null; }
        }

        /// <summary>
        /// Looks up level info by the current Level, so with no hero data it looks up level 0.
        /// </summary>
        public int SquadSize
        {
            get{ return StaticData.Current.HeroData.HeroLevelInfoByLevel[Level].SquadSize; }
        }

        /// <summary>
        /// The item must be found in exactly one of equipment and inventory. Finding it in both, or
        /// in neither, throws; otherwise the one found is returned.
        /// </summary>
        public HeroItemObject GetItemForRepairing(long itemObjectId)
        {
            var equipmentItem = Equipment.GetItemByObjectId(itemObjectId);
            var inventoryItem = Inventory.GetHeroItemByObjectId(itemObjectId);

            if (equipmentItem != null && inventoryItem != null)
            {
                throw new ClientLogicException(ErrorCode.Hero_EquipmentInventory_ItemFoundInBothEquipmentAndInventory,
                    "Item cannot be in equipment and inventory at the same time");
            }

            if (equipmentItem == null && inventoryItem == null)
            {
                throw new ClientLogicException(ErrorCode.Hero_EquipmentInventory_ItemNotFound, "Both inventory and equipment items cannot be null");
            }

            return (equipmentItem ?? inventoryItem);
        }

        /// <summary>
        /// Collects items from occupied slots in slot order. Slots are not checked for IsActive
        /// here, unlike in GetEquipmentEffects.
        /// </summary>
        public IEnumerable<HeroItemObject> GetEquipedItems()
        {
            var list = new List<HeroItemObject>();
            for (int i = 0, cnt = Equipment.EquipmentSlots.Count; i < cnt; i++)
            {
                if (Equipment.EquipmentSlots[i].Item != null)
                {
                    list.Add(Equipment.EquipmentSlots[i].Item);
                }
            }
            return list;
        }


		/// <summary>
		/// Falls back to skin id 1 when no skin has been chosen. HasSkinAlreadySelected tells these
		/// two cases apart.
		/// </summary>
		public int GetHeroSkinIdOrDefault()
        {
            return HeroData.Skins.CurrentSkinId ?? 1;
        }

        public bool HasSkinAlreadySelected()
        {
            return HeroData.Skins.CurrentSkinId != null;
        }

		public HeroSkinType GetHeroSkinType()
        {
            var id = GetHeroSkinIdOrDefault();
            return GetHeroSkinType(id);
        }

		public static HeroSkinType GetHeroSkinType(int heroSkinId)
        {
            return StaticData.Current.HeroData.HeroSkins.Find(s => s.Id == heroSkinId);
        }

        /// <summary>
        /// Searches equipped slots first, matching by item Id, then the inventory. Returns null if
        /// neither holds the item.
        /// </summary>
        public int? GetItemTypeIdByHeroItemId(long heroItemId)
        {
            var itemUI = Equipment.EquipmentSlots.Find(slot => slot.Item != null && slot.Item.Id == heroItemId);
            if (itemUI != null)
            {
                return itemUI.Item.TypeId;
            }

            var heroItemObject = Inventory.GetHeroItemByObjectId(heroItemId);

            if (heroItemObject != null)
            {
                return heroItemObject.TypeId;
            }

            return null;
        }

        public IEnumerable<EntityStatEffect> ProduceTroopEffects(EntityStatKindId stat, Common.SceneObjectTypes.SceneObjectType sot)
        {
            return GetEquipmentEffects(stat, sot);
        }

        public IEnumerable<EntityStatEffect> ProduceSectorEffects(EntityStatKindId stat)
        {
            return GetEquipmentEffects(stat);
        }

        public void GetProducerUpdatedEvents(out List<UserEvent> events, out List<UserEvent<SceneObject>> eventsSo)
        {
            // Equipment effects depend on equipped items, hero state and level, so each of these
            // events, and a skill change, tells consumers to collect effects again.
            events = new List<UserEvent>{ EquipmentChanged, StatusChanged, OnLevelChanged};
            eventsSo = new List<UserEvent<SceneObject>>{ Skills.OnChanged};
        }

        private IEnumerable<EntityStatEffect> GetEquipmentEffects(EntityStatKindId stat, Common.SceneObjectTypes.SceneObjectType sot = null)
        {
            // Returns null only when equipment or its slots are missing; otherwise returns a new
            // list, which may be empty.
            if (Equipment == null || Equipment.EquipmentSlots == null)
            {
                return null;
            }

            var result = new List<EntityStatEffect>();

            var slots = Equipment.EquipmentSlots;
            for (int i = 0, cnt = slots.Count; i < cnt; i++)
            {
                var slot = slots[i];

                // Missing slots, inactive slots and empty slots contribute nothing.
                if (slot == null || !slot.IsActive || slot.Item == null)
                {
                    continue;
                }

                // Effects come from the item type's grade entry at the item's current grade.
                var effects = slot.Item.Type.GradeInfos[(int) slot.Item.CurrentGrade].Effects;
                for (int j = 0, cnt2 = effects.Count; j < cnt2; j++)
                {
                    var effect = effects[j];


                    if (effect.Stat != stat)
                    {
                        continue;
                    }

                    // A null sot marks a sector-wide request, so troop type filtering is skipped.
                    if (sot != null && !effect.AffectsTroopType(sot.Id))
                    {
                        continue;
                    }

                    // Inactive effects are still added, with IsActive false. An item requiring
                    // hero level 10 on a level-8 hero, or one with durability 0, yields its
                    // effects marked inactive. IsActive and Source are written onto the effect
                    // objects held by the item type.
                    effect.IsActive = slot.Item.Durability > 0 &&
                                      slot.Item.Type.RequiredHeroLevel <= Level &&
                                      EntityEffectsManager.IsHeroStatActive(State, stat);

                    effect.Source = EffectSourceKindId.HeroItem;

                    result.Add(effect);
                }

            }

            return result;
        }

        public bool HasEnoughMaterials(int materialId, int currentGrade, int count = 1)
        {
            // A material type with no entry counts as not enough; otherwise currentGrade indexes
            // that material's per-grade counts directly.
            return HeroData.CraftMaterials.MaterialGradesByType.ContainsKey(materialId) &&
                   HeroData.CraftMaterials.MaterialGradesByType[materialId][currentGrade] >= count;
        }

        public void ValidateInventorySize(int itemTypeId)
        {
            // Unknown item types pass without any check.
            var itemType = StaticData.Current.HeroData.GetHeroItem(itemTypeId);

            if (itemType == null)
            {
                return;
            }

            var weaponsCount = 0;
            var otherItemsCount = 0;
            for (int i = 0, cnt = HeroData.Inventory.HeroItems.Count; i < cnt; i++)
            {
                if (HeroData.Inventory.HeroItems[i].Type.KindId == HeroItemKindId.Weapon)
                {
                    weaponsCount++;
                }
                else
                {
                    otherItemsCount++;
                }
            }

            // Weapons and other items have separate limits, each counted over the current
            // inventory. With WeaponsInventoryLimit 5 and five weapons held, adding a weapon
            // throws, while a non-weapon is checked only against ItemsInventoryLimit.
            if (itemType.KindId == HeroItemKindId.Weapon && weaponsCount >= HeroData.Inventory.WeaponsInventoryLimit)
            {
                throw new ClientLogicException(ErrorCode.Hero_Inventory_WeaponsStorageLimitReached, "Weapons inventory limit reached");
            }
            else if (itemType.KindId != HeroItemKindId.Weapon && otherItemsCount >= HeroData.Inventory.ItemsInventoryLimit)
            {
                throw new ClientLogicException(ErrorCode.Hero_Inventory_ItemsStorageLimitReached, "Items inventory limit reached");
            }
        }

        public bool CheckMaterialsExistenceForRecipe(Recipe recipe)
        {
            if (recipe == null)
            {
                return false;
            }

            var materialsSoFar = new List<int>();
            bool retVal = true;

            // The loop stops at the first requirement that fails, including a material with no
            // entry.
            for (var matIndex = 0; matIndex < recipe.RequiredMaterials.Count && retVal; matIndex++)
            {
                var requiredMaterialId = recipe.RequiredMaterials[matIndex];
                int[] materialsByGrade;
                CraftMaterials.MaterialGradesByType.TryGetValue(requiredMaterialId, out materialsByGrade);

                if (materialsByGrade == null)
                {
                    retVal = false;
                    break;
                }

                // Each requirement uses the total across all grades minus how often that material
                // appeared earlier in the recipe, so repeated ids need that many units. For recipe
                // [5, 5] with material 5 at grade counts {1, 0}, the first entry passes (1 - 0 >
                // 0) and the second fails (1 - 1 = 0).
                retVal = materialsByGrade.Sum(matCount => matCount) - materialsSoFar.Count(matId =>  matId == requiredMaterialId) > 0;
                
                materialsSoFar.Add(requiredMaterialId);
            }

            return retVal;
        }

        /// <summary>
        /// Pushes a localized notification and returns true when the hero is out of the sector;
        /// returns false otherwise.
        /// </summary>
        public bool ShowNotificationIfHeroOutOfSector()
        {
            if (HeroData.State == HeroState.OutOfSector)
            {
                AppModel.Notifications.Push("notification-heroForm_cantDoActionOutOfSector", NotificationGroupId.None);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern for a dead hero, with its own notification key.
        /// </summary>
        public bool ShowNotificationIfHeroDead()
        {
            if (HeroData.State == HeroState.Dead)
            {
                AppModel.Notifications.Push("notification-cantMoveThereHeroIdDead", NotificationGroupId.None);
                return true;
            }
            return false;
        }
    }
}
