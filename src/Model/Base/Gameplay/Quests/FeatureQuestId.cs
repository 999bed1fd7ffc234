/*
 * Fixed integer quest identifiers, exposed as compile-time constants.
 */
namespace Assets.Model.Base.Gameplay.Quests
{
	public class FeatureQuestId
	{
		public const int BindAccount = 70759;
		public const int ViralityAchievement = 70756;
	}
}
