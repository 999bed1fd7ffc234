/*
 * Black market item ids, each region in its own numeric band: boosts at 200 and 300, gems at 400
 * and 450, VIP at 500 and 600, movement at 700, single items 800 to 1600, resource packs 2010 to
 * 2099, bonus packs at 2600. Gaps between bands leave room for new ids.
 */
namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Data {
    /// <summary>
    /// Черный рынок : Типы поставок :
    /// </summary>
    public enum BlackMarketItemId {
        #region Resource Boost
        /// <summary>
        /// The Free members take 200 to 202, and their counterparts without Free follow at 203 to
        /// 205 in the same U, T, M order, so each pair differs by three.
        /// </summary>
        ResourceBoostU25Free = 200,

        ResourceBoostT25Free = 201,

        ResourceBoostM25Free = 202,

        ResourceBoostU25 = 203,

        ResourceBoostT25 = 204,

        ResourceBoostM25 = 205,
        #endregion Resource Boost

        #region Time Boost
        /// <summary>
        /// Durations rise with the value from 300 to 310; the Bonus set then starts at 311 with
        /// five minutes.
        /// </summary>
        Boost1Minute = 300,

        Boost3Minutes = 301,

        Boost5Minutes = 302,

        Boost10Minutes = 303,

        Boost15Minutes = 304,

        Boost30Minutes = 305,

        Boost1Hour = 306,

        Boost4Hours = 307,

        Boost8Hours = 308,

        Boost12Hours = 309,

        Boost1Day = 310,

        Boost5MinutesBonus = 311,

        Boost10MinutesBonus = 312,

        Boost15MinutesBonus = 313,

        Boost30MinutesBonus = 314,

        Boost1HourBonus = 315,

        Boost4HoursBonus = 316,

        Boost8HoursBonus = 317,

        /// <summary>
        /// Boost1DayBonus is 318 and Boost12HoursBonus 319, so sorting the bonus set by value
        /// doesn't sort it by duration.
        /// </summary>
        Boost1DayBonus = 318,

        Boost12HoursBonus = 319,
        #endregion Time Boost

        #region Gem Chests
        Gem2ChestsLvl1 = 400,

        Gem2ChestsLvl2 = 401,

        Gem2ChestsLvl3 = 402,

        Gem2ChestsLvl2To4 = 403,

        Gem2ChestsLvl3To5 = 404,

        /// <summary>
        /// No fixed offset links plain and Bonus chests: Gem2ChestsLvl1 is 400 but its Bonus form
        /// 406, while Gem2ChestsLvl2 is 401 and its Bonus 408.
        /// </summary>
        Gem1ChestLvl1Bonus = 405,

        Gem2ChestsLvl1Bonus = 406,

        Gem2ChestsLvl1To3Bonus = 407,

        Gem2ChestsLvl2Bonus = 408,

        Gem2ChestsLvl3Bonus = 409,

        Gem2ChestsLvl2To4Bonus = 410,

        Gem2ChestsLvl3To5Bonus = 411,
        #endregion Gem Chests

        #region Gem Extractor
        GemExtractorLvl1To4 = 450,

        GemExtractorLvl1To8 = 451,

        GemExtractorLvl1To12 = 452,

        /// <summary>
        /// Here each Bonus id is its plain id plus three: GemExtractorLvl1To8 at 451 pairs with
        /// 454.
        /// </summary>
        GemExtractorLvl1To4Bonus = 453,

        GemExtractorLvl1To8Bonus = 454,

        GemExtractorLvl1To12Bonus = 455,
        #endregion Gem Extractor

        #region Vip Activator
        VipActivator30MinutesBonus = 500,

        VipActivator60MinutesBonus = 501,

        VipActivator1DayBonus = 502,

        /// <summary>
        /// Paid activators come in triples of 2, 7 and 30 days per level band, so band b (0 for
        /// Lvl0To3 up to 4 for Lvl10) and slot d give 503 + 3b + d; Lvl7 at 30 days is 511.
        /// </summary>
        VipActivator2DaysLvl0To3 = 503,

        VipActivator7DaysLvl0To3 = 504,

        VipActivator30DaysLvl0To3 = 505,

        VipActivator2DaysLvl4To6 = 506,

        VipActivator7DaysLvl4To6 = 507,

        VipActivator30DaysLvl4To6 = 508,

        VipActivator2DaysLvl7 = 509,

        VipActivator7DaysLvl7 = 510,

        VipActivator30DaysLvl7 = 511,

        VipActivator2DaysLvl8To9 = 512,

        VipActivator7DaysLvl8To9 = 513,

        VipActivator30DaysLvl8To9 = 514,

        VipActivator2DaysLvl10 = 515,

        VipActivator7DaysLvl10 = 516,

        VipActivator30DaysLvl10 = 517,

        VipActivator2DaysReturned = 518,

        VipActivator2DaysLvl0To3Bonus = 519,

        VipActivator7DaysLvl7Bonus = 520,

        VipActivator7DaysLvl0To3Bonus = 521,
        #endregion Vip Activator

        #region VIP Points
        /// <summary>
        /// The amount in each name doesn't follow the value: VipPoints5 is 601 but VipPoints40 is
        /// 605.
        /// </summary>
        VipPoints5 = 601,

        VipPoints75 = 602,

        VipPoints150 = 603,

        VipPoints600 = 604,

        VipPoints40 = 605,

        VipPoints100 = 606,

        VipPoints20 = 607,
        #endregion VIP Points

        #region Movement Boost
        MovementBoost075 = 700,

        MovementBoost05 = 701,

        MovementBoost075Bonus = 702,

        MovementBoost05Bonus = 703,
        #endregion Movement Boost

        #region Slot Activator
        SlotActivator = 800,
        #endregion Slot activator

        #region Item Rename Sector
        ItemRenameSector = 900,
        #endregion Item Rename Sector

        #region Item Set Avatar
        ItemSetAvatar = 901,
        #endregion Item Set Avatar

        #region Resource Gold Money
        ResourceGoldMoney5 = 1000,

        ResourceGoldMoney10 = 1001,

        ResourceGoldMoney15 = 1002,

        ResourceGoldMoney20 = 1003,

        ResourceGoldMoney50 = 1004,
        #endregion Resource Gold Money

        #region Skill Points Discard
        SkillPointsDiscard = 1500,
        #endregion Skill Points Discard

        #region Construction Points
        ConstructionPoints = 1600,
        #endregion Construction Points

        #region Resource Titanium
        /// <summary>
        /// Each resource letter has two low ids, then ten in the next decade: U 2010–2011 and
        /// 2020–2029, T 2040–2041 and 2050–2059, M 2080–2081 and 2090–2099, so amount 1000 is 2020,
        /// 2050 and 2090.
        /// </summary>
        ResourceU300 = 2010,

        ResourceU400 = 2011,

        ResourceU1000 = 2020,

        ResourceU2000 = 2021,

        ResourceU3000 = 2022,

        ResourceU5000 = 2023,

        ResourceU8000 = 2024,

        ResourceU10000 = 2025,

        ResourceU20000 = 2026,

        ResourceU30000 = 2027,

        ResourceU50000 = 2028,

        ResourceU100000 = 2029,
        #endregion Resource Titanium

        #region Resource Uranium
        ResourceT300 = 2040,

        ResourceT400 = 2041,

        ResourceT1000 = 2050,

        ResourceT2000 = 2051,

        ResourceT3000 = 2052,

        ResourceT5000 = 2053,

        ResourceT8000 = 2054,

        ResourceT10000 = 2055,

        ResourceT20000 = 2056,

        ResourceT30000 = 2057,

        ResourceT50000 = 2058,

        ResourceT100000 = 2059,
        #endregion Resource Uranium

        #region Resource Money
        ResourceM300 = 2080,

        ResourceM400 = 2081,

        ResourceM1000 = 2090,

        ResourceM2000 = 2091,

        ResourceM3000 = 2092,

        ResourceM5000 = 2093,

        ResourceM8000 = 2094,

        ResourceM10000 = 2095,

        ResourceM20000 = 2096,

        ResourceM30000 = 2097,

        ResourceM50000 = 2098,

        ResourceM100000 = 2099,
        #endregion Resource Money

        #region Static Bonus Pack - Alliance Mission Result Bonus
        StaticBonusPackAllianceMissionStep1 = 2600,

        StaticBonusPackAllianceMissionStep2 = 2601,

        StaticBonusPackAllianceMissionStep3 = 2602,

        StaticBonusPackAllianceMissionStep4 = 2603,
        #endregion Static Bonus Pack
    }
}
