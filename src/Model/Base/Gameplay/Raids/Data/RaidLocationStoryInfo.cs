/*
 * JSON-mapped story id and step id that a raid location carries.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Raids.Data
{
	public class RaidLocationStoryInfo
	{
		[Json("i")] public int StoryId;
		[Json("s")] public int StepId;
	}
}
