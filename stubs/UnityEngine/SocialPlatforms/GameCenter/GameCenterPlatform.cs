// Stand-in for the Unity engine: the iOS Game Center service (not present here).
namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static void ShowDefaultAchievementCompletionBanner(bool value)
		{
		}
	}
}
