/*
 * Holds a player's drawings plus click counters and click-related user id lists, serialized under
 * short JSON keys. Update merges drawings by TypeId, queuing wrapper events, then takes every
 * other field straight from the incoming instance. CalcHash folds all fields into one value.
 */
using System;
using System.Collections.Generic;
using Json;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Quests.Completions;

namespace Assets.Model.Base.Gameplay.Technologies
{
	public class DrawingArchive : IUpdatable<DrawingArchive>
	{
		[Json("d")] public List<SceneObject> Drawings = new List<SceneObject>();

		[Json("c")] public List<long> ClicksForUserIds;
		[Json("o")] public List<long> ClicksFromUserIds;
		[Json("y")] public DateTime? LastClickDateByOtherUser;
		[Json("x")] public int CurrentClicksCount;
		[Json("a")] public List<DrawingPart> AddedDrawingPartsForClicks;

		public void Update(UserEditContext user, DrawingArchive other)
		{
			// Drawings are matched by TypeId. The two callbacks queue the wrapper's OnAdded and
			// OnRemoved events for the drawings that UpdatableUtils reports.
			UpdatableUtils.Update(user, ref Drawings, other.Drawings, (t, o) => t.TypeId == o.TypeId, (u, o) => u.Drawings.OnAdded.Enqueue(o), (u, o) => u.Drawings.OnRemoved.Enqueue(o));
			// The lists are assigned by reference, so both archives then hold the same list
			// instances.
			ClicksForUserIds = other.ClicksForUserIds;
			ClicksFromUserIds = other.ClicksFromUserIds;
			LastClickDateByOtherUser = other.LastClickDateByOtherUser;
			CurrentClicksCount = other.CurrentClicksCount;
			AddedDrawingPartsForClicks = other.AddedDrawingPartsForClicks;
		}

		public int CalcHash()
		{
			// Each following step multiplies the running value by 397 and XORs in the next field,
			// so field order changes the result. A null date or null list contributes 0.
			var hash = CurrentClicksCount;

			hash = (hash*397) ^ LastClickDateByOtherUser.GetHashCode();

			hash = (hash*397) ^ (Drawings != null ? UpdatableUtils.CalcHash(Drawings, (o) => o.CalcHash()) : 0);

			hash = (hash*397) ^ (ClicksForUserIds != null ? UpdatableUtils.CalcHash(ClicksForUserIds, null) : 0);
			hash = (hash*397) ^ (ClicksFromUserIds != null ? UpdatableUtils.CalcHash(ClicksFromUserIds, null) : 0);
			hash = (hash*397) ^ (AddedDrawingPartsForClicks != null ? UpdatableUtils.CalcHash(AddedDrawingPartsForClicks, null) : 0);
			return hash;
		}
	}
}
