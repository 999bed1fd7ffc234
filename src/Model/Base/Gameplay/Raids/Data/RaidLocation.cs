/*
 * Raid location read from JSON with short keys, plus a client-only display position. SetClientPos
 * overrides MapPos and ZPos while keeping the pre-override position in OriginalPos. Update merges
 * a newer copy and queues LocationChanged on the raids model when an observed field changes.
 * CalcHash folds most serialized fields into one int.
 */
using System;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users;
using Json;

namespace Assets.Model.Base.Gameplay.Raids.Data
{
	public class RaidLocation : INote, IUpdatable<RaidLocation>
	{
		[Json("i")] public long Id { get; set; }
		[Json("t")] public RaidLocationTypeId TypeId;
		[Json("a")] public DateTime TimeAdded;
		[Json("f")] public bool Closed;
		[Json("m")] public MapPos MapPos;
		[Json("l")] public int Level;
		[Json("s")] public int Strength;
		[Json("o")] public long ALost;
		[Json("c")] public int Attacked;
		[Json(".e")] public bool IsEventLocation;
		[Json("r")] public RaidLocationStoryInfo StoryInfo;
		public int ZPos { get; private set; }
		private MapPos _originalPos;
		/// <summary>
		/// Falls back to MapPos until SetClientPos has stored a saved position.
		/// </summary>
		public MapPos OriginalPos
		{
			get { return _originalPos ?? MapPos; }
			private set { _originalPos = value; }
		}

		public void SetClientPos(MapPos pos, int zPos)
		{
			// Only the first call saves the position, so repeated moves keep the value from before
			// the first move. Update later assigns MapPos and leaves this saved value as it is.
			if (_originalPos == null)
			{
				_originalPos = MapPos;
			}
			MapPos = pos;
			ZPos = zPos;
		}

		public RaidLocationType Type => StaticData.GetRaidLocationType(TypeId);
		public RaidLocationKindId KindId => Type.KindId;

        public void Update(UserEditContext user, RaidLocation other)
		{
			// Non observable

			TypeId = other.TypeId;
			TimeAdded = other.TimeAdded;
			MapPos = other.MapPos;
			Level = other.Level;
            StoryInfo = other.StoryInfo;


            // Observable
            var hasChanged = false;
			// The compound |= runs all four updates; a short-circuit || would skip the remaining
			// ones after the first change.
			hasChanged |= UpdatableUtils.Update(ref Closed, other.Closed);
			hasChanged |= UpdatableUtils.Update(ref Attacked, other.Attacked);
			hasChanged |= UpdatableUtils.Update(ref Strength, other.Strength);
			hasChanged |= UpdatableUtils.Update(ref ALost, other.ALost);


			if (hasChanged)
				user.Raids.LocationChanged.Enqueue(this);
		}

		public int CalcHash()
		{
			// Overflow wraps in unchecked, and each step multiplies by 397 and XORs in the next
			// field. Example: Level 2 and Strength 5 give 2, then (2*397)^5 = 794^5 = 799.
			unchecked
			{
				var result = Level;
				result = (result * 397) ^ Strength;
				result = (result * 397) ^ Attacked;
				result = (result * 397) ^ (int) TypeId;
				result = (result * 397) ^ Id.GetHashCode();
				result = (result * 397) ^ ALost.GetHashCode();
				result = (result * 397) ^ Closed.GetHashCode();
				result = (result * 397) ^ TimeAdded.GetHashCode();
				result = (result * 397) ^ (MapPos != null ? MapPos.GetHashCode() : 0);
                // RaidLocationStoryInfo defines no GetHashCode, so this term follows the object
                // reference rather than StoryId and StepId.
                result = (result * 397) ^ (StoryInfo != null ? StoryInfo.GetHashCode() : 0);
				return result;
			}
		}
	}
}
