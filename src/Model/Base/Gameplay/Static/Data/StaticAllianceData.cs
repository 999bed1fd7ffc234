/*
 * Holds alliance-wide settings read from JSON: creation and renaming prices, size, request and
 * level limits, mobilizer counts, message limits, academy and wall settings, achievement types and
 * language entries. Two nested classes carry the per-language and per-wall-group settings. The
 * only behaviour is a lookup of an achievement type by id over AchievementTypes.
 */
using System;
using Json;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Gameplay.Alliances.Data;
using System.Linq;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data
{
	public class StaticAllianceData
	{
		/// <summary>
		/// Prices use 64-bit integers, unlike the 32-bit counts and limits that follow.
		/// </summary>
		[Json("p")] public Int64 AllianceCreationGoldMoneyPrice;
		[Json("a")] public Int64 AllianceCreationAdvancedLogoPrice;

		[Json("c")] public Int32 DefaultAllianceSize;
		[Json("m")] public Int32 MaximumUserPendingRequestsNumber;
		[Json("i")] public Int32 MaximumInvitationsNumber;
		[Json("q")] public Int32 MaximumRequestsNumber;
		[Json("g")] public Int32 GlobalStatusesLimit;
		[Json("l")] public Int32 MinimumMemberLevel;
		[Json("x")] public Int32 MinimumOwnerLevel;
		[Json("y")] public Int32 DiplomacyInfoItemsLimit;

		[Json("mc")] public Int32 MobilizersNeededForUpgrade;
		[Json("mm")] public Int32 MaxMemebersAddedByMobilizers;
		[Json("ml")] public Int32 FirstMobilzerUserLevel;
		[Json("mlp")] public Int32 MobilizerLevelPeriod;
		[Json("mco")] public Int32 MobilizerCount;

		[Json("ll")] public Int32 LeaderMessagesDailyLimit;
		[Json("dl")] public Int32 DeputyMessagesDailyLimit;
		
		[Json("ad")] public Double AutoDeletingFromAcademyHours;

		[Json(".em")] public Int32 MaxExtraMembers;

		[Json("e")] public AllianceExtension[] AllianceExtensions;
		[Json("t")] public AllianceAchievementType[] AchievementTypes;
		/// <summary>
		/// Holds plain integers, not AllianceAchievementTypeId values, so comparing them with a
		/// TypeId needs a cast.
		/// </summary>
		[Json("da")] public Int32[] DisabledAchievementTypes;

		[Json("ub")] public Int32 MaximumTowerUpdatesBelow50Level;
		[Json("ua")] public Int32 MaximumTowerUpdatesAbove50Level;

	    [Json("d")] public Int32 DaysBeforeAccessToAchievements;
		
	    [Json("r")] public Resources RenamingPrice;

		[Json("rp")] public Dictionary<Int32, Int32> PermissionByRank;

		[Json("sbt")] public Dictionary<Int32, List<Double>> MissionStepsByStatsType;
		[Json("bbs")] public List<Int32> MissionItemIdByStep;

		[Json(".l")] public List<StaticAllianceLangInfo> AllianceLangs;

		[Json(".al")] public Int32 AcademyLimit;

		/// <summary>
		/// Keyed by wall message group. Each value holds that group's limits as an
		/// AllianceWallTypeSettings.
		/// </summary>
		[Json(".ws")] public Dictionary<WallMessageGroupId, AllianceWallTypeSettings> AllianceWallSettings;

		[Json(".cl")] public List<String> CustomLogos;

		/// <summary>
		/// One language entry: an id, the locales it covers, a name key and an icon.
		/// </summary>
		public class StaticAllianceLangInfo
		{
			[Json(".d")] public Int32 Id;
			[Json(".l")] public List<String> Locales;
			[Json(".k")] public String NameKey;
			[Json(".i")] public String Icon;
		}

		/// <summary>
		/// Returns null when no type matches. SingleOrDefault throws InvalidOperationException when
		/// more than one entry shares the id, and ArgumentNullException when AchievementTypes is
		/// null.
		/// </summary>
		public AllianceAchievementType GetAchievementType(AllianceAchievementTypeId typeId)
		{
			return this.AchievementTypes.SingleOrDefault(at => at.TypeId == typeId);
		}

		/// <summary>
		/// Limits for one wall message group. DefaultEventStartDelay is nullable, so a group may
		/// leave it unset.
		/// </summary>
		public class AllianceWallTypeSettings
		{
			[Json("l")] public Int32 ActiveMessagesLimit;
			[Json("t")] public Int32 MessageLiveTime;
			[Json("d")] public Int32 MaxDescriptionLength;
			[Json("m")] public Int32 MaxExtendedLength;
			[Json("s")] public Int32? DefaultEventStartDelay;
		}
	}
}
