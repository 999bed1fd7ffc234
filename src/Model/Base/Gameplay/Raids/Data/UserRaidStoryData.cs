/*
 * Keeps the player's progress per story id. Update takes the other copy's dictionary reference as
 * a whole, and CalcHash combines the hashes of its keys and of its values.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Users;
using Json;

namespace Assets.Model.Base.Gameplay.Raids.Data
{
	public class UserRaidStoryData : IUpdatable<UserRaidStoryData>
	{
        [JsonAttribute("s")]
		public Dictionary<int, UserStoryInfo> StoryInfoById;

        public void Update(UserEditContext user, UserRaidStoryData other)
        {
            StoryInfoById = other.StoryInfoById;
        }

        public int CalcHash()
        {
            return UpdatableUtils.CalcHash(StoryInfoById.Keys) * 397 ^ UpdatableUtils.CalcHash(StoryInfoById.Values);
        }
    }
}
