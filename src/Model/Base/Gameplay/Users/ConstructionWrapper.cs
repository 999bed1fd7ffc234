/*
 * Wraps a user's construction data so that resource mining boosts show up as sector stat effects,
 * and keeps a set of construction events for each construction info. The read-only base turns each
 * boost that matches one of three sector mining stats into an item-sourced effect with an expiry
 * time. It also answers construction tick and local storage queries. The subclass adds and removes
 * boosts. Adding a boost queues ResourceMiningBoostsChanged, which the producer reports as the
 * event after which its effects must be read again.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Users {
    /// <summary>
    /// Holds the four events for one construction info; it is reached through GetConstructable, so
    /// every caller asking for the same info shares the same instances.
    /// </summary>
    public class Constructable
    {
        public UserEvent OnLevelChanged = new UserEvent("Constructable.OnLevelChanged");
        public UserEvent OnConstructionStarted = new UserEvent("Constructable.OnConstructionStarted");
        public UserEvent OnConstructionFinished = new UserEvent("Constructable.OnConstructionFinished");
        public UserEvent OnTypeChanged = new UserEvent("Constructable.OnTypeChanged");            
    }
    /// <summary>
    /// A read only wrapper around the construction data.
    /// </summary>
    public abstract class ConstructionWrapperReadOnly : IEntityEffectsProducer
    {
        /// <summary>
        /// Set once in the constructor from the user's game data; the subclass changes its boost
        /// list in place.
        /// </summary>
        protected ConstructionData ConstructionData;

        public UserEvent ResourceMiningBoostsChanged = new UserEvent("ConstructionWrapper.ResourceMiningBoostsChanged");

        protected ConstructionWrapperReadOnly(User user)
        {           
            UpdatableUtils.MustBeUpdatable<SceneObject>(null);
            ConstructionData = user.GameData.ConstructionData.MustBeUpdatable();
        }

        /// <summary>
        /// Static, so it is shared by all wrappers and users; entries are created on first request
        /// and never removed.
        /// </summary>
        protected static readonly Dictionary<ConstructionObjInfo, Constructable> Constructables = new Dictionary<ConstructionObjInfo, Constructable>();

        public static Constructable GetConstructable(ConstructionObjInfo info)
        {
            Constructable result;

            if (!Constructables.TryGetValue(info, out result))
            {
                Constructables.Add(info, result = new Constructable());
            }

            return result;
        }
        
        /// <summary>
        /// True only when the object has building info, a non-negative next level, a resource
        /// building type, and a non-null, non-empty resource set at that next level; any failed
        /// check returns false.
        /// </summary>
        public bool CheckLocalStorage(SceneObject so)
        {
            if (so.BuildingInfo == null || so.NextLevel < 0 || !so.Type.BuildingInfo.IsResource ||
                so.Type.BuildingInfo.GetLevelInfo(so.NextLevel).Resources == null)
                return false;

            return !so.Type.BuildingInfo.GetLevelInfo(so.NextLevel).Resources.IsEmpty();
        }

        /// <summary>
        /// ResourceMiningBoostsChanged is the only event reported, and there are no
        /// per-scene-object events.
        /// </summary>
        public void GetProducerUpdatedEvents(out List<UserEvent> events, out List<UserEvent<SceneObject>> eventsSo)
        {
            events = new List<UserEvent> { ResourceMiningBoostsChanged };
            eventsSo = null;
        }

        public IEnumerable<EntityStatEffect> ProduceTroopEffects(EntityStatKindId stat, SceneObjectType sot)
        {            
            return null;
        }

        /// <summary>
        /// Only the three sector mining stats map to a boost type; any other stat returns null
        /// rather than an empty list.
        /// </summary>
        public IEnumerable<EntityStatEffect> ProduceSectorEffects(EntityStatKindId stat)
        {
            switch (stat)
            {
                case EntityStatKindId.SectorMiningMoney:
                    return ProduceMiningEffects(BoostTypeId.ResourcesMoney);
                case EntityStatKindId.SectorMiningUranium:
                    return ProduceMiningEffects(BoostTypeId.ResourcesUranium);
                case EntityStatKindId.SectorMiningTitanite:
                    return ProduceMiningEffects(BoostTypeId.ResourcesTitanite);
            }
            return null;
        }

        /// <summary>
        /// For example, money boosts of 10 and 25 percent give two effects for ResourceMoney, and
        /// no matching boost gives an empty list. A matching boost needs BlackMarketItemId set,
        /// because Value on an empty nullable throws.
        /// </summary>
        private List<EntityStatEffect> ProduceMiningEffects(BoostTypeId boostTypeId)
        {
            var effects = new List<EntityStatEffect>();
            foreach (var boost in ConstructionData.ResourceMiningBoosts)
            {
                if (boostTypeId == boost.TypeId)
                {
                    effects.Add(new EntityStatEffect
                    {
                        Source = EffectSourceKindId.Item,
                        SourceTypeId = boost.BlackMarketItemId.Value,
                        Value = boost.BoostPercentage,
                        ExpiresOn = boost.Until
                    });
                }
            }
            return effects;
        }

        public long GetConstructionTicks(SceneObjectType sot, int level)
        {
            return ConstructionData.GetConstructionTicks(sot, level);
        }
    }

    public class ConstructionWrapper : ConstructionWrapperReadOnly
    {
        public ConstructionWrapper(User user) : base(user)
        {
        }

        public bool RemoveMiningBoost(BoostTypeId id)
        {
            // Removes every boost of that type and returns true if at least one was removed.
            return ConstructionData.ResourceMiningBoosts.RemoveAll(b => b.TypeId == id) > 0;
        }

        public ResourceMiningBoost AddMiningBoost(ResourceMiningBoost boost, bool autoRenewal)
        {
            var res = ConstructionData.AddMiningBoost(boost, autoRenewal);
            // Queued after the data changes so that effect consumers re-read the updated boosts.
            ResourceMiningBoostsChanged.Enqueue();
            return res;
        }
    }
}
