/*
 * Keeps the researched technologies and reports, as an event, the technology whose construction
 * finished earliest by a given time. Update merges the list by TypeId, and CalcHash hashes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Json;
using Assets.Model.Base.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Normalization;

namespace Assets.Model.Base.Gameplay.Technologies
{
	public class TechnologyCenter : INormalizable, IUpdatable<TechnologyCenter>
	{
		[Json("tl")] public List<SceneObject> ReasearchedTechnologies;

		public INEvent GetNextEvent(UserEditContext user, DateTime time)
		{
			// time is passed by ref, so afterwards it holds the chosen technology's finish time,
			// which the event carries.
			var finishedTech = GetNextResearchedTechnology(ref time);
			return finishedTech == null ? null : new NEventTechnologyFinished(finishedTech, time);
		}

		private SceneObject GetNextResearchedTechnology(ref DateTime time)
		{
			SceneObject ret = null;

			foreach (
				var tech in
					ReasearchedTechnologies.Where(t => t.ConstructionInfo != null && t.ConstructionInfo.ConstructionStartTime != null))
			{
				var finishDate = tech.ConstructionInfo.ConstructionFinishTime;
				// Each match lowers time to its finish date, so the earliest finish at or before
				// the input wins, and on equal dates the later entry wins. For example, with time
				// 10 and finishes at 9 then 8, the result is the one at 8.
				if (finishDate == null || finishDate > time)
					continue;

				ret = tech;
				time = finishDate.Value;
			}

			return ret;
		}

		public void Update(UserEditContext user, TechnologyCenter other)
		{
			// Added and removed technologies both queue OnChanged.
			UpdatableUtils.Update(user, ref ReasearchedTechnologies, other.ReasearchedTechnologies, (f, o) => f.TypeId == o.TypeId, (u, o) => user.Technologies.OnChanged.Enqueue(o), (u, o) => user.Technologies.OnChanged.Enqueue(o));
		}

		public int CalcHash()
		{
			return ReasearchedTechnologies != null ? UpdatableUtils.CalcHash(ReasearchedTechnologies, (o) => o.CalcHash()) : 0;
		}
	}
}
