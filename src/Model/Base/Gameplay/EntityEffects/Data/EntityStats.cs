/*
 * Groups the stats of one scene object type by kind, in a regular table and a hero-squad table.
 * GetStat prefers a hero-squad entry when asked, falls back to the regular one and then to
 * EntityStat.Empty, and passes invalidated stats to the effects manager before returning them.
 * Invalidate resets both tables, while Cache and Recache apply values taken from the user.
 */
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.EntityEffects.Data
{
	public class EntityStats
	{
		public EntityStats()
		{
			Stats = new Dictionary<EntityStatKindId, EntityStat>();
			HeroSquadStats = new Dictionary<EntityStatKindId, EntityStat>();
		}

		public EntityStats(SceneObjectType sot) : this()
		{
			SoType = sot;
		}

		public Dictionary<EntityStatKindId, EntityStat> Stats { get; private set; }
		public Dictionary<EntityStatKindId, EntityStat> HeroSquadStats { get; private set; }
		public readonly SceneObjectType SoType;


		public void Invalidate()
		{
			//cache is now invalid
			foreach (var stat in Stats.Values)
			{
				stat.Invalidate();
			}
			foreach (var stat in HeroSquadStats.Values)
			{
				stat.Invalidate();
			}
		}

		public EntityStat GetStat(EntityEffectsManager manager, EntityStatKindId kindId, bool includeHeroSquad = false)
		{
			EntityStat stat = null;

			if (includeHeroSquad)
			{
				// If there is no hero-squad entry, stat stays null and the regular table is tried.
				HeroSquadStats.TryGetValue(kindId, out stat);
			}

			if (stat == null)
			{
				Stats.TryGetValue(kindId, out stat);
			}

			if (stat == null)
			{
				return EntityStat.Empty;
			}

			if (stat.AwaitingRecalculation)
			{
				//effects - dynamic recalculation
				manager.RecalculateEffects(SoType, stat);
			}

			return stat;
		}

		public void Recache(UserWrapper user, EntityStatKindId kindId)
		{
			//effects - manual recalculation
			var stat = GetStat(user.EntityEffects, kindId);
			// GetStat runs first, so effects are recalculated before Cache overrides values. Only
			// the regular table is searched.
			stat.Cache(user);
		}

		public void Cache(UserWrapper user)
		{
			// Only regular stats are cached; hero-squad stats are left unchanged.
			foreach (var stat in Stats.Values)
			{
				stat.Cache(user);
			}
		}

		public override string ToString()
		{
			return string.Format("{0} stats:{1}", SoType.Id, Stats.Count);
		}
	}
}
