/*
 * Manages a user's item inventory, the list of active timed items, and the game-state changes that
 * using an item causes. Inventory edits go to GameData.ItemsData and then raise ItemsChanged plus
 * an ItemsAdded or ItemsRemoved event that carries the affected kind ids. ActivateItem dispatches
 * on the item kind to a handler and returns an ItemActivationState recording what was actually
 * granted. UndoActivateItem reads that same state to take the grant back. Timed effects become
 * active items only when the command output carries server start and finish times; otherwise only
 * the instant part of an effect is applied.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Commands;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users;
using UnityEngine;

#endregion

namespace Assets.Model.Base.Gameplay.Items {
    public class ItemsWrapper : ItemsWrapperReadOnly {
        public ItemsWrapper(User user, UserWrapper wrapper)
            : base(user, wrapper) {}

        /// <summary>
        /// Stores the count in GameData.ItemsData, then raises ItemsChanged and an ItemsAdded event
        /// whose list holds the kind of the stored item, taken from the object the data layer
        /// returns.
        /// </summary>
        public void AddItem(int typeId, int count = 1) {
            var item = GameData.ItemsData.AddItem(typeId, count);
            ItemsChanged.Enqueue();
            ItemsAdded.Enqueue(new List<ItemKindId> {item.Type.KindId});
        }

        public void AddItem(ItemObject item) {
            GameData.ItemsData.AddItem(item);
            ItemsChanged.Enqueue();
            ItemsAdded.Enqueue(new List<ItemKindId> {item.Type.KindId});
        }

        /// <summary>
        /// Adds every item first and raises each event only once for the whole batch. The
        /// ItemsAdded list has one kind id per item, so a repeated kind appears repeatedly, and an
        /// empty list still raises both events.
        /// </summary>
        public void AddItems(List<ItemObject> items) {
            foreach (var item in items) {
                GameData.ItemsData.AddItem(item);
            }
            ItemsChanged.Enqueue();
            ItemsAdded.Enqueue(items.ConvertAll(i => i.Type.KindId));
        }

        /// <summary>
        /// The kind is looked up in static item data by type id, because no removed item object is
        /// available here.
        /// </summary>
        public void RemoveItem(int typeId, int count = 1) {
            GameData.ItemsData.RemoveItem(typeId, count);
            var itemKindId = StaticData.Current.ItemsData.GetItemType(typeId).KindId;

            ItemsChanged.Enqueue();
            ItemsRemoved.Enqueue(new List<ItemKindId> { itemKindId });
        }

        /// <summary>
        /// Like AddItems, removes each item and then raises one ItemsChanged and one ItemsRemoved
        /// carrying one kind id per item.
        /// </summary>
        public void RemoveItems(List<ItemObject> items) {
            foreach (var item in items) {
                GameData.ItemsData.RemoveItem(item);
            }
            ItemsChanged.Enqueue();
            ItemsRemoved.Enqueue(items.ConvertAll(i => i.Type.KindId));
        }

        /// <summary>
        /// Clearing similar effects first makes a newly activated effect replace, rather than stack
        /// with, an active item of the same effect type or a stat effect on the same stat.
        /// </summary>
        public void AddActiveItem(ItemObject item) {
            RemoveSimilarEffects(item.Type);
            ActiveItems.Add(item);
            ActiveItemsChanged.Enqueue();
        }

        /// <summary>
        /// Compares each active item's Id with the given type id and removes only the first match;
        /// returns null and raises nothing when no active item matches.
        /// </summary>
        public ItemObject RemoveActiveItem(int itemTypeId) {
            var item = ActiveItems.FirstOrDefault(i => i.Id == itemTypeId);
            if (item != null) {
                ActiveItems.Remove(item);
                ActiveItemsChanged.Enqueue();
            }
            return item;
        }

        /// <summary>
        /// Removes every active item with this effect type but returns only the first one found, so
        /// with two matches the caller gets one of them back; nothing is raised when none match.
        /// </summary>
        public ItemObject RemoveItemEffect(ItemEffectTypeId effectId) {
            var item = ActiveItems.FirstOrDefault(i => i.Type.EffectTypeId == effectId);
            if (item != null) {
                ActiveItems.RemoveAll(i => i.Type.EffectTypeId == effectId);
                ActiveItemsChanged.Enqueue();
                return item;
            }
            return null;
        }

        /// <summary>
        /// Stat effects are treated separately because several may stay active as long as their
        /// stats differ. Every other type removes all active items with the same effect type, and a
        /// missing effect type counts as the enum's default value.
        /// </summary>
        public void RemoveSimilarEffects(ItemType type) {
            if (type.KindId != ItemKindId.ItemEffect || type.EffectTypeId != ItemEffectTypeId.StatEffect) {
                RemoveItemEffect(type.EffectTypeId.GetValueOrDefault());
                return;
            }
            if (ActiveItems == null) return;

            // An active stat effect is removed when any of its stats also appears in the new
            // type's stat effects; for example, one on stats A and B goes for a new effect on B,
            // while one on C alone stays.
            ActiveItems.RemoveAll(i =>
                i.Type.KindId == ItemKindId.ItemEffect &&
                    i.Type.EffectTypeId == ItemEffectTypeId.StatEffect &&
                    i.Type.StatEffects.Any(e => type.StatEffects.Any(re => re.Stat == e.Stat)));
        }

        /// <summary>
        /// Returns null for a null type, and otherwise a fresh state even when the kind has no
        /// handler here. The caller keeps the state, because UndoActivateItem reverses only what
        /// was recorded in it. The optional dto carries server results that timed effects and
        /// technology items need.
        /// </summary>
        public ItemActivationState ActivateItem(ItemType item, ActivateItemCmd.Output dto = null) {
            if (item == null) return null;

            var state = new ItemActivationState(item);

            switch (item.KindId) {
                case ItemKindId.Resources:
                    ActivateItemResources(item, state);
                    break;
                case ItemKindId.Troops:
                    ActivateItemTroops(item);
                    break;
                case ItemKindId.ConstructionWorker:
                    ActivateItemConstructionWorker(item, state);
                    break;
                case ItemKindId.Artifact:
                    ActivateItemArtifact(item, state);
                    break;
                case ItemKindId.Skin:
                    ActivateItemSkin(item);
                    break;

                // Each pack kind grants a fixed item type, with the count defaulting to one when
                // the pack field is unset; the matching undo cases remove that same count.
                case ItemKindId.ConstructionItemPack:
                    User.Items.AddItem(
                        new ItemObject((int)ItemTypeId.ConstractionItem,
                            item.ConstructionItemPack.GetValueOrDefault(1)));
                    break;

                case ItemKindId.UnitUpgradeItemPack:
                    User.Items.AddItem(
                        new ItemObject((int)ItemTypeId.UnitUpgradeItem,
                            item.UnitUpgradeItemPack.GetValueOrDefault(1)));
                    break;

                case ItemKindId.TechResearchItemPack:
                    User.Items.AddItem(
                        new ItemObject((int)ItemTypeId.TechResearchItem,
                            item.TechResearchItemPack.GetValueOrDefault(1)));
                    break;

                case ItemKindId.ItemEffect:
                    User.Items.ActivateItemEffect(item, dto);
                    break;

                case ItemKindId.HeroEnergy:
                    // Missing energy or experience values are applied as zero.
                    User.Hero.AddEnergy((double) (item.HeroEnergy ?? 0), User.EntityEffects, true);
                    break;

                case ItemKindId.HeroExperience:
                    User.Hero.ChangeExperience(item.HeroExperience ?? 0, User.EntityEffects);
                    break;

                case ItemKindId.Technology:
                case ItemKindId.RandomTechnology:
                    ActivateTechology(item, state, dto);
                    break;
            }

            return state;
        }

        /// <summary>
        /// Nothing happens without an artifact id. The added artifact id and the artifact handed
        /// back through the out parameter are both kept so UndoActivateItemArtifact can restore
        /// them.
        /// </summary>
        private void ActivateItemArtifact(ItemType type, ItemActivationState state) {
            if (type.ArtifactId == null) return;
            state.AddedArtifactId = User.Artifact.AddArtifact(StaticData.GetObjectType(type.ArtifactId.Value),
                out state.DeletedArtifact);
        }

        /// <summary>
        /// Free storage is the limit minus current holdings, computed on a clone so the limit
        /// itself isn't changed, and then bounded by the item's resources. The same bounded amount
        /// is added and recorded, so undo subtracts what was really credited rather than the item's
        /// full amount.
        /// </summary>
        private void ActivateItemResources(ItemType item, ItemActivationState state) {
            var availableStorage = User.Resources.ResourcesLimit.Clone().Substract(User.Resources.Raw);
            availableStorage.ThresholdMax(item.Resources);
            state.AddedResources = availableStorage;

            User.Resources.Add(availableStorage);
        }

        /// <summary>
        /// The troops go into the user's bunker unit, which is created if missing, and the unit
        /// change event is raised. No amount is recorded, because undo removes the item's own troop
        /// list.
        /// </summary>
        private void ActivateItemTroops(ItemType item) {
            var fromBunker = User.Units.FindOrCreateInBunkerUnit();
            fromBunker.MergeTroopsPayload(item.Troops);
            User.Units.OnUnitStateChanged.Enqueue(fromBunker);
        }

        private void ActivateItemConstructionWorker(ItemType item, ItemActivationState state) {
            var count = item.ConstructionWorkers ?? 0;
            // The cap is one more than the number of extra worker prices. For example, three
            // prices allow at most four workers, and two workers plus five from an item give four.
            // The workers added are stored in the state so undo takes away only those.
            var maxWorkersCount = StaticData.Current.ConstructionData.ExtraWorkerPrices.Length + 1;
            if (count > 0 && ConstructionData.ConstructionWorkersCount < maxWorkersCount) {
                var result = count + ConstructionData.ConstructionWorkersCount;
                state.AddedConstructionWorkers = Math.Min(result, maxWorkersCount) - ConstructionData.ConstructionWorkersCount;
                ConstructionData.ConstructionWorkersCount += state.AddedConstructionWorkers;
            }
            // Worker state is refreshed even when nothing was added, as at the cap or for a zero
            // count.
            User.Workers.Update();
        }

        /// <summary>
        /// Skin data is created on first use. The skin id, or zero when the item has none, is
        /// appended without checking whether it is already listed.
        /// </summary>
        private void ActivateItemSkin(ItemType item) {
            if (User.Sector.SkinData == null) {
                User.Sector.SkinData = new UserCitySkinData {PurchasedSkinTypeIds = new List<int>()};
            }
            User.Sector.SkinData.PurchasedSkinTypeIds.Add(item.SkinId.GetValueOrDefault());
        }

        /// <summary>
        /// Keeps a per-day use counter: when the last use fell on an earlier UTC date, the counter
        /// restarts at zero before this use is counted, so two uses yesterday and one today leave
        /// it at one. The extra raids are then added through the robbery counter at the user's
        /// normalized time.
        /// </summary>
        private void ActivateItemAddRaids(int extraRaidsCount) {
            if (User.Units.AddRaidItemsTodayTime.Date != AppModel.ServerTime.UtcNow.Date &&
                User.Units.TodayAddRaidItemsUsed != 0) {
                User.Units.TodayAddRaidItemsUsed = 0;
            }
            User.Units.AddRaidItemsTodayTime = AppModel.ServerTime.UtcNow;
            User.Units.TodayAddRaidItemsUsed++;
            User.Units.IncRobberyCounter(extraRaidsCount, User.Normalization.Time, true, true);
        }

        /// <summary>
        /// The extra favourite users bonus is applied first in every case, truncated to an int.
        /// Without activation and finish times in the dto the call stops at the instant handlers;
        /// with them the effect becomes a timed active item.
        /// </summary>
        private void ActivateItemEffect(ItemType item, ActivateItemCmd.Output dto = null) {
            switch (item.EffectTypeId) {
                case ItemEffectTypeId.ExtraFavouriteUsers:
                    User.KnownUsers.AddExtraFavoriteUsers((int) item.EffectBonus.GetValueOrDefault());
                    break;
            }

            if (dto == null || dto.ActivatedAt == null || dto.FinishesAt == null) {
                ActivateItemEffectInstant(item);
                return;
            }

            // An existing boost of the same type is removed before the new one is added. Its end
            // time comes from the server's finish time instead of the duration-based time that
            // GetBoostType sets.
            if (item.IsResourceBoost) {
                var boost = GetBoostType(item);
                boost.Until = dto.FinishesAt.Value;
                User.Construction.RemoveMiningBoost(boost.TypeId);
                User.Construction.AddMiningBoost(boost, false);
            }

            // Only the id and the server times are stored; AddActiveItem drops similar active
            // effects before appending this one.
            AddActiveItem(new ItemObject {
                Id = item.Id,
                ActivatedAt = dto.ActivatedAt,
                FinishesAt = dto.FinishesAt
            });

            // Construction acceleration is recalculated after the boost and active item lists have
            // been updated.
            ConstructionData.UpdateAcceleration(AppModel.EditUser(), User.Normalization.Time, false);
        }

        /// <summary>
        /// Handles effects that have no duration; other effect types pass through unchanged.
        /// AddRaids needs EffectBonus set, since reading Value on an empty nullable throws.
        /// </summary>
        public void ActivateItemEffectInstant(ItemType item) {
            switch (item.EffectTypeId) {
                case ItemEffectTypeId.AddRaids:
                    ActivateItemAddRaids((int) item.EffectBonus.Value);
                    break;
                case ItemEffectTypeId.HeroSkillsReset:
                    ActivateItemHeroSkillsReset();
                    break;
                case ItemEffectTypeId.HeroImmediateRecovery:
                    ActivateHeroImmediateRecovery();
                    break;
            }
        }

        /// <summary>
        /// Both technology kinds need a dto with a received part and an item with DrawingTechnology
        /// set, including the random kind, which takes its technology from the dto. Otherwise
        /// nothing is added or recorded.
        /// </summary>
        private void ActivateTechology(ItemType item, ItemActivationState state, ActivateItemCmd.Output dto = null) {
            if (dto == null || dto.ReceivedDrawingPart == null || item.DrawingTechnology == null) return;

            // The drawing type id is the technology id plus 100; for example, technology 7 gives
            // drawing type 107.
            var typeId = item.KindId == ItemKindId.RandomTechnology
                ? dto.TechnologyId.GetValueOrDefault() + 100
                : item.DrawingTechnology.GetValueOrDefault() + 100;

            var dwp = new DrawingPart {TypeId = typeId, Part = dto.ReceivedDrawingPart.Value};
            state.RecievedDrawningPart = dwp;
            User.Drawings.AddDrawingPart(dwp);
        }

        private void ActivateItemHeroSkillsReset() {
            if (User.Hero.Skills == null) {
                return;
            }
            User.Hero.Skills.ResetSkills();
        }

        /// <summary>
        /// Acts only on a dead hero: the hero returns to the sector and to the troops, each
        /// equipped item is repaired, and an equipment change event is raised.
        /// </summary>
        private void ActivateHeroImmediateRecovery() {
            if (User.Hero.State == HeroState.Dead) {
                User.Hero.ChangeStatus(HeroState.InSector);
                User.Troops.AddHero();
                foreach (var eq in User.Hero.GetEquipedItems()) {
                    eq.Repair();
                }
                User.Hero.EquipmentChanged.Enqueue();
            }
        }

        /// <summary>
        /// Reverses an activation from the state that ActivateItem returned, using recorded amounts
        /// where they exist. Kinds without a case here are left as they are, and the same state is
        /// returned.
        /// </summary>
        public ItemActivationState UndoActivateItem(ItemActivationState state) {
            switch (state.Item.KindId) {
                case ItemKindId.Resources:
                    UndoActivateItemResources(state);
                    break;
                case ItemKindId.Troops:
                    UndoActivateItemTroops(state);
                    break;
                case ItemKindId.ConstructionWorker:
                    UndoActivateItemConstructionWorker(state);
                    break;
                case ItemKindId.Artifact:
                    UndoActivateItemArtifact(state);
                    break;
                case ItemKindId.Skin:
                    UndoActivateItemSkin(state);
                    break;

                case ItemKindId.ConstructionItemPack:
                    User.Items.RemoveItem((int)ItemTypeId.ConstractionItem,
                        state.Item.ConstructionItemPack.GetValueOrDefault(1));
                    break;

                case ItemKindId.UnitUpgradeItemPack:
                    User.Items.RemoveItem((int)ItemTypeId.UnitUpgradeItem,
                        state.Item.UnitUpgradeItemPack.GetValueOrDefault(1));
                    break;

                case ItemKindId.TechResearchItemPack:
                    User.Items.RemoveItem((int)ItemTypeId.TechResearchItem,
                        state.Item.TechResearchItemPack.GetValueOrDefault(1));
                    break;

                case ItemKindId.ItemEffect:
                    UndoActivateItemEffect(state);
                    break;

                case ItemKindId.Technology:
                case ItemKindId.RandomTechnology:
                    // Removes exactly the drawing part recorded during activation.
                    User.Drawings.RemoveDrawingPart(state.RecievedDrawningPart);
                    break;
            }

            return state;
        }

        private void UndoActivateItemArtifact(ItemActivationState state) {
            User.Artifact.UndoAddArtifact(state.AddedArtifactId, state.DeletedArtifact);
        }

        private void UndoActivateItemResources(ItemActivationState state) {
            User.Resources.Substract(state.AddedResources);
        }

        /// <summary>
        /// Removes the item's full troop list from the bunker unit, not an amount recorded at
        /// activation.
        /// </summary>
        private void UndoActivateItemTroops(ItemActivationState state) {
            var fromBunker = User.Units.FindOrCreateInBunkerUnit();
            fromBunker.TroopsPayload.Troops.RemoveTroopsSafe(state.Item.Troops);
            User.Units.OnUnitStateChanged.Enqueue(fromBunker);
        }

        /// <summary>
        /// Subtracts only the recorded increase, so an activation that hit the cap and added
        /// nothing undoes nothing.
        /// </summary>
        private void UndoActivateItemConstructionWorker(ItemActivationState state) {
            ConstructionData.ConstructionWorkersCount -= state.AddedConstructionWorkers;
            User.Workers.Update();
        }

        private void UndoActivateItemSkin(ItemActivationState state) {
            if (User.Sector.SkinData == null) {
                User.Sector.SkinData = new UserCitySkinData {PurchasedSkinTypeIds = new List<int>()};
            }
            // Removes every entry equal to the item's skin id, treating a missing id as zero just
            // as activation does.
            User.Sector.SkinData.PurchasedSkinTypeIds.RemoveAll(id => id == state.Item.SkinId.GetValueOrDefault());
        }

        /// <summary>
        /// Only resource boosts are undone here: every boost whose type matches the one this item
        /// maps to is dropped straight from ConstructionData.
        /// </summary>
        private void UndoActivateItemEffect(ItemActivationState state) {
            if (state.Item.IsResourceBoost == false) return;
            var miningBoost = GetBoostType(state.Item);
            ConstructionData.ResourceMiningBoosts.RemoveAll(b => b.TypeId == miningBoost.TypeId);
        }

        /// <summary>
        /// Builds a boost that ends the item's duration after the current server time. The first
        /// positive resource, in the order titanite, uranium, money, picks the boost type, and its
        /// value, truncated to an int, becomes the percentage; for example, titanite 0 and uranium
        /// 25.5 give a uranium boost of 25. An item with no positive resource throws
        /// ArgumentException, which also stops timed activation and undo for that item.
        /// </summary>
        public ResourceMiningBoost GetBoostType(ItemType item) {
            var boost = new ResourceMiningBoost {
                BlackMarketItemId = item.Id,
                Until = AppModel.ServerTime.UtcNow.AddSeconds(item.ResourcesBoostData.DurationSeconds)
            };

            var resources = item.ResourcesBoostData.Resources;
            if (resources.Titanite > 0) {
                boost.TypeId = BoostTypeId.ResourcesTitanite;
                boost.BoostPercentage = (int) resources.Titanite;
            } else if (resources.Uranium > 0) {
                boost.TypeId = BoostTypeId.ResourcesUranium;
                boost.BoostPercentage = (int) resources.Uranium;
            } else if (resources.Money > 0) {
                boost.TypeId = BoostTypeId.ResourcesMoney;
                boost.BoostPercentage = (int) resources.Money;
            } else {
                throw new ArgumentException(string.Format("Unknown boost, Item Id {0}", item.Id));
            }

            return boost;
        }
    }
}
