/*
 * The JSON-mapped body of a message. One flat shape serves many message kinds, told apart by
 * TypeId. Most fields are nullable or references, so a body can leave out what its kind does not
 * use.
 */
using System;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Ratings;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Json;

namespace Assets.Model.Base.Gameplay.Messages.Data
{
	public class MessageBody
	{
		[JsonAttribute("t")]
		public MessageTypeId TypeId;
		/// <summary>
		/// Not nullable, unlike BannedUntil, so it cannot mark absence with null.
		/// </summary>
		[JsonAttribute("a")]
		public DateTime Time;
		[JsonAttribute("bu")]
		public DateTime? BannedUntil;
		[JsonAttribute("br")]
		public string BanReason;

		[JsonAttribute("f")]
		public long? UserIdFrom;
		[JsonAttribute("u")]
		public long? UserIdTo;

		/// <summary>
		/// MessageSendCmd replaces this with the censored text before the message is sent and
		/// stored.
		/// </summary>
		[JsonAttribute("x")]
		public string Text;

		[JsonAttribute("b")]
		public BattleResult BattleResult;
		[JsonAttribute("o")]
		public Troops.Troops Troops;
		/// <summary>
		/// Kept separate from Troops, which has its own key.
		/// </summary>
		[JsonAttribute(".ht")]
		public Troops.Troops HeroSquadTroops;
		[JsonAttribute(".hi")]
		public BattleResult.HeroBattleInfo HeroInfo;
		[JsonAttribute("s")]
		public Resources Resources;
		[JsonAttribute("h")]
		public int? TechnologyId;
		[JsonAttribute("l")]
		public int? TechnologyLevel;
		[JsonAttribute("d")]
		public DrawingPart DrawingPart;

		[JsonAttribute("i")]
		public int? ArtifactTypeId;

		[JsonAttribute("c")]
		public long? AllianceId;
		[JsonAttribute("r")]
		public AllianceMemberRankId? AllianceRankId;
		[JsonAttribute(".o")]
		public AllianceMemberRankId? OldAllianceRankId;
		[JsonAttribute("y")]
		public AllianceAchievementTypeId? AllianceAchievementTypeId;
		[JsonAttribute("k")]
		public KnownAllianceType? KnownAllianceType;
		/// <summary>
		/// A plain int, so unlike the nullable alliance fields around it, it cannot mark absence
		/// with null.
		/// </summary>
		[JsonAttribute("v")]
		public int AllianceAchievementLevel;
		[JsonAttribute("m")]
		public long? ChangedUserId;

		[JsonAttribute("j")]
		public AllianceEventsStatistics AllianceEventStatistics;
		[JsonAttribute("p")]
		public long? OwnAllianceId;
		[JsonAttribute("n")]
		public long? RaidLocationId;
		[JsonAttribute("q")]
		public int? VipActivatorId;
		
		[JsonAttribute("z")]
		public RatingWinners RatingWinners;

		[JsonAttribute("g")]
		public int? QuestPrototypeId;

		[JsonAttribute(".l")]
		public int? GlobalMissionLeagueId;
		[JsonAttribute(".u")]
		public int? GlobalMissionLeagueUiId;
		[JsonAttribute(".ia")]
		public bool? IsAllianceGlobalMission;

		[JsonAttribute(".sm")]
		public bool? Successful;

		/// <summary>
		/// Read together with CustomMessageArguments, whose strings are the values for this custom
		/// type.
		/// </summary>
		[JsonAttribute(".c")]
		public int? CustomMessageTypeId;
		[JsonAttribute(".a")]
		public string[] CustomMessageArguments;
		[JsonAttribute(".n")]
		public bool? CanNavigate;
		[JsonAttribute(".it")]
		public int? ClientIconTypeId;
		/// <summary>
		/// Uses the same ClientAction type as a global message's ActionOnRead.
		/// </summary>
		[JsonAttribute(".at")]
		public ClientAction ClientAction;
		
		[JsonAttribute(".ln")]
		public BattleResult.LocationReportInfo LocationInfo;
	}
}
