using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;

namespace Assets.Model.Base.Gameplay.EntityEffects.Data
{
	/// <summary>
	/// The stats of one entity, a troop type or the sector, keyed by stat kind.
	/// </summary>
	public class EntityStatsInfo
	{
		public EntityKindId Kind;

		/// <summary>
		/// Scene object type id of a troop; unset for the sector.
		/// </summary>
		public int Id;

		public SceneObjectType SotType;

		public Dictionary<EntityStatKindId, EntityStat> Stats;

		/// <summary>
		/// A kind the entity does not have gives the shared empty stat.
		/// </summary>
		public EntityStat GetStat(EntityStatKindId kindId)
		{
			EntityStat stat;
			return Stats != null && Stats.TryGetValue(kindId, out stat) ? stat : EntityStat.Empty;
		}

		public void Cache(UserWrapper user)
		{
			foreach (var stat in Stats.Values)
			{
				stat.Cache(user);
			}
		}
	}
}
