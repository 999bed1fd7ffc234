/*
 * Gives read-only views of the user's raid data in UserGameData, returning null or zero when no
 * raid data exists. FilterLocations picks the locations inside a map rectangle and drops closed
 * ones that nothing still refers to. GetCurrentStory scans the static story types for the first
 * one whose next step the player can start and that no current location already carries.
 * RaidWrapper adds nothing beyond its constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Controls.MainScene.Map;

namespace Assets.Model.Base.Gameplay.Raids
{
	public abstract class RaidWrapperReadOnly
	{
        protected UserGameData GameData;

        /// <summary>
        /// UserRaidData.Update enqueues this event when it merges the locations list.
        /// </summary>
        public UserEvent LocationsChanged = new UserEvent("Raids.LocationsChanged");
		public UserEvent<RaidLocation> LocationChanged = new UserEvent<RaidLocation>("Raids.LocationChanged");

        protected RaidWrapperReadOnly(User user)
        {
            GameData = user.GameData.MustBeUpdatable();
        }

        /// <summary>
        /// Linear search by location id; the result is null when there is no raid data or no match.
        /// </summary>
        public RaidLocation this[long raidLocationId]
        {
            get { return Locations == null ? null : Locations.FirstOrDefault(l => l.Id == raidLocationId); }
        }

        public UserRaidStoryData StoryData
        {
            get { return GameData.RaidData == null ? null : GameData.RaidData.StoryData; }
        }
        public IEnumerable<RaidLocation> Locations
        {
            get { return GameData.RaidData == null ? null : GameData.RaidData.Locations; }
        }
        public int MaxWonLevel
        {
            get { return GameData.RaidData == null ? 0 : GameData.RaidData.MaxWonLevel; }
        }
        public int TodayAddedLocations
        {
            get
            {
                return GameData.RaidData == null ? 0 : GameData.RaidData.TodayAddedLocations;
            }
        }
        public int MaxNewLocationsPerDay
        {
            get
            {
                // A fixed daily cap that does not depend on the raid data.
                return 12;
            }
        }
        public int TodayBonusRefreshesCount
        {
            get
            {
                return GameData.RaidData == null ? 0 : GameData.RaidData.TodayBonusRefreshesCount;
            }
        }

        /// <summary>
        /// Returns null when there are no locations at all, but returns an empty list when every
        /// location lies outside the rectangle or is removed as closed.
        /// </summary>
        public List<RaidLocation> FilterLocations(MapRectStruct rect)
        {
            if (GameData.RaidData == null || GameData.RaidData.Locations == null || GameData.RaidData.Locations.Count == 0)
                return null;

            var locations = GameData.RaidData.Locations.Where(l => rect.Contains(new MapPosStruct(l.MapPos))).ToList();

            RemoveClosedLocations(locations);

            return locations;
        }

        public int GetCompletedStep(int storyId)
        {
            if (StoryData == null)
                return 0;
            
            UserStoryInfo storyInfo;
            // A story the player has never advanced in counts as step 0. StoryInfoById is read
            // without a null check, so it must be set whenever StoryData exists.
            return StoryData.StoryInfoById.TryGetValue(storyId, out storyInfo) ? storyInfo.CompletedStep : 0;
        }

        public RaidLocationStoryType GetCurrentStory()
        {
            if (GameData.RaidData == null)
                return null;

            // Stories are checked in static order, and the first eligible one wins. maxLevel + 1
            // is the level the player could take next.
            int maxLevel = GameData.RaidData.MaxWonLevel;
            foreach (var storyType in StaticData.Current.RaidLocationStoryTypes)
            {
                var steps = storyType.Steps;
                // Skips stories with no steps, and stories whose first step opens above the next
                // level.
                if (steps.Count == 0 || maxLevel + 1 < steps[0].StartLevel)
                    continue;
                
                int completedStep = GetCompletedStep(storyType.StoryId);
                // A story whose completed step equals the StepId of its last step is finished.
                if (completedStep == steps.Last().StepId)
                    continue;

                // The step after the completed one must also be open at the next level.
                var nextStep = storyType.GetNextStep(completedStep);
                if (nextStep != null && maxLevel + 1 < nextStep.StartLevel)
                    continue;
                
                // A story whose next step is already placed on an existing location is not offered
                // again.
                if (GameData.RaidData.Locations != null && GameData.RaidData.Locations.Any(l => l.StoryInfo != null && l.StoryInfo.StoryId == storyType.StoryId
                    && l.StoryInfo.StepId == nextStep.StepId))
                    continue;

                return storyType;
            }

            return null;
        }

        /// <summary>
        /// Drops a closed location only when nothing still refers to it. An id is kept if a unit
        /// targeting a raid location has that TargetUserId, or if a battle-result message names it
        /// as SectorUserId. closedIds is created only when a closed location exists, and each stage
        /// returns early once no ids are left to remove.
        /// </summary>
        private void RemoveClosedLocations(List<RaidLocation> locations)
        {
            List<long> closedIds = null;

            foreach (var location in locations.Where(l => l.Closed))
                (closedIds ?? (closedIds = new List<long>())).Add(location.Id);
            
            if (closedIds == null)
                return;

            foreach (var id in GameData.WorldData.Units.Where(u => u.TargetTypeId == MapObjectTypeId.RaidLocation).Select(u => u.TargetUserId))
                closedIds.Remove(id);

            if (closedIds.Count == 0)
                return;

            foreach (var id in GameData.MessageData.Messages.Where(m => m.Body.BattleResult != null &&
                m.Body.BattleResult.SectorTypeId == MapObjectTypeId.RaidLocation).Select(m => m.Body.BattleResult.SectorUserId))
                closedIds.Remove(id);

            if (closedIds.Count == 0)
                return;

            // For example, closed ids {5, 8} with a unit targeting 5 remove only location 8.
            locations.RemoveAll(l => closedIds.Contains(l.Id));
        }
    }

    /// <summary>
    /// Adds no members to the read-only base.
    /// </summary>
    public class RaidWrapper : RaidWrapperReadOnly
    {
        public RaidWrapper(User user) : base(user)
        {
        }
    }
}
