/*
 * Maps stat kinds to their descriptive info read from JSON.
 */
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Json;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data {
	public class StaticStatTypeData
	{
		[Json.Json("sti")]
		public Dictionary<EntityStatKindId, StatTypeInfo> StatTypeInfoById;

		public StatTypeInfo GetStatTypeInfo(EntityStatKindId statTypeId)
		{
			// Checking ContainsKey first gives null for an absent kind instead of throwing.
			return StatTypeInfoById.ContainsKey(statTypeId) ? StatTypeInfoById[statTypeId] : null;
		}
	}
}
