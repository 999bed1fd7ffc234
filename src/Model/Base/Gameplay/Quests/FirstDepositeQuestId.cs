/*
 * Integer quest prototype identifiers for first-deposit quests: a lower bound for the first quests
 * and a run of aggressive quest ids. The aggressive ids run one by one from 61500 upward, so quest
 * n has the id 61499 + n.
 */
namespace Assets.Model.Base.Gameplay.Quests
{
	public class FirstDepositeQuestId
	{
		// Идентификаторы первых квестов
		public const int MinPrototypeId = 60000;

		// Идентификаторы агрессивных квестов
		public const int AggressiveQuest1PrototypeId = 61500;
		public const int AggressiveQuest2PrototypeId = 61501;
		public const int AggressiveQuest3PrototypeId = 61502;
		public const int AggressiveQuest4PrototypeId = 61503;
		public const int AggressiveQuest5PrototypeId = 61504;
		public const int AggressiveQuest6PrototypeId = 61505;
		public const int AggressiveQuest7PrototypeId = 61506;
		public const int AggressiveQuest8PrototypeId = 61507;
		public const int AggressiveQuest9PrototypeId = 61508;
		public const int AggressiveQuest10PrototypeId = 61509;
		public const int AggressiveQuest11PrototypeId = 61510;
		public const int AggressiveQuest12PrototypeId = 61511;
		public const int AggressiveQuest13PrototypeId = 61512;
		public const int AggressiveQuest14PrototypeId = 61513;
		public const int AggressiveQuest15PrototypeId = 61514;
		public const int AggressiveQuest16PrototypeId = 61515;
		/// <summary>
		/// This is the seventeenth and last aggressive id. Every aggressive id lies above
		/// MinPrototypeId, so a test of id &gt;= MinPrototypeId cannot tell them apart from the
		/// first quests.
		/// </summary>
		public const int AggressiveQuest17PrototypeId = 61516;
	}
}
