/*
 * Keeps one user's stat tables and fills each stat with effects from a fixed list of producers:
 * technologies, stats, artifacts, sector, construction, items, alliance, daily events, hero and
 * hero skills. The constructor subscribes to every producer's change events before it builds any
 * table, so a later change rebuilds the hero and sector tables, invalidates the troop tables,
 * enqueues OnChanged and sets NeedsNormalization. Troop stats are keyed by scene object type id
 * and sector stats by stat kind. The power, speed and capacity methods read these stats and add
 * them up per troop type. The filter methods gather stats that carry applied effects and split
 * those effects into groups by troops filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Plugins.Runtime.Library.Extensions;

namespace Assets.Model.Base.Gameplay.EntityEffects
{
	public class EntityEffectsManager
	{
		/// <summary>
		/// Scene object type id handled as the hero. The generic troop loop skips it,
		/// InitializeHeroStats builds it at the hero's current level instead of level 1, and
		/// CalculateTroopsPower never applies hero-squad stats to it.
		/// </summary>
		private const int HeroSotId = 9300;

		/// <summary>
		/// Stat kinds that IsHeroStatActive reports as inactive while the hero is in the bunker or
		/// out of the sector.
		/// </summary>
		private static readonly EntityStatKindId[] InactiveWhenHeroNotInSectorEffects = { EntityStatKindId.TroopsTrainingTime,
			EntityStatKindId.SectorDefense, EntityStatKindId.MineResourceMining, EntityStatKindId.SectorMiningUranium,
			EntityStatKindId.SectorMiningBiochips, EntityStatKindId.SectorMiningMoney, EntityStatKindId.SectorMiningSilver,
			EntityStatKindId.SectorMiningTitanite, EntityStatKindId.SectorResearchSpeed, EntityStatKindId.HeroCraftSpeed,
			EntityStatKindId.SectorBuildingsConstructionSpeed, EntityStatKindId.SectorIntelligenceDefense
		};

		/// <summary>
		/// Enqueued once per producer update, after the tables have been rebuilt.
		/// </summary>
		public readonly UserEvent OnChanged = new UserEvent("EntityEffects.OnChanged");

		/// <summary>
		/// One EntityStats per troop type id: every troop type at level 1 plus the hero at its
		/// current level. The indexer writes in InitializeTroopStat replace an entry rather than
		/// merge into it.
		/// </summary>
		private readonly Dictionary<int, EntityStats> _troopsStatsById =
			new Dictionary<int, EntityStats>();

		/// <summary>
		/// Compared with the userId passed to CalculateTroopsPower to decide whether values are
		/// read as the user's own.
		/// </summary>
		private readonly long _currentUserId;
		/// <summary>
		/// Producer order sets the order of effects in every list that BuildApplied*Effects
		/// returns.
		/// </summary>
		private readonly List<IEntityEffectsProducer> _effectsProducers;
		private readonly UserWrapper _wrapper;
		/// <summary>
		/// Sector-wide and hero characteristics, keyed only by stat kind and not tied to any scene
		/// object type.
		/// </summary>
		private readonly EntityStats _sectorStats;
		/// <summary>
		/// Becomes true on every producer update and stays true until a caller invokes
		/// SetNormalized.
		/// </summary>
		public bool NeedsNormalization { get; private set; }

		public EntityEffectsManager(User user, UserWrapper wrapper)
		{
			_currentUserId = user.Id;
			_wrapper = wrapper;
			// wrapper.Hero is dereferenced here for its Skills, so the wrapper must already have a
			// hero object.
			_effectsProducers = new List<IEntityEffectsProducer>
			{
				wrapper.Technologies,
				wrapper.Stats,
				wrapper.Artifact,
				wrapper.Sector,
				wrapper.Construction,
				wrapper.Items,
				wrapper.Alliance,
				AppModel.DailyEvents,
				wrapper.Hero,
				wrapper.Hero.Skills
			};
			_sectorStats = new EntityStats();

			// Subscriptions are made even for resident wrappers, which return below before any
			// table is built.
			SubscribeToProducers();

			// A resident wrapper leaves both tables empty here, so GetTroopStat returns
			// EntityStat.Empty for every id. After a producer update, InvalidateCache fills the
			// sector table and the hero entry but no other troop type.
			if (wrapper.IsResident)
			{
				return;
			}

			InitializeStats();
		}

		/// <summary>
		/// Troop types first, then sector stats, then the hero, which the troop loop skips.
		/// </summary>
		private void InitializeStats()
		{
			foreach (SceneObjectType sot in StaticData.Current.SceneObjectTypes)
			{
				InitializeSceneObjectStats(sot);
			}

			InitializeSectorStats();

			InitializeHeroStats();
		}

		private void InitializeSectorStats()
		{
			// InitializeSectorStat uses Dictionary.Add, which throws on a repeated key, and this
			// method runs again on every producer update, so the table must be emptied first.
			_sectorStats.Stats.Clear();

			InitializeSectorStat(EntityStatKindId.SectorDefense);
			InitializeSectorStat(EntityStatKindId.SectorIntelligenceDefense);
			InitializeSectorStat(EntityStatKindId.SectorMiningMoney);
			InitializeSectorStat(EntityStatKindId.SectorMiningUranium);
			InitializeSectorStat(EntityStatKindId.SectorMiningTitanite);
			InitializeSectorStat(EntityStatKindId.SectorMiningSilver);
			// Any stat given baseValue 1 also gets bonusMultiplier 1 through the zero fallback in
			// InitializeSectorStat. Stats left at the defaults get a base of 0 and a multiplier of
			// 0.
			InitializeSectorStat(EntityStatKindId.SectorMiningBiochips, baseValue: 1);
			InitializeSectorStat(EntityStatKindId.SectorConsumption, false);
			InitializeSectorStat(EntityStatKindId.SectorBuildingsConstructionSpeed, baseValue: 1);
			InitializeSectorStat(EntityStatKindId.SectorResearchSpeed, baseValue: 1);

			// Energy capacity, regeneration and squad size follow the hero's current level.
			// Because InvalidateCache calls this method on every producer update, a level change
			// is picked up at the next update.
			int heroLevel = _wrapper.Hero.Level;
			double heroEnergyCapacity = StaticData.Current.HeroData.HeroLevelInfoByLevel[heroLevel]
				.EnergyCapacityLimit;
			InitializeSectorStat(EntityStatKindId.HeroEnergyCapacityLimit,
				baseValue: heroEnergyCapacity);

			double heroEnergyRegeneration = StaticData.Current.HeroData.HeroLevelInfoByLevel[heroLevel]
				.EnergyRegenerationValue;
			InitializeSectorStat(EntityStatKindId.HeroEnergyRegeneration,
				baseValue: heroEnergyRegeneration);

			double heroDamagePerEnergy = StaticData.Current.HeroData.HeroDamagePerEnergy;
			InitializeSectorStat(EntityStatKindId.HeroDamagePerEnergy,
				baseValue: heroDamagePerEnergy);

			double heroCritChance = StaticData.Current.HeroData.BaseCritChance;
			// An explicit multiplier replaces the base-value fallback, so the crit chance
			// multiplier is 100 whatever the base crit chance is.
			InitializeSectorStat(EntityStatKindId.HeroCritChance, baseValue: heroCritChance,
				bonusMultiplier: 100);

			double heroCritDamage = StaticData.Current.HeroData.BaseCritDamage;
			// Fixed at 1 so that the multiplier does not take on the base crit damage value.
			InitializeSectorStat(EntityStatKindId.HeroCritDamage, baseValue: heroCritDamage,
				bonusMultiplier: 1);

			double heroSquadSize = StaticData.Current.HeroData.HeroLevelInfoByLevel[heroLevel]
				.SquadSize;
			InitializeSectorStat(EntityStatKindId.HeroSquadSize, baseValue: heroSquadSize);

			InitializeSectorStat(EntityStatKindId.HeroCraftSpeed, baseValue: 1);
			InitializeSectorStat(EntityStatKindId.HeroCraftExperience, baseValue: 1);
			InitializeSectorStat(EntityStatKindId.HeroCraftProbability, baseValue: 1);
			InitializeSectorStat(EntityStatKindId.HeroDurabilityLossReduction, baseValue: 1);
		}

		/// <summary>
		/// A bonusMultiplier of 0 means "not given" and falls back to baseValue, so a multiplier of
		/// exactly 0 is only possible together with a base of 0. For example, SectorMiningBiochips
		/// with base 1 gets multiplier 1, and SectorDefense with base 0 gets 0.
		/// </summary>
		private void InitializeSectorStat(EntityStatKindId kindId, bool isPositive = true,
			double baseValue = 0, double bonusMultiplier = 0)
		{
			if (bonusMultiplier.Equals(0))
			{
				bonusMultiplier = baseValue;
			}

			var stat = new EntityStat(kindId, baseValue, bonusMultiplier, null, isPositive, false);
			// Add throws if the kind is already present, which is why InitializeSectorStats clears
			// the table before adding.
			_sectorStats.Stats.Add(kindId, stat);
		}

		/// <summary>
		/// Runs at construction and again on every producer update, replacing the hero entry with
		/// one built at the hero's current level.
		/// </summary>
		private void InitializeHeroStats()
		{
			SceneObjectType heroSot = StaticData.GetObjectType(HeroSotId);
			InitializeTroopStat(heroSot, _wrapper.Hero.Level);
		}

		/// <summary>
		/// Only troop types get tables. The hero is left to InitializeHeroStats so that it is built
		/// at its real level and not at level 1.
		/// </summary>
		private void InitializeSceneObjectStats(SceneObjectType sot)
		{
			if (!sot.IsTroop || sot.Id == HeroSotId)
			{
				return;
			}

			InitializeTroopStat(sot);
		}

		/// <summary>
		/// Builds two tables per type. The regular Stats table holds base values from the level
		/// info, and the HeroSquadStats table holds squad variants linked to ancestor stats. Battle
		/// parameters must have at least four Defense entries, read in the order infantry,
		/// armoured, artillery, aerospace.
		/// </summary>
		private void InitializeTroopStat(SceneObjectType sot, int level = 1)
		{
			var stats = new EntityStats(sot);
			TroopsLevelInfo levelInfo = sot.TroopsInfo.GetLevelInfo(level);
			BattleParameters troopBP = levelInfo.BattleParameters;
			// The type may have no saleable info, and then saleableInfo is null.
			SaleableLevelInfo saleableInfo = sot.SaleableInfo?.GetLevelInfo(level);

			bool isMissile = sot.TroopsInfo != null &&
				sot.TroopsInfo.GroupId == TroopsGroupId.Missile;
			double averageDefence = troopBP.GetAverageDefence();
			// Event, outpost and red units, and strategists, get a training time of 0. Choosing 0
			// when saleableInfo is null also keeps ConstructionSeconds from being read on a null.
			bool isEventOrOutPostOrRedUnit = saleableInfo == null || sot.IsStrategist ||
				sot.TroopsInfo.IsRedUnit == true;

			// Every regular combat stat of a missile is created with noEffects set.
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsAttack, false,
				troopBP.Attack, noEffects: isMissile);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsDefenseInfantry, false,
				troopBP.Defense[0].Defense, noEffects: isMissile);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsDefenseArmoured, false,
				troopBP.Defense[1].Defense, noEffects: isMissile);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsDefenseArtillery, false,
				troopBP.Defense[2].Defense, noEffects: isMissile);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsDefenseAerospace, false,
				troopBP.Defense[3].Defense, noEffects: isMissile);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsDefenseAvg, false,
				averageDefence, noEffects: isMissile);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsIntelligence, false,
				troopBP.Intelligence, noEffects: isMissile);
			// Consumption is the absolute money amount of the level's resources and is marked as
			// not positive.
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsConsumption, false,
				Math.Abs(levelInfo.Resources.Money), isPositive: false, noEffects: isMissile);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsTrainingTime, false,
				isEventOrOutPostOrRedUnit ? 0 : saleableInfo.ConstructionSeconds,
				isPositive: false, noEffects: isMissile);
			// Shop cost is kept as a Resources value with a numeric base of 0, and it is null for
			// types that are not saleable.
			Resources shopCost = saleableInfo?.Price;
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsShopCost, false, 0,
				baseValueResources: shopCost, isPositive: false, noEffects: isMissile);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsSpeed, false,
				baseValue: levelInfo.Speed, noEffects: isMissile);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsResourcesCapacity, false,
				baseValue: levelInfo.ResourcesCapacity, noEffects: isMissile);
			// Added only for a negative Antigen, and stored as a positive amount: an Antigen of
			// -30 gives a base of 30.
			if (levelInfo.Antigen < 0)
			{
				InitializeSceneObjectStat(stats, EntityStatKindId.TroopsMutationCost, false,
					baseValue: -levelInfo.Antigen, isPositive: false, noEffects: false);
			}

			// Strategic stats exist only for types with support parameters. Each max stat is added
			// only when its parameter group is present, while capacity is always added.
			if (sot.TroopsInfo.SupportParameters != null)
			{
				SupportParameters supportParameters = sot.TroopsInfo.SupportParameters;
				if (supportParameters.Attack != null)
				{
					InitializeSceneObjectStat(stats, EntityStatKindId.StrategicMaxAttack, false,
						baseValue: supportParameters.MaxAttack);
				}

				if (supportParameters.Defense != null)
				{
					InitializeSceneObjectStat(stats, EntityStatKindId.StrategicMaxDefInfantry,
						false, baseValue: supportParameters.MaxDefence);
					InitializeSceneObjectStat(stats, EntityStatKindId.StrategicMaxDefArmoured,
						false, baseValue: supportParameters.MaxDefence);
					InitializeSceneObjectStat(stats, EntityStatKindId.StrategicMaxDefArtillery,
						false, baseValue: supportParameters.MaxDefence);
					InitializeSceneObjectStat(stats, EntityStatKindId.StrategicMaxDefAerospace,
						false, baseValue: supportParameters.MaxDefence);
				}

				if (supportParameters.Intelligence != null)
				{
					InitializeSceneObjectStat(stats, EntityStatKindId.StrategicMaxIntelligence, false,
						baseValue: supportParameters.MaxIntelligence);
				}

				InitializeSceneObjectStat(stats, EntityStatKindId.StrategicCapacity, false,
					baseValue: supportParameters.Capacity);
			}

			// The four HeroSquad* stats go into the regular table (isHeroSquad false) and are
			// returned so that the squad variants below can use them as effect ancestors.
			EntityStat hsa = InitializeSceneObjectStat(stats, EntityStatKindId.HeroSquadAttack, false,
				baseValue: troopBP.Attack);
			EntityStat hsda = InitializeSceneObjectStat(stats, EntityStatKindId.HeroSquadDefenseAvg,
				false, baseValue: averageDefence);
			EntityStat hss = InitializeSceneObjectStat(stats, EntityStatKindId.HeroSquadSpeed, false,
				baseValue: levelInfo.Speed);
			EntityStat hstrc = InitializeSceneObjectStat(stats,
				EntityStatKindId.HeroSquadTroopsResourcesCapacity, false,
				baseValue: levelInfo.ResourcesCapacity);
			// These squad variants share kind ids with regular stats but go into HeroSquadStats,
			// so they do not overwrite them. All five defence kinds share hsda as their ancestor.
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsAttack, true,
				baseValue: troopBP.Attack, ancestor: hsa);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsDefenseInfantry, true,
				baseValue: troopBP.Defense[0].Defense, ancestor: hsda);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsDefenseArmoured, true,
				baseValue: troopBP.Defense[1].Defense, ancestor: hsda);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsDefenseArtillery, true,
				baseValue: troopBP.Defense[2].Defense, ancestor: hsda);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsDefenseAerospace, true,
				baseValue: troopBP.Defense[3].Defense, ancestor: hsda);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsDefenseAvg, true,
				baseValue: averageDefence, ancestor: hsda);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsSpeed, true,
				baseValue: levelInfo.Speed, ancestor: hss);
			InitializeSceneObjectStat(stats, EntityStatKindId.TroopsResourcesCapacity, true,
				baseValue: levelInfo.ResourcesCapacity, ancestor: hstrc);

			// The indexer write replaces an earlier table for the same id, which is how the hero
			// entry is refreshed on each update.
			_troopsStatsById[sot.Id] = stats;
		}

		/// <summary>
		/// Creates one stat, using the same zero-multiplier fallback as the sector version.
		/// isHeroSquad picks the table, the indexer write overwrites any stat of the same kind in
		/// that table, and the stat is returned so it can serve as an ancestor.
		/// </summary>
		private static EntityStat InitializeSceneObjectStat(EntityStats stats,
			EntityStatKindId kindId, bool isHeroSquad, double baseValue,
			double bonusMultiplier = 0, Resources baseValueResources = null, bool isPositive = true,
			bool noEffects = false, EntityStat ancestor = null)
		{
			if (bonusMultiplier.Equals(0))
			{
				bonusMultiplier = baseValue;
			}

			var stat = new EntityStat(kindId, ancestor, baseValue, bonusMultiplier,
				baseValueResources, isPositive, noEffects);
			if (isHeroSquad)
			{
				stats.HeroSquadStats[kindId] = stat;
			}
			else
			{
				stats.Stats[kindId] = stat;
			}

			return stat;
		}

		/// <summary>
		/// An unknown type id gives EntityStat.Empty rather than null. The squad flag is passed on
		/// to EntityStats.GetStat together with this manager.
		/// </summary>
		public EntityStat GetTroopStat(int sotId, EntityStatKindId statKindId,
			bool includeHeroSquadStats = false)
		{
			EntityStats stats;
			return _troopsStatsById.TryGetValue(sotId, out stats)
				? stats.GetStat(this, statKindId, includeHeroSquadStats)
				: EntityStat.Empty;
		}

		/// <summary>
		/// Cache is called with the wrapper on every read, not only on the first one.
		/// </summary>
		public EntityStat GetSectorStat(EntityStatKindId statKindId)
		{
			EntityStat stat = _sectorStats.GetStat(this, statKindId);
			stat.Cache(_wrapper);
			return stat;
		}

		/// <summary>
		/// Hero stats live in the troop table under HeroSotId and are read without squad stats.
		/// </summary>
		public EntityStat GetHeroStat(EntityStatKindId statKindId)
		{
			return GetTroopStat(HeroSotId, statKindId);
		}

		/// <summary>
		/// Compares the four defence values as read for a non-own owner and keeps the first
		/// strictly greatest. Values 10, 15, 15, 5 give the armoured stat. If no value is above 0,
		/// the infantry stat is returned.
		/// </summary>
		public EntityStat GetMostEffectiveDefStat(int sotId)
		{
			EntityStat[] defEffects =
			{
				GetTroopStat(sotId, EntityStatKindId.TroopsDefenseInfantry),
				GetTroopStat(sotId, EntityStatKindId.TroopsDefenseArmoured),
				GetTroopStat(sotId, EntityStatKindId.TroopsDefenseArtillery),
				GetTroopStat(sotId, EntityStatKindId.TroopsDefenseAerospace)
			};

			double maxEffectValue = 0;
			EntityStat maxEffect = defEffects[0];
			foreach (EntityStat effect in defEffects)
			{
				if (effect.GetValue(false) > maxEffectValue)
				{
					maxEffectValue = effect.GetValue(false);
					maxEffect = effect;
				}
			}

			return maxEffect;
		}

		/// <summary>
		/// Returns the slowest speed across the main troops, the hero squad (read with squad stats)
		/// and every support group. With no troops in any of them, the result stays
		/// double.MaxValue.
		/// </summary>
		public double GetSpeed(TroopsPayload payload, bool isOwn)
		{
			double speed = double.MaxValue;
			if (payload.Troops != null)
			{
				speed = GetSpeed(payload.Troops, isOwn);
			}
			if (!payload.HeroSquadIsNullOrEmpty)
			{
				speed = GetSpeed(payload.HeroSquad.Troops, isOwn, speed, true);
			}

			if (payload.SupportTroops != null)
			{
				foreach (SupportTroops support in payload.SupportTroops)
				{
					// Support troops are always read as not own, whatever isOwn is.
					speed = GetSpeed(support.Troops, false, speed);
				}
			}

			return speed;
		}

		/// <summary>
		/// Takes the minimum per-unit speed over the types listed. The unit count is not used, so a
		/// type listed with a count of 0 still lowers the result. The speed parameter lets callers
		/// chain groups.
		/// </summary>
		public double GetSpeed(Troops.Troops troops, bool isOwn,
			double speed = double.MaxValue, bool includeHeroSquadStats = false)
		{
			foreach (var i in troops.CountByType)
			{
				double effectValue =
					GetTroopStat(i.Key, EntityStatKindId.TroopsSpeed, includeHeroSquadStats).GetValue(isOwn);
				if (effectValue < speed)
				{
					speed = effectValue;
				}
			}

			return speed;
		}

		/// <summary>
		/// Each type's per-unit capacity is truncated to long before it is multiplied by the count.
		/// Ten units of 12.7 give 120, not 127. A null troops object or a null count map gives 0.
		/// </summary>
		public long GetResourceCapacity(Troops.Troops troops, bool isOwn,
			bool includeHeroSquadStats = false)
		{
			if (troops == null || troops.CountByType == null)
			{
				return 0;
			}

			long resourceCapacity = 0;
			foreach (var i in troops.CountByType)
			{
				resourceCapacity += i.Value *
					(long)GetTroopStat(i.Key, EntityStatKindId.TroopsResourcesCapacity,
						includeHeroSquadStats).GetValue(isOwn);
			}

			return resourceCapacity;
		}

		/// <summary>
		/// Adds the active-effect bonus of the squad capacity stat times the unit count. That stat
		/// lives in the regular table, so the squad flag is not needed. troops must not be null.
		/// </summary>
		public double GetHeroBonusResourceCapacity(Troops.Troops troops)
		{
			double heroBonusResourceCapacity = 0;
			foreach (var i in troops.CountByType)
			{
				heroBonusResourceCapacity +=
					(GetTroopStat(i.Key, EntityStatKindId.HeroSquadTroopsResourcesCapacity)
						.BonusValueActiveEffects * i.Value);
			}

			return heroBonusResourceCapacity;
		}

		/// <summary>
		/// Rebuilds BaseEffects from the producers, using sector effects when sot is null and troop
		/// effects otherwise. It then moves up to the ancestor while the ancestor is awaiting
		/// recalculation and is not the stat itself, which stops a self-link from looping forever.
		/// A stat that ignores effects gets an empty list and ends the walk without visiting its
		/// ancestor.
		/// </summary>
		public void RecalculateEffects(SceneObjectType sot, EntityStat stat)
		{
			while (true)
			{
				if (stat.IgnoreEffects)
				{
					stat.BaseEffects = new List<EntityStatEffect>();
					return;
				}
				stat.BaseEffects = sot == null
					? BuildAppliedSectorEffects(stat.StatKindId)
					: BuildAppliedSceneObjectEffects(stat.StatKindId, sot);

				if (stat.EffectsAncestor == null || !stat.EffectsAncestor.AwaitingRecalculation ||
					stat.EffectsAncestor == stat)
				{
					break;
				}

				stat = stat.EffectsAncestor;
			}
		}

		/// <summary>
		/// The hero entry is replaced before every troop table is invalidated, so the new hero
		/// table is invalidated too. Other troop tables keep the base values from construction and
		/// only lose their cached effects.
		/// </summary>
		private void InvalidateCache()
		{
			InitializeHeroStats();
			InitializeSectorStats();
			_troopsStatsById.Values.Foreach(stats => stats.Invalidate());
		}

		/// <summary>
		/// Affects only the sector table.
		/// </summary>
		public void Recache(EntityStatKindId stat)
		{
			_sectorStats.Recache(_wrapper, stat);
		}

		public void SetNormalized()
		{
			NeedsNormalization = false;
		}

		/// <summary>
		/// Each producer may return null for either event list. Both kinds of event go to the same
		/// handler, and the scene-object overload drops its argument.
		/// </summary>
		private void SubscribeToProducers()
		{
			foreach (IEntityEffectsProducer producer in _effectsProducers)
			{
				List<UserEvent> chEventsCommon;
				List<UserEvent<SceneObject>> chEventsSots;
				producer.GetProducerUpdatedEvents(out chEventsCommon, out chEventsSots);
				if (chEventsCommon != null)
				{
					foreach (UserEvent e in chEventsCommon)
					{
						e.Subscribe(OnProducerUpdatedHandler);
					}
				}

				if (chEventsSots != null)
				{
					foreach (UserEvent<SceneObject> e in chEventsSots)
					{
						e.Subscribe(OnProducerUpdatedHandler);
					}
				}
			}
		}

		private void OnProducerUpdatedHandler(UserReadContext userContext, SceneObject arg)
		{
			OnProducerUpdatedHandler(userContext);
		}

		/// <summary>
		/// The tables are rebuilt before OnChanged is enqueued, so anything handling it reads fresh
		/// stats.
		/// </summary>
		private void OnProducerUpdatedHandler(UserReadContext userContext)
		{
			InvalidateCache();
			OnChanged.Enqueue();
			NeedsNormalization = true;
		}

		/// <summary>
		/// Joins every producer's effects in producer order, skipping producers that return null.
		/// </summary>
		private List<EntityStatEffect> BuildAppliedSceneObjectEffects(
			EntityStatKindId statKind, SceneObjectType sot)
		{
			var appliedEffects = new List<EntityStatEffect>();
			foreach (IEntityEffectsProducer producer in _effectsProducers)
			{
				IEnumerable<EntityStatEffect> producedEffects =
					producer.ProduceTroopEffects(statKind, sot);
				if (producedEffects != null)
				{
					appliedEffects.AddRange(producedEffects);
				}
			}

			return appliedEffects;
		}

		private List<EntityStatEffect> BuildAppliedSectorEffects(EntityStatKindId statKind)
		{
			var appliedEffects = new List<EntityStatEffect>();
			foreach (IEntityEffectsProducer producer in _effectsProducers)
			{
				IEnumerable<EntityStatEffect> producedEffects = producer.ProduceSectorEffects(statKind);
				if (producedEffects != null)
				{
					appliedEffects.AddRange(producedEffects);
				}
			}

			return appliedEffects;
		}

		/// <summary>
		/// A null payload gives all three kinds at 0. Otherwise the main troops and the hero squad,
		/// read with squad stats, are summed. Support troops are not counted here.
		/// </summary>
		public Dictionary<TroopsKindId, long> CalculateTroopsPower(TroopsPayload troopsPayload,
			long ownerUserId)
		{
			if (troopsPayload == null)
			{
				return CreateEmptyTroopsPower();
			}

			Dictionary<TroopsKindId, long> mainTroopsPower =
				CalculateTroopsPower(troopsPayload.Troops, ownerUserId);
			if (troopsPayload.HeroSquadIsNullOrEmpty)
			{
				return mainTroopsPower;
			}

			Dictionary<TroopsKindId, long> squadPower =
				CalculateTroopsPower(troopsPayload.HeroSquad.Troops, ownerUserId, true);

			// mainTroopsPower is changed in place and returned.
			return AddSecondTroopsPowerToFirst(mainTroopsPower, squadPower);
		}

		public Dictionary<TroopsKindId, long> CalculateTroopsPower(Troops.Troops troops, long userId,
			bool useHeroSquadStat = false)
		{
			if (troops == null)
			{
				return CreateEmptyTroopsPower();
			}

			return CalculateTroopsPower(troops.CountByType, userId, useHeroSquadStat);
		}

		/// <summary>
		/// countByType must not be null. userId 0 switches off the notes lookup and counts as own
		/// only when the current user id is 0 as well.
		/// </summary>
		public Dictionary<TroopsKindId, long> CalculateTroopsPower(Dictionary<int, long> countByType,
			long userId = 0, bool useHeroSquadStat = false)
		{
			bool isOwn = userId == _currentUserId;
			double attack = 0;
			double defence = 0;
			double intelligence = 0;
			foreach (KeyValuePair<int, long> troops in countByType)
			{
				//useHeroSquadStat shouldn't be applied to hero
				var isSquadHeroStat = troops.Key != HeroSotId && useHeroSquadStat;

				int sotId = troops.Key;
				SceneObjectType sot = StaticData.GetObjectType(sotId);
				// For another user's hero with a note, static level data is used instead of this
				// user's effect-adjusted stats. A null HeroLevel means level 1, so index 0, and a
				// note with HeroLevel 5 reads LevelInfos[4]. This branch ignores the count and
				// adds no intelligence.
				if ((troops.Key == HeroSotId) && !isOwn && (userId != 0) &&
					AppModel.UserNotes[userId] != null)
				{
					int heroLevelInfoIndex = (AppModel.UserNotes[userId].HeroLevel ?? 1) - 1;
					attack += sot.TroopsInfo.LevelInfos[heroLevelInfoIndex].BattleParameters.Attack;
					defence += sot.TroopsInfo.LevelInfos[heroLevelInfoIndex].BattleParameters.GetAverageDefence();
				}
				else
				{
					// Per-unit value times count. Intelligence is added only for Recon types.
					attack += GetTroopStat(sotId, EntityStatKindId.TroopsAttack, isSquadHeroStat)
						.GetValue(isOwn) * troops.Value;
					defence += GetTroopStat(sotId, EntityStatKindId.TroopsDefenseAvg, isSquadHeroStat)
						.GetValue(isOwn) * troops.Value;
					if (sot.TroopsInfo.KindId == TroopsKindId.Recon)
					{
						intelligence +=
							GetTroopStat(sotId, EntityStatKindId.TroopsIntelligence, isSquadHeroStat)
								.GetValue(isOwn) * troops.Value;
					}
				}

				// Strategy units with support parameters add a bonus that the wrapper's troop
				// model works out from the supported troops in this same map. The bonus always
				// comes from this manager's own wrapper, whatever userId is.
				var troopsId = (TroopsTypeId)troops.Key;
				if (troopsId.IsStrategyUnit() && sot.TroopsInfo.SupportParameters != null)
				{
					var supportedGroup = sot.TroopsInfo.SupportParameters.GetSupportedGroup(sot.TroopsInfo.KindId);

					// Without a supported group nothing is added, and since this is the last step
					// of the loop body, continue skips nothing else.
					if (supportedGroup == null)
					{
						continue;
					}

					var supportedTroops = countByType
						.Where(c => supportedGroup.Contains(c.Key))
						.ToDictionary(x => x.Key, x => x.Value);

					var strTroops = _wrapper.Troops.GetStrategyExistingSupportGroup(sot, supportedTroops,
						troops.Value);
					var strBonus =
						_wrapper.Troops.GetStrategyCurrentBonus(sot, strTroops);

					// The bonus goes to the power kind of the unit itself. Any other kind adds
					// nothing.
					switch (sot.TroopsInfo.KindId)
					{
						case TroopsKindId.Attacking:
							attack += strBonus;
							break;
						case TroopsKindId.Defensive:
							defence += strBonus;
							break;
						case TroopsKindId.Recon:
							intelligence += strBonus;
							break;
					}
				}
			}

			// Totals stay doubles until here and are truncated toward zero only once.
			return new Dictionary<TroopsKindId, long>
			{
				{ TroopsKindId.Attacking, (long) attack },
				{ TroopsKindId.Defensive, (long) defence },
				{ TroopsKindId.Recon, (long) intelligence }
			};
		}

		/// <summary>
		/// Adds the active-effect bonus of the squad attack and squad average defence stats times
		/// the count. No recon entry is produced, and troops must not be null.
		/// </summary>
		public Dictionary<TroopsKindId, double> CalculateHeroSquadTroopsPowerBonus(
			Troops.Troops troops, bool isOwn)
		{
			double attack = 0;
			double defence = 0;
			foreach (KeyValuePair<int, long> troopsCount in troops.CountByType)
			{
				int sotId = troopsCount.Key;
				attack += GetTroopStat(sotId, EntityStatKindId.HeroSquadAttack, true)
					.BonusValueActiveEffects * troopsCount.Value;
				defence += GetTroopStat(sotId, EntityStatKindId.HeroSquadDefenseAvg, true)
					.BonusValueActiveEffects * troopsCount.Value;
			}

			return new Dictionary<TroopsKindId, double>
			{
				{ TroopsKindId.Attacking, attack },
				{ TroopsKindId.Defensive, defence }
			};
		}

		public Dictionary<TroopsKindId, long> CalculateTroopsPower(Unit unit)
		{
			return CalculateTroopsPower(unit.TroopsPayload, unit.OwnerUserId);
		}

		/// <summary>
		/// Adds up each unit's totals. An empty list gives all three kinds at 0.
		/// </summary>
		public Dictionary<TroopsKindId, long> CalculateTroopsPower(List<Unit> units)
		{
			long attack = 0;
			long defence = 0;
			long intelligence = 0;
			foreach (Unit unit in units)
			{
				Dictionary<TroopsKindId, long> power = CalculateTroopsPower(unit);
				attack += power[TroopsKindId.Attacking];
				defence += power[TroopsKindId.Defensive];
				intelligence += power[TroopsKindId.Recon];
			}

			return new Dictionary<TroopsKindId, long>
			{
				{ TroopsKindId.Attacking, attack },
				{ TroopsKindId.Defensive, defence },
				{ TroopsKindId.Recon, intelligence }
			};
		}

		/// <summary>
		/// Changes first in place, adding a kind missing from first and summing a kind present in
		/// both, then returns first.
		/// </summary>
		public Dictionary<TroopsKindId, long> AddSecondTroopsPowerToFirst(
			Dictionary<TroopsKindId, long> first, Dictionary<TroopsKindId, long> second)
		{
			foreach (KeyValuePair<TroopsKindId, long> typedPower in second)
			{
				if (first.ContainsKey(typedPower.Key))
				{
					first[typedPower.Key] += typedPower.Value;
				}
				else
				{
					first.Add(typedPower.Key, typedPower.Value);
				}
			}

			return first;
		}

		private static Dictionary<TroopsKindId, long> CreateEmptyTroopsPower()
		{
			return new Dictionary<TroopsKindId, long>
			{
				{ TroopsKindId.Attacking, 0 },
				{ TroopsKindId.Defensive, 0 },
				{ TroopsKindId.Recon, 0 }
			};
		}

		/// <summary>
		/// Used by GetFilteredStats to keep all effects, only active ones, or only inactive ones,
		/// based on each effect's IsActive.
		/// </summary>
		public enum StatEffectsByActivation
		{
			All,
			Active,
			Inactive
		}

		/**
		 * statKindIds nullable
		 * sources nullable
		 */
		public Dictionary<KeyValuePair<EntityStatKindId, int?>, EntityStat> GetFilteredStats(
			EntityStatKindId[] statKindIds, StatEffectsByActivation byActivation = StatEffectsByActivation.All,
			EffectSourceKindId[] sources = null)
		{
			// Keys pair a stat kind with a scene object type id, or with null for a sector stat. A
			// null statKindIds selects every stat.
			var effectEntities = new Dictionary<KeyValuePair<EntityStatKindId, int?>, EntityStat>();

			Dictionary<KeyValuePair<EntityStatKindId, int?>, EntityStat> entityEffects = 
				statKindIds.IsNullOrEmpty() ? BuildAllStats() : BuildAllStats(statKindIds);

			foreach (var entry in entityEffects)
			{
				if (statKindIds != null)
				{
					if (!statKindIds.Contains(entry.Key.Key))
					{
						continue;
					}
				}

				// The filtering works on a DirectClone, with ancestor effects folded into its base
				// list first. Removing effects below therefore affects only the clone, and squad
				// stats also show their ancestors' effects.
				EntityStat stat = entry.Value.DirectClone();
				stat.CacheAncestorsEffectsToBase();
				// A null sources array applies no source filter, and All applies no activation
				// filter.
				stat.BaseEffects.RemoveAll(effect =>
				{
					if (sources != null && !sources.Contains(effect.Source))
					{
						return true;
					}

					if ((byActivation == StatEffectsByActivation.Active && !effect.IsActive) ||
						(byActivation == StatEffectsByActivation.Inactive && effect.IsActive))
					{
						return true;
					}

					return false;
				});

				// A stat left with no effects after filtering is left out of the result.
				if (stat.BaseEffects.Count == 0)
				{
					continue;
				}

				effectEntities.Add(entry.Key, stat);
			}

			return effectEntities;
		}

		/**
		 * statKindIds nullable
		 * sources nullable
		 */
		public List<EntityStat> GetFilteredStatsAndGroupEffects(EntityStatKindId[] statKindIds,
			StatEffectsByActivation byActivation = StatEffectsByActivation.All, params EffectSourceKindId[] sources)
		{
			Dictionary<KeyValuePair<EntityStatKindId, int?>, EntityStat> effectEntities =
				GetFilteredStats(statKindIds, byActivation, sources);
			// GroupEffects removes effects from the clones' BaseEffects while it groups them.
			return GroupEffects(effectEntities);
		}

		/// <summary>
		/// Looks at troop types with TroopsInfo that have a table, using only the regular table's
		/// kinds, not squad stats. It then adds the sector stats under a null id. Only stats with
		/// at least one applied effect are kept.
		/// </summary>
		private Dictionary<KeyValuePair<EntityStatKindId, int?>, EntityStat> BuildAllStats()
		{
			var allStats = new Dictionary<KeyValuePair<EntityStatKindId, int?>, EntityStat>();
			foreach (SceneObjectType sot in StaticData.Current.SceneObjectTypes)
			{
				if (sot.TroopsInfo == null)
				{
					continue;
				}

				EntityStats troopsStat;
				if (!_troopsStatsById.TryGetValue(sot.Id, out troopsStat))
				{
					continue;
				}

				foreach (EntityStatKindId statId in troopsStat.Stats.Keys)
				{
					EntityStat stat = GetTroopStat(sot.Id, statId);
					if (stat == null || !AotFixes.AotAny(stat.AppliedEffects))
					{
						continue;
					}

					var troopsStatTpl =
						new KeyValuePair<EntityStatKindId, int?>(statId, sot.Id);
					allStats.Add(troopsStatTpl, stat);
				}
			}

			foreach (EntityStatKindId statId in _sectorStats.Stats.Keys)
			{
				// GetSectorStat also calls Cache on each stat it reads here.
				EntityStat stat = GetSectorStat(statId);
				if (stat == null || !AotFixes.AotAny(stat.AppliedEffects))
				{
					continue;
				}

				var troopsStatTpl =
					new KeyValuePair<EntityStatKindId, int?>(statId, null);
				allStats.Add(troopsStatTpl, stat);
			}

			return allStats;
		}

		/// <summary>
		/// Tries every scene object type for each requested kind. Types without a table give
		/// EntityStat.Empty and are kept only if that stat has applied effects. statKindIds must
		/// not repeat a kind, because a repeat adds the same key again and Add throws.
		/// </summary>
		private Dictionary<KeyValuePair<EntityStatKindId, int?>, EntityStat> BuildAllStats(
			EntityStatKindId[] statKindIds)
		{
			var allStats = new Dictionary<KeyValuePair<EntityStatKindId, int?>, EntityStat>();
			foreach (EntityStatKindId statId in statKindIds)
			{
				foreach (SceneObjectType sot in StaticData.Current.SceneObjectTypes)
				{
					var troopsStatTpl = new KeyValuePair<EntityStatKindId, int?>(statId, sot.Id);
					EntityStat stat = GetTroopStat(sot.Id, statId);
					if (stat != null && AotFixes.AotAny(stat.AppliedEffects))
					{
						allStats.Add(troopsStatTpl, stat);
					}
				}

				var sectorStatTpl = new KeyValuePair<EntityStatKindId, int?>(statId, null);
				EntityStat sectorStat = GetSectorStat(statId);
				if (sectorStat != null && AotFixes.AotAny(sectorStat.AppliedEffects))
				{
					allStats.Add(sectorStatTpl, sectorStat);
				}
			}

			return allStats;
		}

		/// <summary>
		/// Splits each stat's effects into one clone per TroopsFilterId. A (stat kind, filter) pair
		/// is built only once: if an earlier entry already produced it, this entry's effects for
		/// that filter are skipped. Entry A (attack) with filters X, Y, X gives an X group with two
		/// effects and a Y group, and a later attack entry holding only X adds nothing.
		/// </summary>
		private static List<EntityStat> GroupEffects(
			Dictionary<KeyValuePair<EntityStatKindId, int?>, EntityStat> effectEntities)
		{
			var groupedStats = new List<EntityStat>();

			foreach (KeyValuePair<KeyValuePair<EntityStatKindId, int?>, EntityStat> pair in
				effectEntities)
			{
				List<EntityStatEffect> effects = pair.Value.BaseEffects;

				for (int i = effects.Count - 1; i >= 0; i--)
				{
					var alreadyGrouped = false;
					foreach (EntityStat alreadyFilteredEntity in groupedStats)
					{
						// Every grouped clone has at least one effect, so reading BaseEffects[0]
						// is always in range.
						if (alreadyFilteredEntity.StatKindId != pair.Key.Key ||
							effects[i].TroopsFilterId !=
							alreadyFilteredEntity.BaseEffects[0].TroopsFilterId)
						{
							continue;
						}

						alreadyGrouped = true;
						break;
					}

					if (alreadyGrouped)
					{
						continue;
					}

					TroopsFilterId? filterId = effects[i].TroopsFilterId;
					EntityStat effectsClone = pair.Value.DirectClone();
					effectsClone.BaseEffects = new List<EntityStatEffect>();
					// Walking backwards lets RemoveAt run without shifting unvisited indexes, and
					// it stores the group's effects in reverse order.
					for (int j = effects.Count - 1; j >= 0; j--)
					{
						if (effects[j].TroopsFilterId != filterId) continue;

						effectsClone.BaseEffects.Add(effects[j]);
						effects.RemoveAt(j);
					}

					groupedStats.Add(effectsClone);
					// Effects that were moved have been removed, so the outer loop restarts from
					// the new last index after its own decrement.
					i = effects.Count;
				}
			}

			return groupedStats;
		}

		/// <summary>
		/// Both passes filter to hero item and hero skill sources, and active groups come before
		/// inactive ones. A null statKindIds covers every stat.
		/// </summary>
		public List<EntityStat> FetchHeroEffects(
			EntityStatKindId[] statKindIds = null)
		{
			var sources = new[]
			{
				EffectSourceKindId.HeroItem,
				EffectSourceKindId.HeroSkill
			};

			List<EntityStat> actives = GetFilteredStatsAndGroupEffects(statKindIds,
				StatEffectsByActivation.Active, sources);
			List<EntityStat> inactives = GetFilteredStatsAndGroupEffects(statKindIds,
				StatEffectsByActivation.Inactive, sources);

			actives.AddRange(inactives);
			return actives;
		}

		/// <summary>
		/// Returns the sector stat's value read as the user's own.
		/// </summary>
		public double GetStatValue(EntityStatKindId statKindId)
		{
			EntityStat stat = GetSectorStat(statKindId);
			return stat.GetValue(true);
		}

		/// <summary>
		/// Reads the sector table first and falls back to the hero's troop stat when that gives an
		/// empty stat. If both are empty, it returns 0.
		/// </summary>
		public double HeroGetCharacteristic(EntityStatKindId kindId)
		{
			EntityStat stat = GetSectorStat(kindId);

			if (stat.IsEmpty)
			{
				stat = GetHeroStat(kindId);
			}

			return stat.IsEmpty ? 0 : stat.GetValue(true);
		}

		public double HeroGetEnergyRegenerationRounded()
		{
			// Math.Round defaults to rounding half to even, so 2.25 gives 2.2.
			return Math.Round(HeroGetCharacteristic(EntityStatKindId.HeroEnergyRegeneration), 1);
		}

		/// <summary>
		/// A dead hero makes every stat inactive, and a hero in the sector makes every stat active.
		/// In the bunker or out of the sector, only kinds missing from
		/// InactiveWhenHeroNotInSectorEffects stay active, and any other state throws.
		/// </summary>
		public static bool IsHeroStatActive(HeroState heroState, EntityStatKindId stat)
		{
			switch (heroState)
			{
				case HeroState.Dead:
					return false;
				case HeroState.InSector:
					return true;
				case HeroState.InBunker:
				case HeroState.OutOfSector:
					return Array.IndexOf(InactiveWhenHeroNotInSectorEffects, stat) == -1;
				default:
					throw new ClientLogicException("EntityEffectsManager. Unknown hero state: " +
						heroState);
			}
		}
	}
}
