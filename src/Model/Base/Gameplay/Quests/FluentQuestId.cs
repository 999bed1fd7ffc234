/*
 * Integer quest prototype identifiers grouped as building, UI, raiding and tutorial-related
 * quests. Most of them sit above the MinQuestFactoryPrototypeId base, but the values are not
 * unique, so each name is not a distinct quest.
 */
namespace Assets.Model.Base.Gameplay.Quests
{
	public class FluentQuestId
	{
		/// <summary>
		/// Every other constant here except the two promo ids is greater than this base, so a
		/// difference from it stays positive only for those.
		/// </summary>
		public const int MinQuestFactoryPrototypeId = 200000; // Несуществующий идентификатор, от которого строится вся QuestFactoryPrototype.

		// Идентификаторы еще существующих QuestPrototype:

		public const int ResourceClickers = 200178;
		public const int ReinforsmentFromOberon = 200183;
		public const int FinishAllTutorial = 200184;
		public const int OpenDailyPrototype = 200319;

		//quests of building
		public const int BuildFarm = 200101;
		public const int BuildMine = 200102;
		public const int BuildiTwoFarms = 200115;
		public const int BuildTwoMines = 200116;
		public const int BuildTwoHouses = 200117;
		public const int BuildHouse = 200103;
		public const int BuildWareHouse = 200105;
		public const int BuildTwoWareHouses = 200126;
		public const int BuildBank = 200106;
		public const int BuildTwoBank = 200125;
		public const int BuildBarraks = 200108;
		public const int SteelTech = 200107;
		public const int Spearman = 200109;
		public const int Bow = 200118;
		public const int Huntress = 200119;

		// quests of UI
		public const int Mail = 200111;
		public const int Ratings = 200180;
		public const int Settings = 200127;
		public const int BlackMarket = 200121;
		public const int JoinAlliance = 200122;
		public const int ChangeName = 200123;
		public const int BuyGun = 200162;
		/// <summary>
		/// 70760 is below the 200000 base, unlike its paired BuyGun id, so the promo quest falls
		/// outside the factory range.
		/// </summary>
		public const int BuyGunPromo = 70760;
		public const int BuyImmortals = 200163;
		public const int BuyImmortalsPromo = 70631;

		public const int SendTroopsToBoonker = 200171;
		public const int RecallTroopsFromBunker = 200172;
		public const int ReviveUnits = 200140;
		public const int GetDrawing = 200151;

		//quests of Raiding
		public const int RaidLocationQuest1 = 200110;
		public const int RaidLocationQuest2 = 200120;
		public const int RaidLocationQuest3 = 200129;
		public const int RaidLocationQuest4 = 200139;
		public const int RaidLocationQuest5 = 200150;

		public const int SendResourcesUnit = 200179;
		/// <summary>
		/// This has the same value as ResourceClickers, so a switch cannot use both as case labels.
		/// </summary>
		public const int CollectResources = 200178;
		public const int OberonReinforcements = 200128;

		/// <summary>
		/// This equals FinishAllTutorial (200184), so checks against either name match the same
		/// quest.
		/// </summary>
		public const int TutorialQuests = 200184;
		public const int BuyDrawing = 200181;
		public const int TakeIntelligence = 200156;

		/// <summary>
		/// These three ids lie in a separate 215000 block, one after another.
		/// </summary>
		public const int CreateBraredexId = 215000;
		public const int CreateFacebookId = 215001;
		public const int OpenTowersMapId = 215002;

		//XMas
		public const int BuildLogisticCenter = 200309;
	}
}
