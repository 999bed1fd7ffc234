/*
 * Gives a read-only view over a user's common and stats data. Lists are exposed as read-only
 * wrappers, or as empty sequences when the list is null, and GetValue maps each StatsTypeId to its
 * stored counter. As an entity-effects producer, it turns active, enabled alliance achievements
 * into troop stat effects, and it names OnAllianceAchievementsChanged as the event after which
 * those effects may change. ProcessSocialAchievements mirrors unlocked achievement levels to
 * Google Play and Game Center. The constructor needs both data objects to pass MustBeUpdatable.
 */
namespace Assets.Model.Base.Gameplay.Stats {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Assets.Model.Base.Common.Events;
    using Assets.Model.Base.Common.Logging;
    using Assets.Model.Base.Gameplay.Achievements;
    using Assets.Model.Base.Gameplay.Alliances.Data;
    using Assets.Model.Base.Gameplay.EntityEffects;
    using Assets.Model.Base.Gameplay.EntityEffects.Data;
    using Assets.Model.Base.Gameplay.Quests.Completions;
    using Assets.Model.Base.Gameplay.Static;
    using Assets.Model.Base.Gameplay.Users;
    using Assets.Model.Base.Gameplay.Users.Data;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
    using Assets.Model.Base.Gameplay.Common.SceneObjects;

    public abstract class StatsWrapperReadOnly : IEntityEffectsProducer {
        /// <summary>
        /// The logger is named after the declaring type and is used only by
        /// ProduceTroopStatEffects' error path.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        protected readonly UserCommonData CommonData;
        protected readonly UserStatsData StatsData;

        /// <summary>
        /// This is the only event returned from GetProducerUpdatedEvents, so effect consumers watch
        /// it to know when troop effects may need recomputing.
        /// </summary>
        public UserEvent OnAllianceAchievementsChanged = new UserEvent("StatsWrapper.OnAllianceAchievementsChanged");

        protected StatsWrapperReadOnly(User user) {
            CommonData = user.GameData.CommonData.MustBeUpdatable();
            StatsData = user.GameData.StatsData.MustBeUpdatable();
        }

        public DateTime LastSignInTime {
            get { return CommonData.LastSignInTime; }
        }

        public IEnumerable<int> BoughtTroopKitIds {
            // A null list becomes an empty sequence rather than null. List.AsReadOnly wraps the
            // live list, so later changes show through.
            get { return CommonData.BoughtTroopKitIds != null ? CommonData.BoughtTroopKitIds.AsReadOnly() : Enumerable.Empty<int>(); }
        }

        public IEnumerable<int> BoughtResourceKitIds {
            get { return CommonData.BoughtResourceKitIds != null ? CommonData.BoughtResourceKitIds.AsReadOnly() : Enumerable.Empty<int>(); }
        }

        public IEnumerable<AllianceAchievementForUser> AllianceAchievements {
            get {
                return StatsData.AllianceAchievements != null ? StatsData.AllianceAchievements.AsReadOnly() : Enumerable.Empty<AllianceAchievementForUser>();
            }
        }

        public ReadOnlyCollection<Deposit> Deposits {
            get {
                // Unlike the other list properties, this returns null when no deposits are stored,
                // so callers must check for it.
                return StatsData.Deposits != null ? StatsData.Deposits.AsReadOnly() : null;
            }
        }

        public IEnumerable<Achievement> Achievements {
            // The stored sequence is returned as is, with no substitution for null.
            get { return StatsData.Achievements; }
        }

        /// <summary>
        /// Counters are widened to double. ResourcesMining reports the total Capacity() of all
        /// mined resources, while the per-resource cases report single fields. An unlisted typeId
        /// throws.
        /// </summary>
        public double GetValue(StatsTypeId typeId) {
            switch (typeId) {
                case StatsTypeId.RatingTop10:
                    return StatsData.ReachedTop10;
                case StatsTypeId.RatingWin:
                    return StatsData.WonRating;
                case StatsTypeId.SectorsLiberation:
                    return StatsData.LiberatedOtherSectors;
                case StatsTypeId.ReinforcementsSent:
                    return StatsData.ReinforcementTroopsSent;
                case StatsTypeId.FunctionalBuildings:
                    return StatsData.FunctionalBuildingsFinished;
                case StatsTypeId.FunctionalBuildingsUpgrade:
                    return StatsData.FunctionalBuildingsUpgraded;
                case StatsTypeId.DecorBuildings:
                    return StatsData.DecorBuildingsFinished;
                case StatsTypeId.DefensiveBuildings:
                    return StatsData.DefensiveBuildingsFinished;
                case StatsTypeId.ResourcesMining:
                    return StatsData.MinedResources.Capacity();
                case StatsTypeId.MoneyMining:
                    return StatsData.MinedResources.Money;
                case StatsTypeId.TitaniteMining:
                    return StatsData.MinedResources.Titanite;
                case StatsTypeId.UraniumMining:
                    return StatsData.MinedResources.Uranium;
                case StatsTypeId.TechnologiesLearning:
                    return StatsData.TechnologiesLearned;
                case StatsTypeId.TechnologiesUpgrading:
                    return StatsData.TechnologiesUpgraded;
                case StatsTypeId.InfantryTroopsTraining:
                    return StatsData.InfantryTroopsBuilt;
                case StatsTypeId.ArmouredTroopsTraining:
                    return StatsData.ArmouredTroopsBuilt;
                case StatsTypeId.ArtilleryTroopsTraining:
                    return StatsData.ArtilleryTroopsBuilt;
                case StatsTypeId.AerospaceTroopsTraining:
                    return StatsData.AerospaceTroopsBuilt;
                case StatsTypeId.AttackingTroopsTraining:
                    return StatsData.AttackingTroopsBuilt;
                case StatsTypeId.DefensiveTroopsTraining:
                    return StatsData.DefensiveTroopsBuilt;
                case StatsTypeId.SuccessfulIntelligence:
                    return StatsData.SuccessfulIntelligenceCount;
                case StatsTypeId.InvitedFriends:
                    return StatsData.FriendsInvitedCount;
                case StatsTypeId.ClanMembers:
                    return StatsData.ClanMembers;
                case StatsTypeId.OwnOffersAccepted:
                    return StatsData.OwnOffersAccepted;
                case StatsTypeId.TitaniumTreasureBoxes:
                    return StatsData.TreasuresCollected.Titanite;
                case StatsTypeId.UraniumTreasureBoxes:
                    return StatsData.TreasuresCollected.Uranium;
                case StatsTypeId.MoneyTreasureBoxes:
                    return StatsData.TreasuresCollected.Money;
                case StatsTypeId.CyborgsCreated:
                    return StatsData.CyborgsCreated;
                case StatsTypeId.CaravansSent:
                    return StatsData.CaravansSent;
                case StatsTypeId.DailyQuestCompleted:
                    return StatsData.DailyQuestCompleted;
                case StatsTypeId.AllianceDailyQuestCompleted:
                    return StatsData.AllianceDailyQuestComoleted;
                case StatsTypeId.VipDailyQuestCompleted:
                    return StatsData.VipDailyQuestCompleted;
                case StatsTypeId.SuccessfulAttack:
                    return StatsData.SuccessfulAttackCount;

                default:
                    throw new ArgumentOutOfRangeException("typeId");
            }
        }


        public void ProcessSocialAchievements() {
            UnityEngine.Debug.Log("UserStatsWrapper ProcessSocialAchievements");
            // This does nothing while the app is inactive or no stats data is loaded.
            if (!AppModel.IsActive || StatsData == null) {
                return;
            }

            var unlockedAchivements = Achievements.Where(a => a.Level > 0);
            foreach (var achievement in unlockedAchivements) {
                // Each level up to the current one is unlocked in turn. An achievement at level 3
                // unlocks the Play ids at indices 0, 1 and 2, while the single Game Center id for
                // its type is unlocked three times.
                for (int i = 0; i < achievement.Level; i++) {
                    AppModel.Social.GooglePlay.UnlockAchievement(StaticData.Current.AchievementData.PlayMarketAchievementIdsByType[achievement.TypeId][i]);
                    AppModel.Social.GameCenter.UnlockAchievement(StaticData.Current.AchievementData.GetGameCenterAchievementId(achievement.TypeId).ToString());
                }
            }

        }

        /// <summary>
        /// This sums func over the bonus info of achievements with a positive level that are
        /// active, skipping types that are unknown or listed as disabled. For example, two
        /// qualifying achievements yielding 0.05 and 0.1 give 0.15, and a null list gives 0.
        /// </summary>
        public double GetAchievementBonusSum(Func<AlianceAchievementBonusInfo, double> func) {
            double result = 0;
            if (StatsData.AllianceAchievements != null) {
                foreach (var aafu in StatsData.AllianceAchievements.Where(a => a.Level > 0 && a.Active)) {
                    var info = StaticData.Current.AllianceData.GetAchievementType(aafu.TypeId);
                    if (info == null) {
                        continue;
                    }
                    if (StaticData.Current.AllianceData.DisabledAchievementTypes != null && StaticData.Current.AllianceData.DisabledAchievementTypes.Contains((int)info.TypeId)) {
                        continue;
                    }
                    result += func(info.GetLevelInfo(aafu.Level).BonusInfo);
                }
            }
            return result;
        }

        /// <summary>
        /// Each stat kind selects which bonus field is summed into effects. All five defense kinds
        /// use DefenseBonus, and mutation cost negates AntigenBonus so that a bonus lowers the
        /// cost. Other kinds return null, meaning no contribution.
        /// </summary>
        public IEnumerable<EntityStatEffect> ProduceTroopEffects(EntityStatKindId stat, SceneObjectType sot) {
            switch (stat) {
                case EntityStatKindId.TroopsAttack:
                    return ProduceTroopStatEffects(bi => bi.AttackBonus);
                case EntityStatKindId.TroopsIntelligence:
                    return ProduceTroopStatEffects(bi => bi.IntelligenceBonus);
                case EntityStatKindId.TroopsDefenseInfantry:
                case EntityStatKindId.TroopsDefenseArmoured:
                case EntityStatKindId.TroopsDefenseArtillery:
                case EntityStatKindId.TroopsDefenseAerospace:
                case EntityStatKindId.TroopsDefenseAvg:
                    return ProduceTroopStatEffects(bi => bi.DefenseBonus);
                case EntityStatKindId.TroopsMutationCost:
                    return ProduceTroopStatEffects(bi => -bi.AntigenBonus);
                default:
                    return null;
            }
        }

        public IEnumerable<EntityStatEffect> ProduceSectorEffects(EntityStatKindId stat) {
            // Alliance achievements produce no sector effects.
            return null;
        }

        public void GetProducerUpdatedEvents(out List<UserEvent> events, out List<UserEvent<SceneObject>> eventsSo) {
            events = new List<UserEvent>() { OnAllianceAchievementsChanged };
            // No scene-object events are reported, so only OnAllianceAchievementsChanged triggers
            // recomputation.
            eventsSo = null;
        }

        /// <summary>
        /// This builds one effect per qualifying achievement, filtered as in GetAchievementBonusSum
        /// and also skipping missing level info. pos records how far processing of the current
        /// achievement got: -1 before any achievement passes the level and active check, then 0 to
        /// 4 across the steps. On any exception it logs pos and returns null, so a failure in
        /// GetLevelInfo is logged as offset 2.
        /// </summary>
        private List<EntityStatEffect> ProduceTroopStatEffects(Func<AlianceAchievementBonusInfo, double> func) {
            var pos = -1;
            try {
                var result = new List<EntityStatEffect>();
                if (StatsData.AllianceAchievements == null) {
                    return result;
                }
                foreach (var aafu in StatsData.AllianceAchievements) {
                    if (aafu.Level <= 0 || !aafu.Active) {
                        continue;
                    }
                    pos = 0;
                    var info = StaticData.Current.AllianceData.GetAchievementType(aafu.TypeId);
                    pos++;
                    if (info == null || StaticData.Current.AllianceData.DisabledAchievementTypes != null && StaticData.Current.AllianceData.DisabledAchievementTypes.Contains((int)info.TypeId)) {
                        continue;
                    }
                    pos++;
                    var levelInfo = info.GetLevelInfo(aafu.Level);
                    if (levelInfo == null) {
                        continue;
                    }
                    pos++;
                    var value = func(levelInfo.BonusInfo);
                    // Values within 0.0001 of zero are dropped, so achievements that do not touch
                    // this stat add no empty effects.
                    if (Math.Abs(value) < 0.0001) {
                        continue;
                    }
                    pos++;
                    result.Add(new EntityStatEffect {
                        Source = EffectSourceKindId.AllianceAchievement,
                        SourceTypeId = (int)aafu.TypeId,
                        Value = value
                    });
                }
                return result;
            } catch {
                Log.ErrorFormat("Error (TDRU-2383) happened with local offset {0}", pos);
                return null;
            }
        }
    }
}
