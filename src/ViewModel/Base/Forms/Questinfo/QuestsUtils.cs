/*
 * Classifies quests and maps them to UI choices. GetQuestType sorts a quest by which field of its
 * first completion is set, and GetPrefabName turns that kind into a prefab name. GetQuestTarget
 * decides where the quest's action leads: first by specific prototype ids, then by object type for
 * non-achievement quests, or by completion codes for achievements. SetGoToText turns that target
 * into localized button text. CheckTargetBuilding tells whether the recommended quest asks for a
 * given building type.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Common.Localization;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
    public static class QuestsUtils
    {
        public static int LastInitedQuestPrototype { get; set; }

        /// <summary>
        /// The numeric values double as keys of DescriptionPrefabs, so each kind needs an entry
        /// there or GetPrefabName throws.
        /// </summary>
        public enum QuestType
        {
            Achievement,
            ConstractionBuildings,
            ConstractionTechnologies,
            ConstractionTroops,
            RaidAndSimpleLocations
        }

        /// <summary>
        /// Destinations a quest's action can lead to. None is the result whenever nothing more
        /// specific matches.
        /// </summary>
        public enum QuestTargetType
        {
            Building,
            BlackMarket,
            BlackmarketTroop,
            BunkerSendTroops,
            BunkerUpgrade,
            Hospital,
            Help,
            Mail,
            Map,
            RadarMines,
            RadarRaidLocations,
            Ratings,
            SimpleTroop,
            Technology,
            UnitShop,
            UnitShopInfantry,
            UnitShopArtillery,
            UnitShopArmored,
            UnitShopAeroSpace,
            UserProfile,
            Settings,
            Embassy,
            SendResources,
            ResourceClicker,
            TutorialQuests,
            BuyDrawing,
            Profile,
            CreateAlliance,
            None
        }

        /// <summary>
        /// Maps each QuestType, cast to int, to the name of its description prefab.
        /// </summary>
        private static readonly Dictionary<int, string> DescriptionPrefabs = new Dictionary<int, string>
        {
            {(int)QuestType.Achievement, "AchievementQuest"},
            {(int)QuestType.ConstractionBuildings, "TempBuildingQuest"},
            {(int)QuestType.ConstractionTechnologies, "TempTechnologyQuest"},
            {(int)QuestType.ConstractionTroops, "TempTroopsQuest"},
            {(int)QuestType.RaidAndSimpleLocations, "LocationsQuest"}
        };

        /// <summary>
        /// Only the first completion is inspected, and the order of checks sets priority. For
        /// example, a completion with both a stats field and a building field counts as an
        /// achievement.
        /// </summary>
        public static QuestType GetQuestType(List<QuestCompletion> completions, Quest quest)
        {
            // A null list counts as an achievement. An empty list is not guarded and fails on
            // index 0.
            if (completions == null || completions[0].ByStats != null || completions[0].ByClient != null ||
                completions[0].ByServer != null || completions[0].ByBattle != null || completions[0].ByDrawingOrTechnology != null) {
                return QuestType.Achievement;
            }

            if (completions[0].ByBuilding != null) {
                return QuestType.ConstractionBuildings;
            }

            if (completions[0].ByTechnology != null) {
                return QuestType.ConstractionTechnologies;
            }

            if (completions[0].ByTroops != null) {
                return QuestType.ConstractionTroops;
            }

            if (completions[0].RaidLocation != null) {
                return QuestType.RaidAndSimpleLocations;
            }

            // Reached when the first completion has none of the checked fields set.
            throw new Exception("Unknown quest");
        }

        /// <summary>
        /// Most targets get the shared "go to" prefix plus a target-specific phrase. Targets that
        /// start the quest in place get only the start-quest text. The prefix ends with a space so
        /// the two parts read as separate words.
        /// </summary>
        public static string SetGoToText(UserReadContext user, bool isAchievement, UserRef<QuestState> state, SceneObjectType type)
        {
            string textStart = string.Format("{0} ", Localizer.Instance.Localize("forms-questInfo-transferToQuestObjectInfo"));

            switch (GetQuestTarget(user, isAchievement, state, type)) {
            case QuestTargetType.Building:
                return string.Format("{0}{1}", textStart, Localizer.Instance.Localize("controls-questActionButton-buildingQuestAction"));

            case QuestTargetType.Technology:
            case QuestTargetType.BuyDrawing:
                return string.Format("{0}{1}", textStart, Localizer.Instance.Localize("controls-questActionButton-technologyQuestAction"));

            case QuestTargetType.SimpleTroop:
                return string.Format("{0}{1}", textStart, Localizer.Instance.Localize("controls-questActionButton-troopQuestAction"));

            case QuestTargetType.Hospital:
                return string.Format("{0}{1}", textStart, Localizer.Instance.Localize("controls-questActionButton-resurrectionQuestAction"));

            case QuestTargetType.Help:
                return string.Format("{0}{1}", textStart, Localizer.Instance.Localize("controls-questActionButton-openHelpQuestAction"));

            case QuestTargetType.BunkerSendTroops:
            case QuestTargetType.BunkerUpgrade:
                return string.Format("{0}{1}", textStart, Localizer.Instance.Localize("controls-questActionButton-bunkerQuestAction"));

            case QuestTargetType.RadarMines:
                return string.Format("{0}{1}", textStart, Localizer.Instance.Localize("controls-questActionButton-locationQuestAction"));

            case QuestTargetType.BlackMarket:
            case QuestTargetType.CreateAlliance:
                return Localizer.Instance.Localize("forms-questInfo-startQuest");

            case QuestTargetType.Mail:
                return Localizer.Instance.Localize("forms-questInfo-startQuest");

            case QuestTargetType.UserProfile:
                return string.Format("{0}{1}", textStart, Localizer.Instance.Localize("controls-questActionButton-profileQuestAction"));

            case QuestTargetType.Ratings:
                return string.Format("{0}{1}", textStart, Localizer.Instance.Localize("controls-questActionButton-ratingQuestAction"));

            case QuestTargetType.UnitShopInfantry:
            case QuestTargetType.UnitShopArtillery:
            case QuestTargetType.UnitShopArmored:
            case QuestTargetType.UnitShopAeroSpace:
                return string.Format("{0}{1}", textStart, Localizer.Instance.Localize("controls-questActionButton-troopsQuestAction"));

            case QuestTargetType.Map:
                return string.Format("{0}{1}", textStart, Localizer.Instance.Localize("controls-questActionButton-globalMapQuestAction"));

            case QuestTargetType.Embassy:
            case QuestTargetType.SendResources:
            case QuestTargetType.ResourceClicker:
            case QuestTargetType.TutorialQuests:
            case QuestTargetType.Profile:
            case QuestTargetType.None:
                return Localizer.Instance.Localize("forms-questInfo-startQuest");

            // UnitShop, BlackmarketTroop, RadarRaidLocations and Settings land here and get an
            // empty caption. GetQuestTarget can return UnitShop, for attacking-troops training
            // stats.
            default:
                return string.Empty;
            }
        }

        /// <summary>
        /// Specific prototype ids win over everything else. After that the path depends on
        /// isAchieveQuest, and anything left unmatched falls to None at the end.
        /// </summary>
        public static QuestTargetType GetQuestTarget(UserReadContext user, bool isAchieveQuest, UserRef<QuestState> state, SceneObjectType type)
        {
            var quest = state.Get(user);
            // Because these checks come first, a join-alliance quest, for example, goes to Embassy
            // whatever its completions say.
            if (quest.PrototypeId == FluentQuestId.CreateBraredexId || quest.PrototypeId == FluentQuestId.CreateFacebookId || quest.PrototypeId == FeatureQuestId.BindAccount) {
                return QuestTargetType.Profile;
            }

            if (quest.PrototypeId == FluentQuestId.JoinAlliance) {
                return QuestTargetType.Embassy;
            }

            if (quest.PrototypeId == FluentQuestId.TutorialQuests) {
                return QuestTargetType.TutorialQuests;
            }

            if (quest.PrototypeId == FluentQuestId.BuyDrawing) {
                return QuestTargetType.BuyDrawing;
            }

            if (quest.PrototypeId == FluentQuestId.OberonReinforcements) {
                return QuestTargetType.Mail;
            }

            if (!isAchieveQuest) {
                // For non-achievement quests only the given type matters. A null type, or a type
                // that is not a building, technology or troop, gives None.
                if (type == null) {
                    return QuestTargetType.None;
                }

                if (type.IsBuilding) {
                    // The bunker is the one building routed separately. SetGoToText gives it the
                    // bunker caption instead of the generic building one.
                    if (type.Id == BuildingTypeId.BuildingIdBunker) {
                        return QuestTargetType.BunkerUpgrade;
                    }

                    return QuestTargetType.Building;
                }

                if (type.IsTechnology) {
                    return QuestTargetType.Technology;
                }

                if (type.IsTroop) {
                    return QuestTargetType.SimpleTroop;
                }
            }

            else if (quest.Completions != null) {
                // Achievement branch, where a null completion list falls through to None. Only the
                // first completion is read, and the first non-null field among server, client,
                // stats and battle decides. An unknown code in that field gives None.
                if (quest.Completions[0].ByServer != null) {
                    switch (quest.Completions[0].ByServer.Code) {
                    case QuestCompletionByServerCode.ResurrectUnit:
                        return QuestTargetType.Hospital;
                    case QuestCompletionByServerCode.RetrievedTroopsFromBunker:
                    case QuestCompletionByServerCode.SendTroopsToBunker:
                        return QuestTargetType.BunkerSendTroops;
                    case QuestCompletionByServerCode.CaptureMine:
                    case QuestCompletionByServerCode.CollectResourcesFromMine:
                        return QuestTargetType.RadarMines;
                    case QuestCompletionByServerCode.ChangeSectorName:
                        return QuestTargetType.UserProfile;
                    case QuestCompletionByServerCode.SendTradingUnitWithResources:
                        return QuestTargetType.SendResources;
                    case QuestCompletionByServerCode.CollectResourcesFromLocalStorage:
                        return QuestTargetType.ResourceClicker;
                    case QuestCompletionByServerCode.CreateAlliance:
                        return QuestTargetType.CreateAlliance;
                    default:
                        return QuestTargetType.None;
                    }
                }

                if (quest.Completions[0].ByClient != null) {
                    switch (quest.Completions[0].ByClient.Code) {
                    case QuestCompletionByClientCode.OpenBlackMarket:
                        return QuestTargetType.BlackMarket;
                    case QuestCompletionByClientCode.OpenMail:
                    case QuestCompletionByClientCode.OpenAdviser:
                        return QuestTargetType.Mail;
                    case QuestCompletionByClientCode.OpenProfile:
                        return QuestTargetType.UserProfile;
                    case QuestCompletionByClientCode.OpenRatings:
                        return QuestTargetType.Ratings;
                    case QuestCompletionByClientCode.OpenHelp:
                        return QuestTargetType.Help;
                    default:
                        return QuestTargetType.None;
                    }
                }

                if (quest.Completions[0].ByStats != null) {
                    switch (quest.Completions[0].ByStats.StatsTypeId) {
                    case StatsTypeId.InfantryTroopsTraining:
                        return QuestTargetType.UnitShopInfantry;
                    case StatsTypeId.AerospaceTroopsTraining:
                        return QuestTargetType.UnitShopAeroSpace;
                    case StatsTypeId.ArmouredTroopsTraining:
                        return QuestTargetType.UnitShopArmored;
                    case StatsTypeId.ArtilleryTroopsTraining:
                        return QuestTargetType.UnitShopArtillery;
                    case StatsTypeId.AttackingTroopsTraining:
                        return QuestTargetType.UnitShop;
                    default:
                        return QuestTargetType.None;
                    }
                }

                if (quest.Completions[0].ByBattle != null) {
                    switch (quest.Completions[0].ByBattle.OrderId) {
                    case TroopsOrderId.Bunker:
                        // Bunker breaks out of the switch instead of returning, so it also reaches
                        // the final None.
                        break;
                    case TroopsOrderId.Robbery:
                        return QuestTargetType.Map;
                    case TroopsOrderId.Intelligence:
                        return QuestTargetType.Map;
                    default:
                        return QuestTargetType.None;
                    }
                }
            }

            return QuestTargetType.None;
        }

        /// <summary>
        /// Unknown completions already throw inside GetQuestType. Indexing throws only if a
        /// returned kind is missing from DescriptionPrefabs.
        /// </summary>
        public static string GetPrefabName(List<QuestCompletion> completeons, Quest quest)
        {
            return DescriptionPrefabs[(int)GetQuestType(completeons, quest)];
        }

        /// <summary>
        /// Fixed prototype ids of particular build and buy quests.
        /// </summary>
        public enum BuildQuestPrototypes {
            BuildWareHouse          = 200105,
            BuildBank               = 200106,
            BuildBarraks            = 200108,
            BuildWareHouses         = 200126,
            BuildBanks              = 200125,
            BuyTurret               = 200162,
            BuyTurretPromo          = 70760,
            BuyImmortals            = 200163,
            BuyImmortalsPromo       = 70631
        }

        /// <summary>
        /// Fixed slot numbers keyed by target name.
        /// </summary>
        public enum BuildingTargetSlots {
            Barraks                 = 109,
            FirstWarehouse          = 120,
            FirstBank               = 121,
            SecondWarehouse         = 118,
            SecondBank              = 108,
            Turret                  = 1003,
            Immortals               = 2004,
        }

        public class RecommendedQuestBuildingParameters
        {
            public int BuildingTypeId;
            public int Level;
        }

        /// <summary>
        /// Null means no recommended building type is set.
        /// </summary>
        public static int? RecommendedQuestBuildingTypeId { get; set; }

        /// <summary>
        /// True only when a recommended quest exists with at least one completion, and its first
        /// completion is a building completion whose SotId equals targetBuilding. A recommended
        /// technology quest, for example, gives false.
        /// </summary>
        public static bool CheckTargetBuilding(UserReadContext user, int targetBuilding)
        {
            var currentQuestState = user.Quests.GetRecommendedQuest();
            if (currentQuestState == null || currentQuestState.Completions == null || currentQuestState.Completions.Count == 0) {
                return false;
            }
            var completion = currentQuestState.Completions[0].ByBuilding;
            return completion != null && completion.SotId == targetBuilding;
        }
    }
}
