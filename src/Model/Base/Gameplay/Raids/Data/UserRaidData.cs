/*
 * Holds the player's raid state as read from JSON and merges a newer copy into itself through
 * Update, while CalcHash folds every field into one number. Update copies the scalar fields
 * directly, merges the Locations list item by item so that location events get queued, and hands
 * StoryData to its own merge.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Users;
using Json;

namespace Assets.Model.Base.Gameplay.Raids.Data
{
	public class UserRaidData : IUpdatable<UserRaidData>
	{
        [JsonAttribute("i")]
		public long NextLocationId;
        [JsonAttribute("l")]
		public List<RaidLocation> Locations;
        [JsonAttribute("d")]
		public DateTime TodayTime;
        [JsonAttribute("a")]
		public int TodayAddedLocations;
        [JsonAttribute("f")]
		public int StartAddedLocations;
        [JsonAttribute("m")]
		public int MaxWonLevel;
        [JsonAttribute("t")]
		public long RBonus;
        [JsonAttribute("w")]
		public RaidLocationTypeId LastWonLocationTypeId;
        [JsonAttribute("r")]
		public bool SkipLocationReports;
        [JsonAttribute("s")]
		public UserRaidStoryData StoryData;
        [JsonAttribute("b")]
		public int TodayBonusRefreshesCount;

        public void Update(UserEditContext user, UserRaidData other)
        {
            NextLocationId = other.NextLocationId;
            TodayTime = other.TodayTime;
            TodayAddedLocations = other.TodayAddedLocations;
            MaxWonLevel = other.MaxWonLevel;
            RBonus = other.RBonus;
            LastWonLocationTypeId = other.LastWonLocationTypeId;
            SkipLocationReports = other.SkipLocationReports;
            StartAddedLocations = other.StartAddedLocations;
            TodayBonusRefreshesCount = other.TodayBonusRefreshesCount;
            
            // Existing and incoming locations are matched by Id. Both callbacks passed here
            // enqueue the same LocationsChanged event on the user's raid wrapper, so either case
            // UpdatableUtils reports raises one event kind.
            UpdatableUtils.Update(user, ref Locations, other.Locations,
                (t, o) => t.Id == o.Id,
                (u, l) => u.Raids.LocationsChanged.Enqueue(),
                (u, l) => u.Raids.LocationsChanged.Enqueue()
            );
            UpdatableUtils.Update(user, ref StoryData, other.StoryData);
        }

		public int CalcHash()
		{
			// Each step multiplies by 397 and then XORs in the next field, since * binds tighter
			// than ^. For example, MaxWonLevel 2 and TodayAddedLocations 3 give 794 ^ 3 = 793. A
			// null Locations or StoryData contributes 0, and overflow wraps in the default
			// unchecked context.
			int result = MaxWonLevel;
			result = result * 397 ^ TodayAddedLocations;
			result = result * 397 ^ RBonus.GetHashCode();
			result = result * 397 ^ TodayTime.GetHashCode();
			result = result * 397 ^ NextLocationId.GetHashCode();
			result = result * 397 ^ SkipLocationReports.GetHashCode();
			result = result * 397 ^ (int)LastWonLocationTypeId;
			result = result * 397 ^ StartAddedLocations;
			result = result * 397 ^ TodayBonusRefreshesCount;
			result = result * 397 ^ (Locations != null ? UpdatableUtils.CalcHash(Locations) : 0);
			result = result * 397 ^ (StoryData != null ? StoryData.CalcHash() : 0);
			return result;
		}
	}
}
