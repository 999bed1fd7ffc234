/*
 * Holds the game's static configuration, read from JSON under the short keys in the Json
 * attributes, and shares it through the static Current property. Assigning Current runs Cache,
 * which builds lookup tables over the loaded lists and then lets the black market, items, wonder
 * and hero blocks cache themselves. The static helpers read those tables through Current, so
 * Current must be assigned before any lookup. The dependency helpers scan every scene object type
 * to find which types list a given type among their required objects.
 */
namespace Assets.Model.Base.Gameplay.Static
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
    using SectorScene;
    using Data;
    using Json;
    using Raids.Data;
    using Users.Notes;
    using Assets.Model.Base.Gameplay.Common;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
    using Assets.Model.Base.Gameplay.Items.Data;
    using Assets.Model.Base.Gameplay.Ratings;
    using Assets.Model.Base.Gameplay.Troops;
    
    /// <summary>
    /// One instance per loaded configuration; the cached tables and the properties with private
    /// setters are filled only when the instance is assigned to Current.
    /// </summary>
    public class StaticData
    {
        [Json("sot")]
        public List<SceneObjectType> SceneObjectTypes;

        [Json("se")]
        public SectorExtension[] Extensions;

        [Json("ss")]
        public SectorSkinType[] SectorSkinTypes;

        [Json(".ls")]
        public string LapidusSectorSkin;

        /// <summary>
        /// Keys are level thresholds; GetDefaultSectorSkin returns the first entry, in enumeration
        /// order, whose key is at most the level, and falls back to the entry with key 0.
        /// </summary>
        [Json(".ds")]
        public Dictionary<int, string> DefaultSectorSkinTypes;

        [Json("rl")]
        public ResourcesKitLimit[] ResourcesKitsLimits;

        [Json("rmt")]
        public ResourceMiningBoostType[] ResourceMiningBoostTypes;

        [Json("rc")]
        public ResourcesKit[] ResourcesKits;

        /// <summary>
        /// Fixed instant-completion prices for duration tiers; the field names give each tier.
        /// </summary>
        [Json("ip15m")]
        public Resources InstantObjectPrice15Minutes;

        [Json("ip30m")]
        public Resources InstantObjectPrice30Minutes;

        [Json("ip1")]
        public Resources InstantObjectPrice1Hour;

        [Json("ip5")]
        public Resources InstantObjectPrice5Hours;

        [Json("ip10")]
        public Resources InstantObjectPrice10Hours;

        [Json("ip")]
        public Resources InstantObjectPrice10PlusHours;

        [Json("io")]
        public Resources InstantTroopsOrderPrice;

        [Json("ir")]
        public Resources InstantUnitReturnPricePerHour;

        [Json(".prp")]
        public double PurchaseReturnPercent;

        [Json("ih")]
        public double[] InstantObjectHours;
        [Json("mp")]
        public double InstantObjectMinPrice;
        [Json("xp")]
        public double InstantObjectMaxPrice;
        [Json("ph")]
        public double[] InstantObjectPricePerHour;

        [Json("it")]
        public int InstantTroopsOrderPricePerHour;

        [Json("zp")]
        public int InstantTroopsOrderMinPrice;

        [Json("al")]
        public double AdditionalStorage;

        [Json("trb")]
        public Resources FreeTechnologiesReseachedMiningBonusPercent;

        [Json(".mp")]
        public int MaxBoxesPerFriend;

        [Json("cs")]
        public double CaravanSpeed;

        [Json("cc")]
        public double CaravanCapacity;

        [Json("ft")]
        public int FreeTroopsMaxOrderSize;

        [Json("tps")]
        public int TroopsPerSceneObject;

        [Json("lpd")]
        public int LoaltyProgramDays;

        [Json("lb")]
        public int[] LoyaltyEveryDayBonuses;

        /// <summary>
        /// Stays 50 unless the JSON carries the "lpb" key.
        /// </summary>
        [Json("lpb")]
        public int LoaltyProgramGoldMoneyBonus = 50;

        [Json("sud")]
        public int SkilledUserDays;

        [Json("sul")]
        public int SkilledUserLevel;

        [Json("nul")]
        public int NoviceUserLevel;

        [Json("spd")]
        public int NoviceUserDays;

        [Json("sad")]
        public StaticAchievementData AchievementData;

        [Json("smd")]
        public StaticMineData MineData;

        [Json("sod")]
        public StaticSpecialOfferData SpecialOfferData;

        [Json("scd")]
        public StaticCyborgData CyborgData;

        [Json("ad")]
        public StaticArtifactData ArtifactData;

        [Json("sdd")]
        public StaticDrawingData DrawingData;

        [Json("yd")]
        public StaticAllianceData AllianceData;

        [Json("td")]
        public StaticTowerData TowerData;

        [Json("bd")]
        public StaticBonusData BonusData;

        [Json("bk")]
        public StaticBlackMarketData BlackMarketData;

        [Json("rd")]
        public StaticRaidData RaidData;

        [Json("sx")]
        public StaticResurrectionData ResurrectionData;

        [Json("md")]
        public StaticMobileData MobileData;

        [Json("bc")]
        public StaticResourcesConversionData ResourcesConversionData;

        [Json("sc")]
        public StaticConstructionData ConstructionData;

        [Json("ld")]
        public StaticUserLevelData UserLevelData;

        [Json("ku")]
        public StaticKnownUsersData KnownUsersData;

        [Json("dd")]
        public StaticDailyQuestData DailyQuestData;

        [Json("lp")]
        public StaticLoyalityProgramData LoyaltyProgramData;

        [Json(".qd")]
        public StaticQuestData QuestData;

        [Json("snd")]
        public StaticNotificationData NotificationsData;

        [Json("uml")]
        public int UserMessagesPerDayLimit;

        [Json("bt")]
        public int MaximumBattleReportLossesThreshold;            

        [Json("mla")]
        public long MaxLevelAttack;

        [Json("mlr")]
        public long MaxLevelRobbery;

        [Json("mlf")]
        public long MaxLevelReinforcement;

        [Json("mlo")]
        public long MaxLevelOccupation;

        [Json("rlmax")]
        public int RaidLevelupLocationMaxLevel;

        [Json("mw")]
        public int MaxWallsPerSector;

        [Json("mt")]
        public int MaxTowersPerSector;

        [Json("mg")]
        public int MaxGatesPerSector;

        [Json("dpg")]
        public int DefenseObjectsPerGates;

        [Json("mdo")]
        public int MaxDefenseObjects;

        [Json("mmb")]
        public long MinimalMoneyBalance;

        [Json("dmin")]
        public long MinDegradationMiningValue;

        [Json("dmax")]
        public long MaxDegradationMiningValue;

        [Json("bts")]
        public TimeSpan BunkerUnitTime;

        [Json("utmin")]
        public double TroopsMovementMinTimeMinutes;

        [Json("utmax")]
        public double TroopsMovementMaxTimeMinutes;

        [Json("utacc")]
        public double TroopsMovementAccelerationCoef;

        [Json(".to")]
        public TimeSpan OfferObsoleteTimeout;

        [Json("cl")]
        public Dictionary<string, string> ClientLocalization;

        [Json("rst")]
        public List<RaidLocationStoryType> RaidLocationStoryTypes;

        [Json("sse")]
        public SectorSlotExtension[] SectorSlotExtensions;

        [Json("sep")]
        public SlotExtensionPrice[] SlotExtensionPrices;

        [Json("drl")]
        public Resources DailyIncomingResourcesLimit;

        [Json("ttd")]
        public List<TreeElement> TechnologyTreeData;

        [Json("std")]
        public List<TreeElement> SkillTreeData;

        [Json("ru")]
        public int[] RobotUpgradeList;

        [Json(".wr")]
        public Dictionary<int, Assets.Model.Base.Gameplay.LoyalityProgram.Data.UserPrize[]> WeeklyRatingPrizes;

        [Json("ia")]
        public Dictionary<string, string> IapTitles;

        [Json("id")]
        public StaticItemsData ItemsData;

        [Json(".ua")]
        public string[] AvailableUserAvatars;

        [Json("no")]
        public int MinLevelToShowBankOverflow;

        [Json(".hd")]
        public List<StaticHelpCategory> StaticHelpData;

        [Json(".mcm")]
        public int MaxClanMembersLimit;

        [Json(".ml")]
        public string[] CustomMessageLocalization;

        [Json(".wd")]
        public StaticWonderData WonderData;

        [Json(".sf")]
        public Dictionary<int, TroopsFilter> TroopsFilters;

        [Json(".ch")]
        public StaticMapData MapData;

        [Json(".shd")]
        public StaticHeroData HeroData;

        [Json(".cr")]
        public int CrystalsToShowInstantUpgradeAlert;

        [Json(".hk")]
        public ResourcesKit[] HeroItemsKits;

        [Json(".std")]
        public StaticStatTypeData StatTypeData;

        [Json(".smd")]
        public StaticMonsterData MonsterData;

        [Json(".mpb")]
        public long MinPersonalBonusInAllianceGlobalMission;

        [Json(".gml")]
        public string[] GlobalMissionRatingLeagues;

        [Json(".anp")]
        public Resources ChangeAllianceNamePrice;

        [Json(".eh")]
        public int ExtendedHistoryMaxUsers;

        [Json(".mhl")]
        public int MinHeroLevelToMoveToWonder;

        [Json(".mmt")]
        public double MinMapRefreshTime;

        #region [  CACHED  ]

        /// <summary>
        /// Scene object types keyed by Id, built in Cache; a duplicate Id makes Dictionary.Add
        /// throw ArgumentException.
        /// </summary>
        private Dictionary<int, SceneObjectType> _scneneObjectTypeById;

        /// <summary>
        /// Story raid location types keyed by id, flattened from RaidLocationStoryTypes; stays null
        /// when that list is absent.
        /// </summary>
        private Dictionary<int, RaidLocationType> _storyLocationTypeById;

        /// <summary>
        /// Maps a troop type to the item whose Missile value names it; built only when
        /// ItemsData.Items is present.
        /// </summary>
        private Dictionary<TroopsTypeId, ItemTypeId> _missileItemsByTroops;

        /// <summary>
        /// Troop type id mapped to a pair of building type id and the 1-based building level that
        /// produces that troop.
        /// </summary>
        public Dictionary<int, KeyValuePair<int, int>> TroopIdToBuildingId;

        public const int DailyQuestsMinPrototypeId = 180000;

        /// <summary>
        /// Backing field for Current; all static helpers read through it.
        /// </summary>
        private static StaticData _current;

        /// <summary>
        /// Technology ids whose drawing costs black crystals per part, derived in Cache through the
        /// drawing id offset of 100.
        /// </summary>
        public HashSet<int> PaidTechnologyIds { get; private set; }

        public List<int> ProtoCrystalsTechnologiesIds { get; private set; }

        public Dictionary<int, List<SkillDependecy>> SkillsDependencies { get; private set; }

        /// <summary>
        /// Troop type id mapped to the technology whose first level lists that troop in
        /// TroopsDefBonus.
        /// </summary>
        public Dictionary<int, int> TroopsUpgradeTechnologiesIds { get; private set; }

        public Dictionary<int, ItemType> ItemTypesById { get; private set; }

        public const int QuestGroupDisplayLimit = 4;

        public const int CompletedQuestsDisplayLimit = 10;

        public const int AllianceTrialDaysPeriod = 7;

        public const int QuestsPrototypeIdCorrectionValue = 200000;

        public const int BlackMarketVipItemIdOffset = 900;

        public const int BlackMarketVipActivatorsIdOffset = 500;

        public const int BlackMarketVipPointsIdOffset = 600;

        public const int UserLevelRange = 20;

        public const int MaxCompletedDailyQuests = 10;

        public const int TroopsMovementSecondsMinRange = 60;

        public const string BraredexAllianceName = "Braredex";

        public const string BraredexAllianceLogoName = "alliance_emblem_logo_pl";

        public const string BraredexAllianceBackgroundName = "alliance_emblem_background_pl";

        public const int AllianceAchievementRate = 45;

        public const int BraredexIdQuest = 191;

        public const int FacebookIdQuest = 186;

        /// <summary>
        /// Null until first assigned; assigning null clears it without running any cache step.
        /// </summary>
        public static StaticData Current
        {
            get
            {
                return _current;
            }

            set
            {
                // Assigned before Cache runs, because Cache reads Current.SceneObjectTypes when
                // collecting paid technologies.
                _current = value;
                if (_current != null)
                {
                    _current.Cache();
                    // Nested blocks cache after this instance's own tables are built.
                    if (_current.BlackMarketData != null)
                    {
                        _current.BlackMarketData.Cache();
                    }

                    if (_current.ItemsData != null)
                    {
                        _current.ItemsData.Cache();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the lookup tables each time it runs; SceneObjectTypes must be non-null, and
        /// duplicate keys make Add or ToDictionary throw.
        /// </summary>
        private void Cache()
        {
            // Sized to the list so the dictionary does not grow while filling.
            _scneneObjectTypeById = new Dictionary<int, SceneObjectType>(SceneObjectTypes.Count);
            foreach (SceneObjectType sceneObjectType in SceneObjectTypes)
            {
                this._scneneObjectTypeById.Add(sceneObjectType.Id, sceneObjectType);
            }

            ProtoCrystalsTechnologiesIds = new List<int>();
            TroopsUpgradeTechnologiesIds = new Dictionary<int, int>();
            foreach (SceneObjectType sceneObjectType in SceneObjectTypes)
            {
                if (!sceneObjectType.IsTechnology)
                {
                    continue;
                }

                // Only the first level's bonus map is inspected; technologies without level infos
                // or without that map add nothing.
                if (sceneObjectType.TechnologyInfo.LevelInfos == null || sceneObjectType.TechnologyInfo.LevelInfos.Length == 0 || sceneObjectType.TechnologyInfo.LevelInfos[0].TroopsDefBonus == null)
                {
                    continue;
                }
                
                foreach (int troopTypeId in sceneObjectType.TechnologyInfo.LevelInfos[0].TroopsDefBonus.Keys)
                {
                    // Add throws if two technologies boost the same troop type.
                    TroopsUpgradeTechnologiesIds.Add(troopTypeId, sceneObjectType.Id);
                }
            }

            if (this.RaidLocationStoryTypes != null)
            {
                // Story types with null or empty location lists are skipped; two locations with
                // the same id make ToDictionary throw.
                this._storyLocationTypeById = this.RaidLocationStoryTypes.Where((RaidLocationStoryType type) => type.RaidLocationTypes != null && type.RaidLocationTypes.Count > 0).SelectMany((RaidLocationStoryType type) => type.RaidLocationTypes).ToDictionary((RaidLocationType type) => (int)type.Id);
            }

            // Current is the same object as this here, since the setter assigns it first. Example:
            // a drawing with id 1101 priced in black crystals per part adds technology id 1001.
            IEnumerable<int> paidTechnologyIds = Current.SceneObjectTypes.Where(t => t.DrawingInfo != null && t.DrawingInfo.PricePerPart != null && t.DrawingInfo.PricePerPart.BlackCrystals > 0)
                 .Select(type => type.Id - 100); //lvl 0 object id = lvl 1 drawing id - 100;
            this.PaidTechnologyIds = new HashSet<int>(paidTechnologyIds);

            // Without items data both item tables keep their earlier values, which are null on the
            // first load.
            if (this.ItemsData != null && this.ItemsData.Items != null)
            {
                this.ItemTypesById = this.ItemsData.Items.ToDictionary(it => it.Id, it => it);
                // Only items with a Missile value are kept; two items naming the same troop type
                // make ToDictionary throw.
                this._missileItemsByTroops = this.ItemsData.Items.Where(i => i.Missile.HasValue).ToDictionary(i => i.Missile.Value, i => (ItemTypeId)i.Id);
            }

            // Buildings where at least one level produces a troop type.
            IEnumerable<SceneObjectType> defences = this.SceneObjectTypes
                .Where(type => type.BuildingInfo != null && type.BuildingInfo.LevelInfos != null && type.BuildingInfo.LevelInfos.Any(bli => bli.TroopsTypeId.HasValue));            
            this.TroopIdToBuildingId = new Dictionary<int, KeyValuePair<int, int>>();
            foreach (SceneObjectType defense in defences)
            {
                // Walks levels from highest to lowest and overwrites, so the lowest producing
                // level wins. Example: levels 2 and 4 give troop 7; i=4 stores (id, 4), then i=2
                // overwrites it with (id, 2). Across buildings, the later one in the list wins.
                for (int i = defense.BuildingInfo.LevelInfos.Length; i > 0; i--)
                {
                    BuildingLevelInfo levelInfo = defense.BuildingInfo.LevelInfos[i - 1];
                    if (!levelInfo.TroopsTypeId.HasValue)
                    {
                        continue;
                    }

                    this.TroopIdToBuildingId[levelInfo.TroopsTypeId.Value] = new KeyValuePair<int, int>(defense.Id, i);
                }
            }

            // Wonder and hero data cache last, after the tables above exist.
            if (this.WonderData != null)
            {
                this.WonderData.Cache();
            }

            if (this.HeroData != null)
            {
                this.HeroData.Cache();
            }                
        }

        #endregion [  CACHED  ]

        #region [  HELPERS  ]

        /// <summary>
        /// A pair of type id and level, the value type of SkillsDependencies.
        /// </summary>
        public class SkillDependecy
        {
            public int Id;
            public int Level;
        }
        /// <summary>
        /// DefaultSectorSkinTypes must be non-null; the result depends on the dictionary's
        /// enumeration order, not on sorted keys.
        /// </summary>
        public string GetDefaultSectorSkin(int level)
        {
            using (Dictionary<int, string>.Enumerator enumerator = DefaultSectorSkinTypes.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (level >= enumerator.Current.Key)
                        return enumerator.Current.Value;
                }
            }
            // Reached only when every key exceeds level; throws KeyNotFoundException if there is
            // no key 0.
            return DefaultSectorSkinTypes[0];
        }

        /// <summary>
        /// Checks in order: a null note gets the key-0 default, note id 0 gets LapidusSectorSkin,
        /// then the note's skin id, then the default for the note's level.
        /// </summary>
        public string GetSectorSkin(UserNote note)
        {
            if (note == null)
                return DefaultSectorSkinTypes[0];
            if (note.Id == 0L)
                return LapidusSectorSkin;
            if (note.SectorSkinId == -1)
                GetDefaultSectorSkin(note.Level);
            // A skin id with no matching SectorSkinType, including -1 unless a type has that id,
            // falls through to the level-based default.
            SectorSkinType sectorSkinType = GetSectorSkinType(note.SectorSkinId);
            if (sectorSkinType != null)
                return sectorSkinType.UrlMap;
            return GetDefaultSectorSkin(note.Level);
        }

        /// <summary>
        /// user.Sector must be non-null; missing skin data or skin id -1 gives the default for the
        /// user's experience level.
        /// </summary>
        public string GetSectorSkin(UserReadContext user)
        {
            if (user.Sector.SkinData != null && user.Sector.SkinData.CurrentSkinTypeId != -1)
            {
                SectorSkinType sectorSkinType = GetSectorSkinType(user.Sector.SkinData.CurrentSkinTypeId);
                if (sectorSkinType != null)
                    return sectorSkinType.UrlMap;
            }
            return GetDefaultSectorSkin(user.Experience.Level);
        }

        /// <summary>
        /// placeId is a zero-based index into the prize array for that rating. Example: with 3
        /// prizes, placeId 3 returns null, as do a missing Current, a missing rating entry, or a
        /// negative place.
        /// </summary>
        public static double? GetWeeklyRatingGoldMoneyPrize(Assets.Model.Base.Gameplay.Ratings.RatingType ratingId, int placeId)
        {
            Assets.Model.Base.Gameplay.LoyalityProgram.Data.UserPrize[] userPrizes;
            Assets.Model.Base.Gameplay.LoyalityProgram.Data.UserPrize prize;
            if (StaticData.Current == null || StaticData.Current.WeeklyRatingPrizes == null || !StaticData.Current.WeeklyRatingPrizes.TryGetValue((int)ratingId, out userPrizes) || placeId < 0 || placeId >= userPrizes.Length)
            {
                return null;
            }

            prize = userPrizes[placeId];
            if (prize.Resources == null)
            {
                return null;
            }

            // The GoldMoney value converts to a nullable double.
            return prize.Resources.GoldMoney;
        }

        /// <summary>
        /// Returns null for an unknown id; Current must be set and cached first.
        /// </summary>
        public static SceneObjectType GetObjectType(int id)
        {
            SceneObjectType type;
            StaticData.Current._scneneObjectTypeById.TryGetValue(id, out type);
            return type;
        }

        /// <summary>
        /// A troop type with no saleable info and zero level-1 Antigen borrows the saleable info of
        /// the type ToRegular maps it to; if that mapping returns the same id, there is none. The
        /// result is always the level-1 info.
        /// </summary>
        public static SaleableLevelInfo GetTroopsSaleableLevelInfo(SceneObjectType sot)
        {
            if (sot.SaleableInfo == null && sot.TroopsInfo.LevelInfos[0].Antigen == 0)
            {
                int vegaTroopsLvl1 = (int)((TroopsTypeId)sot.Id).ToRegular();
                if (vegaTroopsLvl1 == sot.Id)
                {
                    return null;
                }
                sot = StaticData.GetObjectType(vegaTroopsLvl1);
            }
            return sot.SaleableInfo != null ? sot.SaleableInfo.GetLevelInfo(1) : null;
        }

        /// <summary>
        /// First boost type matching both id and percentage, or null when none matches.
        /// </summary>
        public static ResourceMiningBoostType GetResourceMiningBoostType(BoostTypeId id, int percentage)
        {
            return StaticData.Current.ResourceMiningBoostTypes.FirstOrDefault<ResourceMiningBoostType>((ResourceMiningBoostType type) => type.BoostTypeId == id && type.Percentage == percentage);
        }

        /// <summary>
        /// Builds the reverse of the required-object lists: one entry per saleable type and level
        /// that requires type, whatever level of type is required.
        /// </summary>
        public static IEnumerable<RequiredObject> GetDepenedRequireds(SceneObjectType type)
        {
            List<RequiredObject> list = new List<RequiredObject>();
            foreach (SceneObjectType sceneObjectType in Current.SceneObjectTypes)
            {
                if (sceneObjectType.SaleableInfo == null)
                    continue;
                // If any level carries its own required list, only the per-level lists are checked
                // and the type-wide list is ignored.
                if (sceneObjectType.SaleableInfo.LevelInfos.FirstOrDefault((SaleableLevelInfo li) => li.RequiredObjects != null) != null)
                {
                    // Level is the 1-based position. Example: type X's third level requiring type
                    // gives Level 3, TypeId X, added once even if several entries match.
                    for (int index = 0; index < sceneObjectType.SaleableInfo.LevelInfos.Length; ++index)
                    {
                        SaleableLevelInfo saleableLevelInfo = sceneObjectType.SaleableInfo.LevelInfos[index];
                        if (saleableLevelInfo.RequiredObjects != null && sceneObjectType.SaleableInfo.LevelInfos[index].RequiredObjects.Where((RequiredObject ro) => ro.TypeId == type.Id).AotAny())
                            list.Add(new RequiredObject()
                            {
                                Level = index + 1,
                                RequiredType = RequiredType.SceneObject,
                                TypeId = sceneObjectType.Id
                            });
                    }
                }
                else if (sceneObjectType.SaleableInfo.RequiredObjects != null && sceneObjectType.SaleableInfo.RequiredObjects.Where((RequiredObject ro) => ro.TypeId == type.Id).AotAny())
                    list.Add(new RequiredObject()
                    {
                        Level = 1,
                        RequiredType = RequiredType.SceneObject,
                        TypeId = sceneObjectType.Id
                    });
            }
            return list;
        }

        /// <summary>
        /// Lazy: the filter runs when enumerated, against whatever Current holds at that time. A
        /// level restricts matches in per-level lists only; the type-wide list ignores it.
        /// </summary>
        public static IEnumerable<SceneObjectType> GetDependedTypes(SceneObjectType type, int? level = null)
        {
            if (StaticData.Current == null || StaticData.Current.SceneObjectTypes == null)
                return null;
            return StaticData.Current.SceneObjectTypes.Where<SceneObjectType>(sot =>
       {
           if (sot.SaleableInfo == null)
               return false;
           if (sot.SaleableInfo.LevelInfos.FirstOrDefault<SaleableLevelInfo>(li => li.RequiredObjects != null) != null)
           {
               foreach (SaleableLevelInfo saleableLevelInfo in sot.SaleableInfo.LevelInfos)
               {
                   if (saleableLevelInfo.RequiredObjects != null && saleableLevelInfo.RequiredObjects.FirstOrDefault<RequiredObject>(ro =>
                   {
                       if (ro.TypeId == type.Id)
                           return !level.HasValue || ro.Level == level.Value;
                       return false;
                   }) != null)
                       return true;
               }
               return false;
           }
           // A null type-wide list means no dependency, as in GetDepenedRequireds.
           RequiredObject[] requiredObjects = sot.SaleableInfo.RequiredObjects;
           return requiredObjects != null && requiredObjects.FirstOrDefault<RequiredObject>(ro => ro.TypeId == type.Id) != null;
       });
        }

        /// <summary>
        /// Keeps buildings and technologies that require type at exactly level.
        /// </summary>
        public static IEnumerable<SceneObjectType> GetDependentBuildingsAndTech(SceneObjectType type, int level)
        {
            if (StaticData.Current == null || StaticData.Current.SceneObjectTypes == null)
                return null;
            return StaticData.GetDependedTypes(type, new int?(level)).Where<SceneObjectType>(sot =>
       {
           if (!sot.IsBuilding)
               return sot.IsTechnology;
           return true;
       });
        }

        /// <summary>
        /// Calls GetDependedTypes without a level, so troops requiring any level of type are
        /// returned.
        /// </summary>
        public static IEnumerable<SceneObjectType> GetDependentTroops(SceneObjectType type, int level)
        {
            if (StaticData.Current == null || StaticData.Current.SceneObjectTypes == null)
                return null;
            return StaticData.GetDependedTypes(type).Where<SceneObjectType>(sot => sot.IsTroop);
        }

        /// <summary>
        /// Linear scan of SectorSkinTypes, which must be non-null; returns null when no id matches.
        /// </summary>
        public static SectorSkinType GetSectorSkinType(int id)
        {
            for (int index = 0; index < StaticData.Current.SectorSkinTypes.Length; ++index)
            {
                SectorSkinType sectorSkinType = StaticData.Current.SectorSkinTypes[index];
                if (sectorSkinType.Id == id)
                    return sectorSkinType;
            }
            return null;
        }

        /// <summary>
        /// A technology's drawing id is the technology id plus 100. Example: technology 1001 maps
        /// to drawing 1101.
        /// </summary>
        public static SceneObjectType GetDrawingForTechnology(int typeId)
        {
            return StaticData.GetObjectType(typeId + 100);
        }

        /// <summary>
        /// Inverse of GetDrawingForTechnology: drawing 1101 maps to technology 1001.
        /// </summary>
        public static SceneObjectType GetTechnologyForDrawing(int drawingTypeId)
        {
            return StaticData.GetObjectType(drawingTypeId - 100);
        }

        public static bool IsDrawingForTechnology(int typeId, int technologyTypeId)
        {
            return typeId == technologyTypeId + 100;
        }

        /// <summary>
        /// Raid data's own location types come first; the story location table is consulted only
        /// when that lookup returns null.
        /// </summary>
        public static RaidLocationType GetRaidLocationType(RaidLocationTypeId typeId)
        {
            RaidLocationType storyLocation = StaticData.Current.RaidData.GetLocationType(typeId);
            if (storyLocation == null)
                StaticData.Current._storyLocationTypeById.TryGetValue((int)typeId, out storyLocation);
            return storyLocation;
        }

        /// <summary>
        /// Null when the configuration has no notification data.
        /// </summary>
        public Dictionary<int, NotificationSettingsGroupData> GetNotificationsSettings()
        {
            if (NotificationsData == null)
                return null;
            return NotificationsData.NotificationSettings;
        }

        /// <summary>
        /// Null when the item table was never built or the id is absent.
        /// </summary>
        public ItemType GetItemType(int itemTypeId)
        {
            if (ItemTypesById != null && ItemTypesById.ContainsKey(itemTypeId))
                return ItemTypesById[itemTypeId];
            return null;
        }

        /// <summary>
        /// Relies on the missile table that Cache builds from ItemsData.Items.
        /// </summary>
        public static ItemTypeId? GetMissileItem(TroopsTypeId troopTypeId)
        {
            ItemTypeId itemTypeId;
            if (Current._missileItemsByTroops.TryGetValue(troopTypeId, out itemTypeId) == true)
                return itemTypeId;

            return null;
        }

        /// <summary>
        /// Ids of every scene object type with troops info, in SceneObjectTypes order.
        /// </summary>
        public static List<int> GetAllTroopTypes()
        {
            List<int> troops = new List<int>();
            List<SceneObjectType> sceneObjectTypes = Current.SceneObjectTypes;
            for (int index = 0; index < sceneObjectTypes.Count; ++index)
            {
                if (sceneObjectTypes[index].TroopsInfo != null)
                    troops.Add(sceneObjectTypes[index].Id);
            }

            return troops;
        }

        #endregion
    }
}
