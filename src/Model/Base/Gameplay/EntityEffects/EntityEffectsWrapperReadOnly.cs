/*
 * Builds one user's effective stat tables for every troop scene-object type and for the sector.
 * Base values come from static data, and effects come from a fixed list of producers taken from
 * the wrapper plus the global daily events. The constructor subscribes to every update event those
 * producers expose. Each such event rebuilds both tables from scratch and then enqueues OnChanged.
 * For resident wrappers the first build is skipped, so the tables stay null until a producer
 * fires. The query methods read the tables to work out march speed, carrying capacity, the best
 * defense stat and power totals per troop kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.EntityEffects
{
    public class EntityEffectsWrapperReadOnly
    {
        #region Public variables

        /// <summary>
        /// Replaced with a new list on every rebuild, so a caller holding the old reference keeps
        /// the stale data.
        /// </summary>
        public List<EntityStatsInfo> TroopsStatsInfos;
        /// <summary>
        /// Keyed by scene-object type id. GetTroopStats indexes it directly, so an id with no troop
        /// entry throws KeyNotFoundException.
        /// </summary>
        public Dictionary<int,EntityStatsInfo> TroopsStatsById;
        /// <summary>
        /// Holds the uncached sector stats; GetSectorStats calls Cache on it before handing it out.
        /// </summary>
        public EntityStatsInfo SectorStats;

        /// <summary>
        /// Enqueued only after rebuilds triggered by producer events, never after the constructor's
        /// own build.
        /// </summary>
        public readonly UserEvent OnChanged = new UserEvent("EntityEffects.OnChanged");

        #endregion

        #region Protected variables

        /// <summary>
        /// Compared with a unit's OwnerUserId to choose own or foreign stat values in
        /// CalculateTroopsPower(Unit).
        /// </summary>
        protected long CurrentUserId;


        protected UserWrapper Wrapper;
        /// <summary>
        /// The order of this list is the order in which effects are appended to each stat's
        /// BaseEffects.
        /// </summary>
        protected List<IEntityEffectsProducer> EffectsProducers;

        #endregion

        public EntityEffectsWrapperReadOnly(User user,UserWrapper wrapper)
        {
            CurrentUserId = user.Id;
            Wrapper = wrapper;

            // AppModel.DailyEvents is a global rather than a wrapper member, yet it is queried and
            // subscribed like the others.
            EffectsProducers = new List<IEntityEffectsProducer>()
            {
                wrapper.Technologies,
                wrapper.Stats,
                wrapper.Artifact,
                wrapper.Sector,
                wrapper.Construction,
                wrapper.Items,
                wrapper.Alliance,
                AppModel.DailyEvents,
            };
            // Subscription runs before the resident check, so resident wrappers still rebuild and
            // raise OnChanged when a producer updates.
            SubscribeToProducers();

			// Resident worlds: don't calculate effects at all!
            if (wrapper.IsResident)
            {
                return;
            }
            RefreshEffects();
        }

        /// <summary>
        /// A producer may return null for either event list; a null list is skipped. No matching
        /// unsubscribe exists in this class.
        /// </summary>
        private void SubscribeToProducers()
        {
            foreach (var producer in EffectsProducers)
            {
                List<UserEvent> updatableEvents;
                List<UserEvent<SceneObject>> updatableEvents2;

                producer.GetProducerUpdatedEvents(out updatableEvents,out updatableEvents2);

                if (updatableEvents != null)
                {
                    foreach (var evt in updatableEvents)
                    {
                        evt.Subscribe(OnProducerUpdatedHandler);
                    }
                }

                if (updatableEvents2 != null)
                {
                    foreach (var evt in updatableEvents2)
                    {
                        evt.Subscribe(OnProducerUpdatedHandler);
                    }
                }
            }
        }

        #region Event handlers

        /// <summary>
        /// Adapter for events that carry a SceneObject. The object is ignored because the whole
        /// table is rebuilt anyway.
        /// </summary>
        void OnProducerUpdatedHandler(UserReadContext userContext,SceneObject arg)
        {
            OnProducerUpdatedHandler(userContext);
        }

        /// <summary>
        /// Rebuilds before enqueuing OnChanged, so listeners read the new tables.
        /// </summary>
        void OnProducerUpdatedHandler(UserReadContext userContext)
        {
            RefreshEffects();
            OnChanged.Enqueue();
        }

        #endregion



        #region Public API

        public EntityStatsInfo GetTroopStats(int sotId)
        {
            return TroopsStatsById[sotId];
        }

        /// <summary>
        /// Keeps the stats whose kind id lies between TroopsDefenseInfantry and
        /// TroopsDefenseAerospace and returns the one with the highest own value. Because the
        /// comparison is strict, the first in enumeration order wins a tie. Example: values 5, 8,
        /// 8, 3 return the first 8. If no value exceeds 0, tsi[0] is returned. If no stat falls in
        /// the range, tsi[0] throws ArgumentOutOfRangeException.
        /// </summary>
        public EntityStat GetMostEffectiveDefStat(EntityStatsInfo info)
        {
            var tsi = info.Stats.Values.Where((EntityStat s) => s.StatKindId >= EntityStatKindId.TroopsDefenseInfantry && s.StatKindId <= EntityStatKindId.TroopsDefenseAerospace).ToList();
            double champVal = 0;
            EntityStat champ = tsi[0];
            foreach (var stat in tsi)
            {
                if (stat.GetValue(true) > champVal)
                {
                    champVal = stat.GetValue(true);
                    champ = stat;
                }
            }
            return champ;
        }

        /// <summary>
        /// March speed is the slowest stat across the main troops and every support group. The main
        /// troops use isOwn, while support troops always use the not-own values. Example: main
        /// speeds 10 and 12 with a support speed of 8 give 8. An empty payload returns
        /// double.MaxValue.
        /// </summary>
        public double GetSpeed(TroopsPayload payload,bool isOwn)
        {
            double speed = GetSpeed(payload.Troops,isOwn,double.MaxValue);
            if (payload.SupportTroops != null)
            {
                foreach(SupportTroops supportTroop in payload.SupportTroops)
                {
                    speed = GetSpeed(supportTroop.Troops , false , speed);
                }
            }
            return speed;
        }

        /// <summary>
        /// Running minimum seeded by the speed argument, which lets callers chain several groups.
        /// Counts are not checked, so a type listed with count 0 still limits the speed.
        /// </summary>
        public double GetSpeed(Troops.Troops troops,bool isOwn, double speed = double.MaxValue)
        {
            foreach (KeyValuePair<int,long> troop in troops.CountByType)
            {
                double sot = GetTroopStats(troop.Key).GetStat(EntityStatKindId.TroopsSpeed).GetValue(isOwn);
                if (sot < speed)
                {
                    speed = sot;
                }
            }
            return speed;
        }

        /// <summary>
        /// Sums count times per-unit capacity, with the capacity truncated to long first. Example:
        /// 30 units at 12.7 give 30 * 12 = 360. An empty troop set gives 0.
        /// </summary>
        public long GetResourceCapacity(Troops.Troops troops,bool isOwn)
        {
            long capacity = 0;
            foreach (KeyValuePair<int,long> troop in troops.CountByType)
            {
                capacity += troop.Value * (long) GetTroopStats(troop.Key).GetStat(EntityStatKindId.TroopsResourcesCapacity).GetValue(isOwn);
            }
            return capacity;
        }

        /// <summary>
        /// Calls Cache with the wrapper on the shared instance on every call. Before the first
        /// build, which resident wrappers skip, SectorStats is null and this throws.
        /// </summary>
        public EntityStatsInfo GetSectorStats()
        {
            SectorStats.Cache(Wrapper);
            return SectorStats;
        }

        #endregion

        #region Evaluation API

        /// <summary>
        /// The troop and sector tables are independent; each is rebuilt entirely from static data
        /// plus the current producer effects.
        /// </summary>
        void RefreshEffects()
        {
            BuildTroopStats();
            BuildSectorStats();

        }

        #region Troops stats

        /// <summary>
        /// Only types flagged IsTroop get entries. ToDictionary throws if two troop types share an
        /// id.
        /// </summary>
        void BuildTroopStats()
        {
            List<EntityStatsInfo> statsInfos = new List<EntityStatsInfo>();
            List<SceneObjectType> sots = StaticData.Current.SceneObjectTypes;
            foreach (var sot in sots)
            {
                if (!sot.IsTroop)
                {
                    continue;
                }

                Dictionary<EntityStatKindId, EntityStat> stats = BuildTroopStats(sot);
                EntityStatsInfo info = new EntityStatsInfo { Kind = EntityKindId.Troop, Id = sot.Id, SotType = sot, Stats = stats };
                statsInfos.Add(info);
            }
            TroopsStatsInfos = statsInfos;
            TroopsStatsById = statsInfos.ToDictionary(i => i.Id, i => i);
        }

        /// <summary>
        /// Every base value comes from level 1 of the troop and saleable info. Defense slots 0 to 3
        /// feed the infantry, armoured, artillery and aerospace defense stats, and recon
        /// intelligence reuses slot 3.
        /// </summary>
        Dictionary<EntityStatKindId, EntityStat> BuildTroopStats(SceneObjectType sot)
        {
            TroopsLevelInfo troopsLevelInfo = sot.TroopsInfo.GetLevelInfo(1);
            BattleParameters battleParameters = troopsLevelInfo.BattleParameters;
            SaleableLevelInfo levelInfo = sot.SaleableInfo != null ? sot.SaleableInfo.GetLevelInfo(1) : null;
            Dictionary<EntityStatKindId, EntityStat> stats = new Dictionary<EntityStatKindId, EntityStat>();
            MakeTroopStat(stats, sot, EntityStatKindId.TroopsAttack, battleParameters.Attack);
            MakeTroopStat(stats, sot, EntityStatKindId.TroopsDefenseInfantry, battleParameters.Defense[0].Defense);
            MakeTroopStat(stats, sot, EntityStatKindId.TroopsDefenseArmoured, battleParameters.Defense[1].Defense);
            MakeTroopStat(stats, sot, EntityStatKindId.TroopsDefenseArtillery, battleParameters.Defense[2].Defense);
            MakeTroopStat(stats, sot, EntityStatKindId.TroopsDefenseAerospace, battleParameters.Defense[3].Defense);
    
			MakeTroopStat(stats, sot, EntityStatKindId.TroopsDefenseAvg, battleParameters.GetAverageDefence());
            MakeTroopStat(stats, sot, EntityStatKindId.TroopsSpeed, troopsLevelInfo.Speed);
            MakeTroopStat(stats, sot, EntityStatKindId.TroopsResourcesCapacity, troopsLevelInfo.ResourcesCapacity);
            // Money upkeep is stored as its absolute value and marked not positive, so a larger
            // number reads as worse.
            MakeTroopStat(stats, sot, EntityStatKindId.TroopsConsumption, Math.Abs(troopsLevelInfo.Resources.Money), isPositive: false);
            // Types without SaleableInfo get a training time of 0 and a shop cost with null
            // resources.
            MakeTroopStat(stats, sot, EntityStatKindId.TroopsTrainingTime, levelInfo == null ? 0L : levelInfo.ConstructionSeconds, isPositive: false);
            // The shop cost is carried by the resources argument; its numeric base is 0.
            MakeTroopStat(stats, sot, EntityStatKindId.TroopsShopCost, 0.0, baseValueResources: levelInfo == null ? (Resources)null : levelInfo.Price, isPositive: false);
            // Mutation cost exists only for a negative Antigen and is stored negated. Example: -40
            // becomes 40.
            if (troopsLevelInfo.Antigen < 0.0)
            {
                MakeTroopStat(stats, sot, EntityStatKindId.TroopsMutationCost, -troopsLevelInfo.Antigen, isPositive: false);
            }
            if (sot.TroopsInfo.KindId == TroopsKindId.Recon)
            {
                MakeTroopStat(stats, sot, EntityStatKindId.TroopsIntelligence, battleParameters.Defense[3].Defense);
            }
            // Each strategic max stat is added only when its parameter group is present.
            // StrategicCapacity is added whenever SupportParameters exists, and all four defense
            // maxima share MaxDefence.
            if (sot.TroopsInfo.SupportParameters != null)
            {
                SupportParameters supportParameters = sot.TroopsInfo.SupportParameters;
                if (supportParameters.Attack != null)
                {
                    MakeTroopStat(stats, sot, EntityStatKindId.StrategicMaxAttack, supportParameters.MaxAttack);
                }
                if (supportParameters.Defense != null)
                {
                    MakeTroopStat(stats, sot, EntityStatKindId.StrategicMaxDefInfantry, supportParameters.MaxDefence);
                    MakeTroopStat(stats, sot, EntityStatKindId.StrategicMaxDefArmoured, supportParameters.MaxDefence);
                    MakeTroopStat(stats, sot, EntityStatKindId.StrategicMaxDefArtillery, supportParameters.MaxDefence);
                    MakeTroopStat(stats, sot, EntityStatKindId.StrategicMaxDefAerospace, supportParameters.MaxDefence);
                }
                if (supportParameters.Intelligence != null)
                {
                    MakeTroopStat(stats, sot, EntityStatKindId.StrategicMaxIntelligence, supportParameters.MaxIntelligence);
                }
                MakeTroopStat(stats, sot, EntityStatKindId.StrategicCapacity, supportParameters.Capacity);
            }
            return stats;
        }

        /// <summary>
        /// Base and current value both start at baseValue. Adding a kind that is already in the
        /// dictionary throws ArgumentException.
        /// </summary>
        void MakeTroopStat(Dictionary<EntityStatKindId, EntityStat> stats, SceneObjectType sot, EntityStatKindId kindId, double baseValue, Resources baseValueResources = null, bool isPositive = true, bool noEffects = false)
        {
            EntityStat entityStat = new EntityStat(kindId, baseValue, baseValue, baseValueResources, isPositive, false)
            {
                BaseEffects = noEffects ? new List<EntityStatEffect>() : BuildAppliedTroopEffects(kindId, sot)
            };
            stats.Add(kindId, entityStat);
        }

        /// <summary>
        /// Asks every producer for each stat of each troop type, so one rebuild makes troop types ×
        /// stats × producers calls. Null answers contribute nothing.
        /// </summary>
        List<EntityStatEffect> BuildAppliedTroopEffects(EntityStatKindId statKind, SceneObjectType sot)
        {
            List<EntityStatEffect> entityStatEffects = new List<EntityStatEffect>();
            foreach (IEntityEffectsProducer effectsProducer in EffectsProducers)
            {
                var collection = effectsProducer.ProduceTroopEffects(statKind, sot);
                if (collection != null)
                {
                    entityStatEffects.AddRange(collection);
                }
            }
            return entityStatEffects;
        }

        #endregion Troops stats

        #region Sector stats

        /// <summary>
        /// Sector stats start from base 0, so their values come only from producer effects.
        /// </summary>
        void BuildSectorStats()
        {
            Dictionary<EntityStatKindId, EntityStat> stats = new Dictionary<EntityStatKindId, EntityStat>();
            EntityStatsInfo assetsStats = new EntityStatsInfo
            {
                Kind = EntityKindId.Sector,
                Stats = stats
            };



            MakeSectorStat(stats,EntityStatKindId.SectorDefense);
            MakeSectorStat(stats,EntityStatKindId.SectorIntelligenceDefense);
            MakeSectorStat(stats, EntityStatKindId.SectorMiningMoney);
            MakeSectorStat(stats, EntityStatKindId.SectorMiningUranium);
            MakeSectorStat(stats, EntityStatKindId.SectorMiningTitanite);
            // Consumption is the only sector stat marked not positive.
            MakeSectorStat(stats,EntityStatKindId.SectorConsumption,false);

            SectorStats = assetsStats;
        }

        void MakeSectorStat(Dictionary<EntityStatKindId, EntityStat> stats, EntityStatKindId kindId,bool isPositive=true)
        {
            EntityStat stat = new EntityStat(kindId, 0, 0, null, isPositive, false);
            stat.BaseEffects = BuildAppliedSectorEffects(kindId);
            stats.Add(kindId, stat);
        }

        List<EntityStatEffect> BuildAppliedSectorEffects(EntityStatKindId statKind)
        {
            List<EntityStatEffect> resultList = new List<EntityStatEffect>();
            foreach (IEntityEffectsProducer effectsProducer in EffectsProducers)
            {
                var producedEffects = effectsProducer.ProduceSectorEffects(statKind);
                if (producedEffects != null)
                {
                    resultList.AddRange(producedEffects);
                }
            }
            return resultList;
        }

        #endregion Sector stats

        /// <summary>
        /// Only payload.Troops is counted; support troops are left out. A null payload gives 0 for
        /// all three kinds.
        /// </summary>
        public Dictionary<TroopsKindId, long> CalculateTroopsPower(TroopsPayload troopsPayload, bool isOwn)
        {
            if (troopsPayload != null)
            {
                return CalculateTroopsPower(troopsPayload.Troops, isOwn);
            }

            Dictionary<TroopsKindId, long> result = new Dictionary<TroopsKindId, long>
            {
                {TroopsKindId.Attacking ,0 },
                {TroopsKindId.Defensive ,0 },
                {TroopsKindId.Recon ,0 }
            };
            return result;
        }

        /// <summary>
        /// Adds each type's attack, average defense and, for recon types, intelligence multiplied
        /// by its count. The sums are kept in double and truncated to long only at the end.
        /// Example: 10 units with attack 5.5 contribute 55.
        /// </summary>
        public Dictionary<TroopsKindId, long> CalculateTroopsPower(Troops.Troops troops, bool isOwn)
        {
            double attack = 0;
            double defense = 0;
            double recon = 0;

	        foreach (var pair in troops.CountByType)
	        {
                // The static type is read separately from the effective stats for its kind id and
                // support parameters.
                var sot = StaticData.GetObjectType(pair.Key);
                var effStats = GetTroopStats(pair.Key);

                attack += effStats.GetStat(EntityStatKindId.TroopsAttack).GetValue(isOwn) * pair.Value;
                defense += effStats.GetStat(EntityStatKindId.TroopsDefenseAvg).GetValue(isOwn) * pair.Value;
                if (sot.TroopsInfo.KindId == TroopsKindId.Recon)
                {
                    recon += effStats.GetStat(EntityStatKindId.TroopsIntelligence).GetValue(isOwn) * pair.Value;
                }

		        TroopsTypeId troopType = (TroopsTypeId)pair.Key;
		        // Strategic units with support parameters add a bonus. The bonus depends on which
		        // supported troop types share this stack and on the unit's own count.
		        if (troopType.IsStrategyUnit() && sot.TroopsInfo.SupportParameters != null)
                {
                    IEnumerable<int> supportedGroup = sot.TroopsInfo.SupportParameters.GetSupportedGroup(sot.TroopsInfo.KindId);
                    if (supportedGroup != null)
                    {
                        // Collects the counts of types in this stack that belong to the supported
                        // group for the unit's kind.
                        Dictionary<int, long> supportsInStacks = troops.CountByType.Where(c => supportedGroup.Contains(c.Key)).ToDictionary(x => x.Key, x => x.Value); 
                        Dictionary<int, long> effectiveStacks = Wrapper.Troops.GetStrategyExistingSupportGroup(sot, supportsInStacks, pair.Value);
                        double bonus = Wrapper.Troops.GetStrategyCurrentBonus(sot, effectiveStacks);

                        // The bonus goes to the strategic unit's own kind; any other kind adds
                        // nothing.
                        switch (sot.TroopsInfo.KindId)
                        {
                            case TroopsKindId.Attacking:
                                attack += bonus;
                                break;
                            case TroopsKindId.Defensive:
                                defense += bonus;
                                break;
                            case TroopsKindId.Recon:
                                recon += bonus;
                                break;
                        }
                    }
                }
	        }

	        return  new Dictionary<TroopsKindId, long>
		    {
			    {TroopsKindId.Attacking, (long)attack},
			    {TroopsKindId.Defensive, (long)defense},
			    {TroopsKindId.Recon, (long)recon},
		    };
        }

        /// <summary>
        /// A unit counts as own when its owner matches the user this wrapper was built for.
        /// </summary>
        public Dictionary<TroopsKindId, long> CalculateTroopsPower(Unit unit)
        {
            return CalculateTroopsPower(unit.TroopsPayload, unit.OwnerUserId == CurrentUserId);
        }

        /// <summary>
        /// Each unit's totals are truncated before summing, so the result can be lower than
        /// computing all units in one pass. An empty list gives zeros.
        /// </summary>
        public Dictionary<TroopsKindId, long> CalculateTroopsPower(List<Unit> units)
        {
            long attack = 0, defense = 0, recon = 0;

            foreach (var item in units)
            {
                var result = CalculateTroopsPower(item);
                attack += result[TroopsKindId.Attacking];
                defense += result[TroopsKindId.Defensive];
                recon += result[TroopsKindId.Recon];
            }

            return new Dictionary<TroopsKindId, long>
            {
                {TroopsKindId.Attacking, attack},
                {TroopsKindId.Defensive, defense},
                {TroopsKindId.Recon, recon},
            };
        }

        #endregion
    }
}
