/*
 * Provides a read-only view of a user's item inventory and of the subset of items that are active.
 * It answers presence, count and effect queries, and turns active items into entity stat effects
 * for troops and sectors. Both lists are read through the user's game data on every access, so
 * each answer reflects that data at the moment of the call. The troop and sector producers combine
 * two private helpers: one matches active items by effect type, the other matches stat-effect
 * items by the stat they target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Items
{
    /// <summary>
    /// Abstract base for item wrappers; subclasses pass in the user model and its wrapper.
    /// </summary>
    public abstract class ItemsWrapperReadOnly : IEntityEffectsProducer
    {
        #region Fields Log

        /// <summary>
        /// One logger, named after this base class, is shared by every subclass because the field
        /// is static.
        /// </summary>
        protected static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        #region Fields

        public UserEvent ItemsChanged = new UserEvent("ItemsWrapper.ItemsChanged");
        public UserEvent ActiveItemsChanged = new UserEvent("ItemsWrapper.ActiveItemsChanged");

        /// <summary>
        /// The payload lists the kinds of items involved, not their ids or counts.
        /// </summary>
        public UserEvent<List<ItemKindId>> ItemsAdded = new UserEvent<List<ItemKindId>>("ItemsWrapper.ItemsAdded");
        public UserEvent<List<ItemKindId>> ItemsRemoved = new UserEvent<List<ItemKindId>>("ItemsWrapper.ItemsRemoved");

        protected readonly UserWrapper User;
        protected readonly UserGameData GameData;
        protected readonly ConstructionData ConstructionData;

        #endregion

        #region Getters / Setters

        public List<ItemObject> Items { get { return GameData.ItemsData.Items; } }
        public List<ItemObject> ActiveItems { get { return GameData.ItemsData.ActiveItems; } }

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Game data and construction data come from the model user and are both passed through
        /// MustBeUpdatable; the wrapper is kept separately as User.
        /// </summary>
        protected ItemsWrapperReadOnly(User user, UserWrapper wrapper)
        {
            GameData = user.GameData.MustBeUpdatable();
            ConstructionData = user.GameData.ConstructionData.MustBeUpdatable();

            User = wrapper;
        }

        #endregion

        #region Methods Public

        public bool HasItem(int typeId)
        {
            // GetItem yields null when the user holds no entry of that type id.
            return GameData.ItemsData.GetItem(typeId) != null;
        }

        public bool HasItem(ItemKindId kindId)
        {
            return GameData.ItemsData.GetItems(kindId).Any();
        }

        public int GetItemsCount(int typeId)
        {
            ItemObject item = GameData.ItemsData.GetItem(typeId);
            // A missing item reads as a count of 0 rather than failing.
            return item == null ? 0 : item.Count;
        }

        public int? GetAnyItemIdOfKind(ItemKindId kindId)
        {
            ItemObject item = GameData.ItemsData.GetItems(kindId).FirstOrDefault();
            // Returns null when the kind has no entries; otherwise it returns the id of the first
            // entry in whatever order GetItems yields.
            return item == null ? (int?)null : item.Id;
        }

        
        public int GetItemsCount()
        {
            // Adds up the Count of every entry, so entries with counts 3 and 2 give 5.
            return Items.Any() ? Items.Sum(io => io.Count) : 0;
        }


        public bool IsSuchItemActive(int itemId)
        {
            // Matches on item id among active items only; a null active list reads as not active.
            return ActiveItems != null ?  ActiveItems.FirstOrDefault(activeItem => activeItem.Id == itemId) != null : false;
        }

        public int GetItemsCount(ItemKindId kindId)
        {
            // Materialised once so that Any and Sum do not each enumerate GetItems.
            List<ItemObject> items = GameData.ItemsData.GetItems(kindId).ToList();
            return items.Any() ? items.Sum(io => io.Count) : 0;
        }

        public bool HasEffect(ItemEffectTypeId effect)
        {
            // Looks only at active items; compare HasItemWithEffect, which checks owned ItemEffect
            // items whether or not they are active.
            return ActiveItems == null ? false
                : ActiveItems.Any(i => i.Type.EffectTypeId == effect);
        }

        public bool HasItemWithEffect(ItemEffectTypeId effect)
        {
            IEnumerable<ItemObject> items = GameData.ItemsData.GetItems(ItemKindId.ItemEffect);
            return items.Any(i => i.Type.EffectTypeId == effect);
        }


        /// <summary>
        /// Effects of any other kind are treated as similar when their effect type matches. Stat
        /// effects are similar when some active stat-effect item targets at least one of the same
        /// stats, even if the values differ.
        /// </summary>
        public bool HasSimilarEffect(ItemType type)
        {
            if (ActiveItems == null) return false;

            if (type.KindId != ItemKindId.ItemEffect || type.EffectTypeId != ItemEffectTypeId.StatEffect)
                return HasEffect(type.EffectTypeId.GetValueOrDefault());

            for (int i = 0, n = ActiveItems.Count; i != n; ++i)
            {
                ItemObject io = ActiveItems[i];

                if (io.Type.KindId != ItemKindId.ItemEffect ||
                        io.Type.EffectTypeId != ItemEffectTypeId.StatEffect) continue;

                List<EntityStatEffect> effects = io.Type.StatEffects;

                if (effects.Any(e => type.StatEffects.Any(
                            re => re.Stat == e.Stat))) return true;
            }

            return false;
        }

        /// <summary>
        /// Sums the bonuses of the active items with this effect type, counting a missing bonus as
        /// 0. For example, bonuses of 0.1 and 0.15 give 0.25.
        /// </summary>
        public double GetEffect(ItemEffectTypeId effect)
        {
            if (ActiveItems == null) return 0;

            List<ItemObject> items
                    = ActiveItems.Where(i => i.Type.EffectTypeId == effect).ToList();

            return items.Any() ? items.Sum(i => i.Type.EffectBonus.GetValueOrDefault())
                    : 0d;
        }


        /// <summary>
        /// The two switches run independently. A TroopsConsumption request collects the
        /// ResourceConsumption effects and also any stat effects declared for TroopsConsumption.
        /// </summary>
        public IEnumerable<EntityStatEffect> ProduceTroopEffects(EntityStatKindId stat,
                SceneObjectType sot)
        {
            List<EntityStatEffect> effects = new List<EntityStatEffect>();
            switch(stat)
            {
                case EntityStatKindId.TroopsResourcesCapacity: {
                    effects.AddRange(ProduceEffects(ItemEffectTypeId.TroopsCapacity));
                } break;
                case EntityStatKindId.TroopsConsumption: {
                    effects.AddRange(ProduceEffects(ItemEffectTypeId.ResourceConsumption));
                } break;
            }

            switch(stat)
            {
                // Every defense stat is looked up as TroopsDefenseAvg. An infantry defense request
                // therefore returns the items declared for the average stat, filtered to this
                // troop type.
                case EntityStatKindId.TroopsDefenseInfantry:
                case EntityStatKindId.TroopsDefenseArmoured:
                case EntityStatKindId.TroopsDefenseArtillery:
                case EntityStatKindId.TroopsDefenseAerospace:
                case EntityStatKindId.TroopsDefenseAvg: {
                    effects.AddRange(ProduceEffectsByStat(
                            EntityStatKindId.TroopsDefenseAvg, sot.Id));
                } break;
                default: {
                    effects.AddRange(ProduceEffectsByStat(stat, sot.Id));
                } break;
            }

            return effects;
        }

        /// <summary>
        /// Sector stats apply no troop-type filter, because ProduceEffectsByStat is called without
        /// a scene object type id.
        /// </summary>
        public IEnumerable<EntityStatEffect> ProduceSectorEffects(EntityStatKindId stat)
        {
            List<EntityStatEffect> effects = new List<EntityStatEffect>();
            switch(stat)
            {
                case EntityStatKindId.SectorConsumption: {
                    effects.AddRange(ProduceEffects(ItemEffectTypeId.ResourceConsumption));
                } break;
                case EntityStatKindId.SectorDefense: {
                    effects.AddRange(ProduceEffects(ItemEffectTypeId.SectorShield));
                } break;
                case EntityStatKindId.SectorIntelligenceDefense: {
                    // Intelligence defense gathers both anti-spy shield and fake army effects.
                    effects.AddRange(ProduceEffects(ItemEffectTypeId.AntiSpyShield).Concat(
                            ProduceEffects(ItemEffectTypeId.FakeArmy)).ToList());
                } break ;
            }

            effects.AddRange(ProduceEffectsByStat(stat));
            return effects;
        }


        /// <summary>
        /// Reports ActiveItemsChanged as the producer's only update event; no per-scene-object
        /// events are given.
        /// </summary>
        public void GetProducerUpdatedEvents(out List<UserEvent> events,
                out List<UserEvent<SceneObject>> eventsSo)
        {
            events = new List<UserEvent>
            {
                ActiveItemsChanged
            };

            eventsSo = null;
        }

        #endregion

        #region Methods Helpers

        /// <summary>
        /// Builds one effect for each active item with this effect type. The source is the item id,
        /// the expiry is the item's FinishesAt, and the value is 0 for FakeArmy and otherwise the
        /// item's bonus, with a missing bonus as 0.
        /// </summary>
        private List<EntityStatEffect> ProduceEffects(ItemEffectTypeId effectTypeId)
        {
            List<EntityStatEffect> effects = new List<EntityStatEffect>();

            if (ActiveItems == null) return effects;

            foreach (ItemObject io in ActiveItems)
            {
                if (io.Type.EffectTypeId != effectTypeId) continue;

                effects.Add(new EntityStatEffect
                {
                    Source = EffectSourceKindId.Item,
                    SourceTypeId = io.Id,
                    Value = effectTypeId == ItemEffectTypeId.FakeArmy ? 0
                            : io.Type.EffectBonus.GetValueOrDefault(),
                    ExpiresOn = io.FinishesAt
                });
            }

            return effects;
        }

        /// <summary>
        /// Only active stat-effect items are scanned. Each declared stat effect for the stat is
        /// copied with the item as its source and the item's expiry; when sotId is given, the
        /// effect must also affect that troop type. One item can contribute several entries.
        /// </summary>
        private List<EntityStatEffect> ProduceEffectsByStat(EntityStatKindId stat,
                int? sotId = null)
        {
            List<EntityStatEffect> effects = new List<EntityStatEffect>();

            if (ActiveItems == null) return effects;

            foreach (ItemObject io in ActiveItems)
            {
                if (io.Type.KindId != ItemKindId.ItemEffect ||
                        io.Type.EffectTypeId != ItemEffectTypeId.StatEffect) continue;

                foreach(EntityStatEffect effect in io.Type.StatEffects)
                {
                    if (stat != effect.Stat ||
                            (sotId.HasValue && !effect.AffectsTroopType(sotId.Value))) continue ;

                    effects.Add(new EntityStatEffect
                    {
                        Source = EffectSourceKindId.Item,
                        SourceTypeId = io.Id,
                        Value = effect.Value,
                        ExpiresOn = io.FinishesAt
                    });
                }
            }
            return effects;
        }

        public List<ItemObject> GetResourceItems()
        {
            // Keeps owned items whose type carries a non-null, non-empty resource set.
            return Items.Where(itemObject => itemObject.Type.Resources != null && !itemObject.Type.Resources.IsEmpty()).ToList();
        }

        #endregion
    }
}
