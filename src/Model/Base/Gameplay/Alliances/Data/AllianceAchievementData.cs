/*
 * Alliance achievement state: whether levels are enabled, the achievement list, the time member
 * data was last collected, and per-ID contribution tallies.
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceAchievementData
	{
		[JsonAttribute("l")]
		public bool AchievementLevelsEnabled;
		[JsonAttribute("a")]
		public List<AllianceAchievement> Achievements;
		[JsonAttribute("lc")]
		public System.DateTime LastTimeMembersDataCollected;
		/// <summary>
		/// Each tally is keyed by a long ID. Trained troops and robbed resources hold doubles; the
		/// other three hold longs.
		/// </summary>
		[JsonAttribute("tu")]
		public Dictionary<long, double> TroopsTrainedByUser;
		[JsonAttribute("lu")]
		public Dictionary<long, long> RaidLocationsCompletedByUser;
		[JsonAttribute("ru")]
		public Dictionary<long, double> ResourcesRobbedByUser;
		[JsonAttribute("du")]
		public Dictionary<long, long> DailyQuestsCompletedByUser;
		[JsonAttribute("ku")]
		public Dictionary<long, long> OpponentLossesPowerPointsByUser;
	}
}
