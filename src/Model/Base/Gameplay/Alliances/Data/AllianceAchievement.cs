/*
 * An alliance-wide achievement progress entry: its type, the accumulated value and the level
 * reached, under short JSON keys.
 */
using Assets.Model.Base.Gameplay.Achievements;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceAchievement
	{
		[JsonAttribute("i")]
		public AllianceAchievementTypeId TypeId;
		[JsonAttribute("v")]
		public long Value;
		[JsonAttribute("c")]
		public int Level;
	}
}
