using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Stats;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Alliances
{
    public abstract class AllianceWrapperReadOnly : IAllianceWrapper, IEntityEffectsProducer
    {
        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public readonly UserEvent OnChanged = new UserEvent("Alliance.OnChanged");
        public readonly UserEvent OnInvitationsChanged = new UserEvent("Alliance.OnInvitationsChanged");
        public readonly UserEvent OnRequestsChanged = new UserEvent("Alliance.OnRequestsChanged");
        public readonly UserEvent OnWonderBonusChanged = new UserEvent("Alliance.OnWonderBonusChanged");

        protected Alliance Alliance;
        protected UserAllianceData UserAllianceData;
        protected UserStatsData StatsData;
        protected bool AcademyJoiningRequestProgressStatus;

        /// <summary>
        /// Alliance stays null until it is loaded, so HasAlliance is false and IsLoading follows
        /// the user's alliance id.
        /// </summary>
        protected AllianceWrapperReadOnly(User user)
        {
            Alliance = null;
            // Both data objects are taken from the user through MustBeUpdatable.
            UserAllianceData = user.GameData.AllianceData.MustBeUpdatable();
            StatsData = user.GameData.StatsData.MustBeUpdatable();
            Membership = new MembershipWrapper();
            KnownAlliances = new KnownAllianceWrapper();
            Permissions = new AlliancePermissionWrapper();
            Towers = new AllianceTowerWrapper();
            Wall = new AllianceWallWrapper();
        }

        /// <summary>
        /// Passes the same user and alliance data to every sub-wrapper, then queues OnChanged so
        /// listeners see the sub-wrappers after all of them are initialised.
        /// </summary>
        void IAllianceWrapper.InitImpl(UserAllianceData userAlliance, Alliance alliance)
        {
            ((IAllianceWrapper) Membership).InitImpl(userAlliance, alliance);
            ((IAllianceWrapper) KnownAlliances).InitImpl(userAlliance, alliance);
            ((IAllianceWrapper) Permissions).InitImpl(userAlliance, alliance);
            ((IAllianceWrapper) Towers).InitImpl(userAlliance, alliance);
            ((IAllianceWrapper) Wall).InitImpl(userAlliance, alliance);

            OnChanged.Enqueue();
        }

        #region Properties

        /// <summary>
        /// These accessors dereference Alliance and its GameData without null checks, so check
        /// HasAlliance before reading them.
        /// </summary>
        public AllianceAppearanceData Appearance
        {
            get { return Alliance.GameData.AppearanceData; }
        }

        public AllianceDiplomacyData Diplomacy
        {
            get { return Alliance.GameData.DiplomacyData; }
        }

        public AllianceAchievementData Achievement
        {
            get { return Alliance.GameData.AchievementData; }
        }

        public AllianceMessageData Message
        {
            get { return Alliance.GameData.MessageData; }
        }

        public AllianceAcademyData Academy
        {
            get { return Alliance.GameData.AcademyData; }
        }

        public AllianceEventData Event
        {
            get { return Alliance.GameData.EventData; }
        }

        public long? OccupiedWonderId
        {
            get { return Alliance.GameData.OccupiedWonderId; }
        }

        public int? AppliedWonderBonus
        {
            get { return Alliance.GameData.AppliedWonderBonus; }
        }

        public long? WonderId
        {
            get { return Alliance.GameData.WonderId; }
        }

        public bool IsKing
        {
            get { return Alliance.GameData.IsKing; }
        }

        public MembershipWrapperReadOnly Membership { get; private set; }
        public KnownAllianceWrapperReadOnly KnownAlliances { get; private set; }
        public AlliancePermissionWrapperReadOnly Permissions { get; private set; }
        public AllianceTowerWrapperReadOnly Towers { get; private set; }
        public AllianceWallWrapperReadonly Wall { get; private set; }

        public bool HasAlliance
        {
            get
            {
                // Both the user's alliance id and the loaded Alliance are needed, so HasAlliance
                // is false while IsLoading is true.
                return UserAllianceData.AllianceId != null && Alliance != null;
            }
        }

        public bool HasAcademy
        {
            get
            {
                return UserAllianceData.AllianceId != null && Alliance != null && Alliance.GameData != null && Alliance.GameData.AcademyData != null && Alliance.GameData.AcademyData.AcademyEnabled;
            }
        }

        public bool AchievementsWereGranted
        {
            get
            {
                // A missing value counts as not granted.
                return UserAllianceData.AchievementsWereGranted != null && UserAllianceData.AchievementsWereGranted.Value;
            }
        }

        public int SegmentId
        {
            get { return Alliance.SegmentId; }
        }

        public long Revision
        {
            get { return Alliance.GameData.Revision; }
        }

        public string Name
        {
            get { return Alliance.Name; }
        }

        public string ShortName
        {
            get { return Alliance.GameData.AppearanceData.ShortName; }
        }

        public long Id
        {
            get { return Alliance.Id; }
        }

        public long? UserAllianceId
        {
            get { return UserAllianceData.AllianceId; }
        }

        public bool DeletionInProgress
        {
            get { return Alliance.GameData.DeletionInProgress; }
        }

        public bool IsLoading
        {
            get
            {
                // The user's data names an alliance but its Alliance object has not been set yet.
                return Alliance == null && UserAllianceData.AllianceId != null;
            }
        }

        public bool UserInAlliance
        {
            get
            {
                // Full membership needs both an alliance id and a rank below Invited; ranks from
                // Invited upward, or no rank at all, count as not in the alliance.
                return
                    UserAllianceData != null &&
                    UserAllianceData.AllianceId != null && UserAllianceData.RankId != null &&
                    UserAllianceData.RankId.Value < AllianceMemberRankId.Invited
                    ;
            }
        }

        public DateTime? DeletionTime
        {
            get { return Alliance.GameData.DeletionTime; }
        }

        public int TowerUpdatesToday
        {
            get { return UserAllianceData.TowerUpdatesToday; }
        }

        /// <summary>
        /// The leader check uses the member record found for AppModel.UserId, not
        /// UserAllianceData.RankId.
        /// </summary>
        public bool IsAllianceLead
        {
            get
            {
                return
                    HasAlliance &&
                    CurrentMember != null &&
                    CurrentMember.RankId == AllianceMemberRankId.Leader
                    ;
            }
        }

        /// <summary>
        /// Any member record whose rank is not Leader counts, including ranks from Invited upward.
        /// </summary>
        public bool IsSimpleAllianceMember
        {
            get
            {
                return
                    HasAlliance &&
                    CurrentMember != null &&
                    CurrentMember.RankId != AllianceMemberRankId.Leader
                    ;
            }
        }

        public AllianceMemberRankId? UserRankId
        {
            get
            {
                return UserAllianceData.RankId;
            }
        }

        public AllianceMember CurrentMember
        {
            get
            {
                return Membership.GetMember(AppModel.UserId);
            }
        }

        public AllianceMember GetMember(long userId)
        {
            return Membership.GetMember(userId);
        }

        public DateTime? UserJoinDate
        {
            get { return UserAllianceData.JoinDate; }
        }

        public bool IsAcademyJoiningRequestInProgress
        {
            get { return AcademyJoiningRequestProgressStatus; }
        }

        /// <summary>
        /// A read-only wrapper over the user's request list, so callers cannot modify it through
        /// this property.
        /// </summary>
        public IEnumerable<UserAllianceRequest> UserAllainceRequests
        {
            get { return UserAllianceData.Requests.AsReadOnly(); }
        }

        public IEnumerable<UserAllianceInvitation> UserAllainceInvitations
        {
            get { return UserAllianceData.Invitations.AsReadOnly(); }
        }

        public int RatingLevelPosition
        {
            get
            {
                return Alliance.RatingLevelPos;
            }
        }

        public double RatingValue
        {
            get
            {
                return Alliance.RatingValue;
            }
        }

        /// <summary>
        /// The four ranks listed count as low; a missing member record gives false.
        /// </summary>
        public bool HasLowRang
        {
            get
            {
                return
                    CurrentMember != null &&
                    (CurrentMember.RankId == AllianceMemberRankId.Invited || CurrentMember.RankId == AllianceMemberRankId.Trainee
                    || CurrentMember.RankId == AllianceMemberRankId.Recruit || CurrentMember.RankId == AllianceMemberRankId.Staff);
            }
        }

        public List<long> GetKnownUserIds()
        {
            if (Alliance == null)
                return new List<long>();

            return GetKnownUserIds(Alliance.GameData);
        }
        /// <summary>
        /// A HashSet drops duplicates, so a user who is both a member and has a request or
        /// invitation appears once; each null list is skipped.
        /// </summary>
        public static List<long> GetKnownUserIds(AllianceGameData gameData)
        {
            HashSet<long> ret = new HashSet<long>();
            if (gameData.MembershipData.Members != null)
                foreach (var member in gameData.MembershipData.Members)
                    ret.Add(member.UserId);

            if (gameData.MembershipData.InvitationsSent != null)
                foreach (var invitation in gameData.MembershipData.InvitationsSent)
                    ret.Add(invitation.UserId);
            
            if (gameData.MembershipData.RequestsReceived != null)
                foreach (var request in gameData.MembershipData.RequestsReceived)
                    ret.Add(request.UserId);

            return ret.ToList();
        }

        public List<long> GetKnownAllianceIds()
        {
            if (Alliance == null)
                return new List<long>();

            return GetKnownAllianceIds(Alliance.GameData.KnownAllianceData);
        }
        /// <summary>
        /// Null known data gives an empty list; otherwise both KnownAlliances and
        /// KnownAllianceRequests are read without null checks.
        /// </summary>
        public static List<long> GetKnownAllianceIds(KnownAllianceData knownData)
        {
            HashSet<long> ret = new HashSet<long>();

            if (knownData == null)
                return ret.ToList();

            foreach (var knownAlliance in knownData.KnownAlliances)
                ret.Add(knownAlliance.AllianceId);

            foreach (var request in knownData.KnownAllianceRequests)
                ret.Add(request.FromAllianceId);
            
            return ret.ToList();
        }

        /// <summary>
        /// Null tower data gives an empty list; the ids are copied into a new list.
        /// </summary>
        public static List<long> GetKnownTowerIds(AllianceTowerData towerData)
        {
            if (towerData == null)
                return new List<long>();

            return towerData.OccupiedTowerIds.ToList();
        }
        #endregion

        #region IEntityEffectsProducer
        public IEnumerable<EntityStatEffect> ProduceTroopEffects(EntityStatKindId stat, SceneObjectType sot)
        {
            return GetStatEffects(stat, sot.Id);
        }

        public IEnumerable<EntityStatEffect> ProduceSectorEffects(EntityStatKindId stat)
        {
            return GetStatEffects(stat);
        }

        /// <summary>
        /// Only OnWonderBonusChanged signals that produced effects may have changed; there are no
        /// per-scene-object events, so eventsSo is null.
        /// </summary>
        public void GetProducerUpdatedEvents(out List<UserEvent> events, out List<UserEvent<SceneObject>> eventsSo)
        {
            events = new List<UserEvent>() {OnWonderBonusChanged};
            eventsSo = null;
        }

        private  List<EntityStatEffect> GetStatEffects(EntityStatKindId stat, int? sotId = null)
        {

            // Returns null, not an empty list, when the user is not a full member or no wonder
            // bonus is applied; callers of ProduceTroopEffects and ProduceSectorEffects receive
            // that null.
            if (!UserInAlliance || UserAllianceData.AppliedWonderBonus == null) return null;

            var result = new List<EntityStatEffect>();

            var wonderEffects = GetWonderEffects(stat);
            if (wonderEffects == null) return null;

            foreach (var wonderEffect in wonderEffects)
            {
                // A null sotId means a sector query, so no troop-type filter applies; with a
                // sotId, effects that do not affect that troop type are skipped.
                if (sotId != null && !wonderEffect.AffectsTroopType(sotId.Value)) continue;

                // Effects are cloned before Source and SourceTypeId are set, so the list held by
                // StaticData.Current.WonderData is not altered.
                var newWonderEffect = wonderEffect.Clone();
                newWonderEffect.Source = EffectSourceKindId.WonderBonus;
                newWonderEffect.SourceTypeId = UserAllianceData.AppliedWonderBonus.Value;
                result.Add(newWonderEffect);
            }

            return result;
        }


        /// <summary>
        /// Returns null when no bonus is applied, or whatever WonderData returns for the applied
        /// bonus id.
        /// </summary>
        public List<EntityStatEffect> GetWonderEffects()
        {
            if (UserAllianceData.AppliedWonderBonus == null) return null;
            return StaticData.Current.WonderData.GetWonderEffects(UserAllianceData.AppliedWonderBonus.Value);
        }

        public List<EntityStatEffect> GetWonderEffects(EntityStatKindId stat)
        {
            if (UserAllianceData.AppliedWonderBonus == null) return null;
            var effects = StaticData.Current.WonderData.GetWonderEffects(UserAllianceData.AppliedWonderBonus.Value);
            if (effects == null) return null;

            switch (stat)
            {
                    // Every per-type defence stat is served by the single TroopsDefenseAvg wonder
                    // effects, so a wonder that lists a per-type defence stat is never returned
                    // for it here; e.g. a query for TroopsDefenseArmoured yields only the Avg
                    // entries.
                    case EntityStatKindId.TroopsDefenseInfantry:
                    case EntityStatKindId.TroopsDefenseArmoured:
                    case EntityStatKindId.TroopsDefenseArtillery:
                    case EntityStatKindId.TroopsDefenseAerospace:
                    case EntityStatKindId.TroopsDefenseAvg:
                        {
                            return effects.Where(e => e.Stat == EntityStatKindId.TroopsDefenseAvg).ToList();
                        }
                default:
                    return effects.Where(e => e.Stat == stat).ToList();
            }

        }

        /// <summary>
        /// Sums Value over wonder effects whose Stat matches exactly, so unlike
        /// GetWonderEffects(stat) a per-type defence stat does not map to TroopsDefenseAvg here.
        /// Two matching effects of 0.1 and 0.05 give 0.15; no applied bonus gives 0.
        /// </summary>
        public double GetStatModifier(EntityStatKindId stat, int? sotId = null)
        {
            // This checks only that a bonus is applied, not that the user is a full member as
            // GetStatEffects does.
            if (UserAllianceData.AppliedWonderBonus == null) return 0;
            double result = 0.0;
            var effects = StaticData.Current.WonderData.GetWonderEffects(UserAllianceData.AppliedWonderBonus.Value);
            if (effects != null)
            {
                foreach (var wonderEffect in effects)
                {
                    if (wonderEffect.Stat == stat)
                        if (sotId == null || wonderEffect.AffectsTroopType(sotId.Value))
                            result += wonderEffect.Value;
                }
            }

            return result;
        }


        #endregion
    }
}
