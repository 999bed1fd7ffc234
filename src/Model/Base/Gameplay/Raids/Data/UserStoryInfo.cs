/*
 * Progress in one story: the StepId of the last step the player completed.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Raids.Data
{
	public class UserStoryInfo
	{
        [JsonAttribute("s")]
		public int CompletedStep;
	}
}
