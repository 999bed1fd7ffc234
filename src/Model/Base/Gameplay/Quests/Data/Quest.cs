/*
 * Defines the JSON-mapped quest description together with a few UI helper types that it refers to.
 * Quest carries ids, category, localized texts, images, bonuses, and settings for global missions,
 * daily quests and discounts. Two read-only properties derive alliance behaviour from that data.
 * The colour and points-price types provide clone methods, and GlobalMissionColor copies its
 * ItemsColor instead of sharing it.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions.Data;
using Json;
using Assets.Plugins.Runtime.Library.Extensions;

namespace Assets.Model.Base.Gameplay.Quests.Data
{
	public class Quest
	{
		[Json("l")]
		public int Id;
		[Json("i")]
		public int PrototypeId;
		[Json("c")]
		public QuestCategoryId CategoryId;
		[Json(".g")]
		public QuestGroup Group;
		[Json("a")]
		public int Weight;
		[Json("u")]
		public string IconUrl;
		[Json(".iu")]
		public string IconUrl2;
		[Json("p")]
		public string PictureUrl;
		[Json(".pu")]
		public string PictureUrl2;
		[Json("h")]
		public string NewWindowUrl;
		[Json("n")]
		public LocalizedText Name;
		[Json("t")]
		public LocalizedText Text;
		[Json(".ca")]
		public LocalizedText CallToActionText;
		[Json("s")]
		public LocalizedText[] TextSteps;
		[Json(".gl")]
		public LocalizedText GenericLimitText;
		[Json(".gv")]
		public LocalizedText GenericLimitValueText;
		[Json("r")]
		public LocalizedText IntroText;
		[Json("rs")]
		public LocalizedText IntroShortText;
		[Json("v")]
		public LocalizedText IntroVoiceUrl;
		[Json("o")]
		public LocalizedText OutroText;
		[Json("w")]
		public LocalizedText OutroVoiceUrl;
		[Json("g")]
		public LocalizedText OutroText2;
		[Json("e")]
		public LocalizedText OutroVoiceUrl2;
		[Json("b")]
		public QuestBonuses Bonuses;
		[Json("sb")]
		public List<SelectableBonusSlot> SelectableBonuses;
		[Json("aa")]
		public ClientAction ClientAction;
		[Json(".ag")]
		public int GameCenterAchievementId;
		[Json(".ap")]
		public string PlayMarketAchievementId;
		[Json("d")]
		public List<QuestDepositDiscount> DepositDiscounts;
		[Json("bp")]
		public double BonusPercents;
		[Json("pt")]
		public QuestGiftBoxData TitaniteBoxPicture;
		[Json("pu")]
		public QuestGiftBoxData UraniumBoxPicture;
		[Json("pm")]
		public QuestGiftBoxData MoneyBoxPicture;
		[Json("pb")]
		public string BoxesBonusPicture;
		[Json("pp")]
		public string ProgressBarPicture;
		[Json("gn")]
		public LocalizedText GlobalMissionBonusName;
		[Json("gd")]
		public LocalizedText GlobalMissionBonusDescription;
		[Json("gu")]
		public string GlobalMissionBonusIconUrl;
		[Json("ga")]
		public bool? GlobalMissionCompeteByAlly;
		/// <summary>
		/// Marked Obsolete; MissionMotivation below is a separate nullable field with its own key.
		/// </summary>
		[Json("gm"), Obsolete]
		public bool? GlobalMissionPositiveMotivation;
		[Json(".gm")]
		public GlobalMissionMotivation? MissionMotivation;
		[Json("gb")]
		public Dictionary<long,double> PositiveComplitionBonus;
		[Json("gp")]
		public List<PointsPriceUi> GlobalMissionPointsPriceUi;
		[Json("gc")]
		public GlobalMissionColor GlobalMissionColor;
		[Json("gl")]
		public int GlobalMissionLeaguesCount;
		[Json(".ln")]
		public Dictionary<int, LocalizedText> UiLeagueNamesById;
		[Json(".gi")]
		public List<int> UiLeagues;
		[Json(".gb")]
		public List<BonusScale> GlobalMissionBonuses;
		[Json("apc")]
		public List<AllianceCoeffScale> TournamentAlliancePointsToBonusCoeff2;
		[Json("dt")]
		public int? DailyQuestTypeId;
		[Json("dk")]
		public DailyQuestKind? DailyQuestKind;
		[Json("dr")]
		public DailyQuestRareness? DailyQuestRareness;
		[Json("fd")]
		public QuestDepositDiscount DepositDiscount;
		[Json("fi")]
		public string DiscountIcon;
		[Json("fb")]
		public string DiscountBigIcon;
		[Json("fc")]
		public bool ExpandedViewAvailable;
		[Json("fp")]
		public int? DiscountBonusPercents;
		[Json(".el")]
		public List<DailyEventTextPair> EventTextByKey;
		[Json(".hii")]
		public int? QuestHeroItemId;
		[Json(".rv")]
		public int? Rev;

		public static readonly int QuestOutroOptionsCount = 7;

		/// <summary>
		/// Excluded from JSON. It is true unless IsNullOrEmpty reports
		/// TournamentAlliancePointsToBonusCoeff2 as null or empty, so both a missing list and an
		/// empty list mean no alliance behaviour.
		/// </summary>
		[Json.JsonSkip]
		public bool UseAllianceBehaviour
		{
			get
			{
				return !TournamentAlliancePointsToBonusCoeff2.IsNullOrEmpty();
			}
		}
        
        /// <summary>
        /// Notification keys held as static readonly strings rather than const, so their values are
        /// read at run time instead of being copied into callers.
        /// </summary>
        public static class GlobalEventNotificationKey
        {
            public static readonly string BlackMarket = "black_market";
            public static readonly string UnitShop = "unit_shop";
            public static readonly string BuildingShop = "building_shop";
            public static readonly string Technology = "technology";
            public static readonly string Movement = "movement";
            public static readonly string Caravans = "caravans";
            public static readonly string Boosters = "boost_popup";
            public static readonly string Teleports = "boost_teleports";
        }

		/// <summary>
		/// A null GlobalMissionCompeteByAlly is treated as false.
		/// </summary>
		public bool IsAllianceGlobalMission
		{
			get
			{
				return GlobalMissionCompeteByAlly.HasValue && GlobalMissionCompeteByAlly.Value;
			}
		}
	}

	public class PointsPriceUi
	{
		[Json("i")]
		public string Icon;
		[Json("d")]
		public LocalizedText Description;
		[Json("v")]
		public LocalizedText PointsText;

		/// <summary>
		/// Shallow copy, so the copy shares the same LocalizedText instances as the original.
		/// </summary>
		public PointsPriceUi Clone()
		{
			return (PointsPriceUi)MemberwiseClone();
		}
	}

	public class GlobalMissionColor
	{
		[Json("l")]
		public string LabelsColor;
		[Json("o")]
		public ColorComplex ItemsColor;

		/// <summary>
		/// Builds a new instance that shares the LabelsColor string but gets its own ItemsColor
		/// copy, so changing the copy's colour values leaves the original unchanged.
		/// </summary>
		public GlobalMissionColor Clone()
		{
			return new GlobalMissionColor
				{
					LabelsColor = this.LabelsColor,
					ItemsColor = this.ItemsColor.Clone(),
				};
		}
	}

	public class ColorComplex
	{
		[Json("or")]
		public int RedOffsetValue;
		[Json("og")]
		public int GreenOffsetValue;
		[Json("ob")]
		public int BlueOffsetValue;
		[Json("oa")]
		public int AlphaOffsetValue;
		/// <summary>
		/// The four multipliers start at 1, while the offsets keep the int default of 0.
		/// </summary>
		[Json("mr")]
		public double RedMultiplierValue = 1;
		[Json("mg")]
		public double GreenMultiplierValue = 1;
		[Json("mb")]
		public double BlueMultiplierValue = 1;
		[Json("ma")]
		public double AlphaMultiplierValue = 1;

		/// <summary>
		/// Shallow copy; every field is a number, so the copy is fully independent.
		/// </summary>
		public ColorComplex Clone()
		{
			return (ColorComplex)MemberwiseClone();
		}
	}

	/// <summary>
	/// One key and text entry in Quest.EventTextByKey.
	/// </summary>
	public class DailyEventTextPair
	{
		[Json("k")]
		public string Key;
		[Json("t")]
		public LocalizedText Text;
		
	}
}
