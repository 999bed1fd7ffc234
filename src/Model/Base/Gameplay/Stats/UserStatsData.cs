/*
 * Keeps one user's serialized statistics: activity counters, payment records and transactions,
 * achievement lists, bonuses and a gold journal. Update copies another instance onto this one,
 * assigning most fields directly (lists and objects by reference) and merging special offers,
 * achievements and alliance achievements item by item through UpdatableUtils with key matchers.
 * After the merge it raises at most one alliance achievement change event on user.Stats, reruns
 * its social achievement processing, and consumes a true ForceSendPayments by scheduling
 * ProcessLost on AppModel.MainThread. CalcHash folds most of the same fields into a single int
 * with a multiply-by-397 and XOR step.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Stats
{
    public class UserStatsData : IUpdatable<UserStatsData>
    {
        [JsonAttribute("iu")] public int InvitedUsers;
        [JsonAttribute("ib")] public int InviterBonuses;
        [JsonAttribute("di")] public int LastDepositId;
        /// <summary>
        /// Replaced by reference in Update rather than merged, so after an update both instances
        /// share one list.
        /// </summary>
        [JsonAttribute("p")] public List<Deposit> Deposits;
        [JsonAttribute("y")] public List<ThirdPartyPayment> ThirdPartyPayments;
        [JsonAttribute("h")] public List<SpecialOffer> SpecialOffersBought;
        [JsonAttribute("a")] public List<Achievement> Achievements;
        [JsonAttribute("aa")] public List<AllianceAchievementForUser> AllianceAchievements;
        [JsonAttribute("b")] public List<Bonus> Bonuses;
        [JsonAttribute("r")] public Resources MinedResources;
        [JsonAttribute("t")] public Resources TreasuresCollected;
        [JsonAttribute("rt")] public int ReachedTop10;
        [JsonAttribute("wr")] public int WonRating;
        [JsonAttribute("l")] public int LiberatedOtherSectors;
        [JsonAttribute("rs")] public long ReinforcementTroopsSent;
        [JsonAttribute("cs")] public long CaravansSent;
        [JsonAttribute("f")] public int FunctionalBuildingsFinished;
        [JsonAttribute("fu")] public int FunctionalBuildingsUpgraded;
        [JsonAttribute("d")] public int DecorBuildingsFinished;
        [JsonAttribute("db")] public int DefensiveBuildingsFinished;
        [JsonAttribute("tl")] public int TechnologiesLearned;
        [JsonAttribute("tu")] public int TechnologiesUpgraded;
        [JsonAttribute("ti")] public long InfantryTroopsBuilt;
        [JsonAttribute("ta")] public long ArmouredTroopsBuilt;
        [JsonAttribute("tr")] public long ArtilleryTroopsBuilt;
        [JsonAttribute("tv")] public long AerospaceTroopsBuilt;
        [JsonAttribute("at")] public long AttackingTroopsBuilt;
        [JsonAttribute("dt")] public long DefensiveTroopsBuilt;
        [JsonAttribute("it")] public long ReconTroopsBuilt;
        [JsonAttribute("i")] public long SuccessfulIntelligenceCount;
        [JsonAttribute("fi")] public long FriendsInvitedCount;
        [JsonAttribute("c")] public long OwnOffersAccepted;
        [JsonAttribute("cc")] public long CyborgsCreated;
        [JsonAttribute("dc")] public long DailyQuestCompleted;
        [JsonAttribute("ac")] public long AllianceDailyQuestComoleted;
        [JsonAttribute("ec")] public long VipDailyQuestCompleted;

        // FRIENDS
        [JsonAttribute("si")] public long InvitationSent;
        /// <summary>
        /// These two, InvitationSent above and SuccessfulAttackCount below are copied by Update but
        /// left out of CalcHash, so a change to them alone leaves the hash unchanged.
        /// </summary>
        [JsonAttribute("rf")] public long RegisteredFriends;
        [JsonAttribute("fr")] public long FriendsReached15;

        [JsonAttribute("j")] public long SuccessfulAttackCount;
        /// <summary>
        /// Both transaction lists are serialized but neither copied by Update nor folded into
        /// CalcHash, so they keep whatever this instance already held.
        /// </summary>
        [JsonAttribute("o")] public List<PaymentTransaction> OpenTransactions;
        [JsonAttribute("ct")] public List<PaymentTransaction> ClosedTransactions;

        [JsonAttribute("ra")] public bool RecountedAchievements;
        /// <summary>
        /// Starts at -1 rather than 0 on construction; Update overwrites it with the other
        /// instance's value, -1 included.
        /// </summary>
        [JsonAttribute("cm")] public int ClanMembers = -1;
        [JsonAttribute("lb")] public DateTime? LastBattleDate;
        [JsonAttribute("kb")] public bool FilledUserInfo;
        [JsonAttribute("gj")] public GoldMoneyJournal GoldMoneyJournal;
        [JsonAttribute("lp")] public string LastPaymentMethod;
        [JsonAttribute("dp")] public double PurchasesDefencePower;
        [JsonAttribute("op")] public double PurchasesOffencePower;
        /// <summary>
        /// Null and false both mean nothing is pending; a true value received through Update
        /// triggers payment processing and is reset to null.
        /// </summary>
        [JsonAttribute("fs")] public bool? ForceSendPayments;

        /// <summary>
        /// Overwrites this instance from other, which must not be null since its fields are read
        /// unconditionally; user supplies the edit context for the merges and the Stats object
        /// whose event and processing run at the end.
        /// </summary>
        public void Update(UserEditContext user, UserStatsData other)
        {
            InvitedUsers = other.InvitedUsers;
            InviterBonuses = other.InviterBonuses;
            LastDepositId = other.LastDepositId;
            // From here on, lists and objects are assigned by reference, so this instance and
            // other share the same Deposits, ThirdPartyPayments, resources and journal afterwards.
            Deposits = other.Deposits;
            ThirdPartyPayments = other.ThirdPartyPayments;
            MinedResources = other.MinedResources;
            TreasuresCollected = other.TreasuresCollected;
            ReachedTop10 = other.ReachedTop10;
            WonRating = other.WonRating;
            LiberatedOtherSectors = other.LiberatedOtherSectors;
            ReinforcementTroopsSent = other.ReinforcementTroopsSent;
            CaravansSent = other.CaravansSent;
            FunctionalBuildingsFinished = other.FunctionalBuildingsFinished;
            FunctionalBuildingsUpgraded = other.FunctionalBuildingsUpgraded;
            DecorBuildingsFinished = other.DecorBuildingsFinished;
            DefensiveBuildingsFinished = other.DefensiveBuildingsFinished;
            TechnologiesLearned = other.TechnologiesLearned;
            TechnologiesUpgraded = other.TechnologiesUpgraded;
            InfantryTroopsBuilt = other.InfantryTroopsBuilt;
            ArmouredTroopsBuilt = other.ArmouredTroopsBuilt;
            ArtilleryTroopsBuilt = other.ArtilleryTroopsBuilt;
            AerospaceTroopsBuilt = other.AerospaceTroopsBuilt;
            AttackingTroopsBuilt = other.AttackingTroopsBuilt;
            DefensiveTroopsBuilt = other.DefensiveTroopsBuilt;
            ReconTroopsBuilt = other.ReconTroopsBuilt;
            SuccessfulIntelligenceCount = other.SuccessfulIntelligenceCount;
            FriendsInvitedCount = other.FriendsInvitedCount;
            InvitationSent = other.InvitationSent;
            RegisteredFriends = other.RegisteredFriends;
            FriendsReached15 = other.FriendsReached15;
            SuccessfulAttackCount = other.SuccessfulAttackCount;
            OwnOffersAccepted = other.OwnOffersAccepted;
            CyborgsCreated = other.CyborgsCreated;
            DailyQuestCompleted = other.DailyQuestCompleted;
            AllianceDailyQuestComoleted = other.AllianceDailyQuestComoleted;
            VipDailyQuestCompleted = other.VipDailyQuestCompleted;
            RecountedAchievements = other.RecountedAchievements;
            ClanMembers = other.ClanMembers;
            LastBattleDate = other.LastBattleDate;
            FilledUserInfo = other.FilledUserInfo;
            GoldMoneyJournal = other.GoldMoneyJournal;
            LastPaymentMethod = other.LastPaymentMethod;
            PurchasesDefencePower = other.PurchasesDefencePower;
            PurchasesOffencePower = other.PurchasesOffencePower;
            ForceSendPayments = other.ForceSendPayments;

            // Passed by ref so UpdatableUtils can reassign the list itself; special offers are
            // matched on TypeId alone.
            UpdatableUtils.Update(user, ref SpecialOffersBought, other.SpecialOffersBought, (t,o) => t.TypeId == o.TypeId);
            // Achievements match only when both TypeId and Level agree, so an entry with a
            // different Level never pairs with the old one.
            UpdatableUtils.Update(user, ref Achievements, other.Achievements, (t, o) => t.TypeId == o.TypeId && t.Level == o.Level);
            // Set by either branch below and read once afterwards, so one change event is raised
            // however many items changed.
            bool allyAchChanged = false;
            // When other has no alliance list but this one does, the merge is skipped, the list
            // becomes null and that counts as a change; a null-to-null pair goes to the merge
            // instead.
            if (AllianceAchievements != null && other.AllianceAchievements == null)
            {
                allyAchChanged = true;
                AllianceAchievements = other.AllianceAchievements;
            }
            else
            {
                // The two trailing callbacks both just set the flag, so any event UpdatableUtils
                // reports through them counts as a change.
                UpdatableUtils.Update(user, ref AllianceAchievements, other.AllianceAchievements,
                      (t, o) => t.TypeId == o.TypeId && t.Level == o.Level,
                       (cx, ach) => allyAchChanged = true,
                       (cx, ach) => allyAchChanged = true);
            }
            if (allyAchChanged)
            {
                // Raised once, after the merge has finished, and only when a change was flagged.
                user.Stats.OnAllianceAchievementsChanged.Enqueue();
            }
            // Replaced by reference, not merged, so its order and contents follow other exactly.
            Bonuses = other.Bonuses;
            // Called after every field above has been copied and merged, so it sees the fully
            // updated stats.
            user.Stats.ProcessSocialAchievements();
            // Each update that brings a true value schedules processing once and clears the flag
            // to null, so the hash no longer carries it.
            if (ForceSendPayments.HasValue && ForceSendPayments.Value)
            {
                ForceSendPayments = null;
                // ProcessLost is handed to AppModel.MainThread under this label rather than called
                // directly here.
                AppModel.MainThread.DispatchOrEnqueue("UserStatsData_Update.ForceProcessPayments", () => AppModel.Payments.ProcessLost());
            }
        }

        /// <summary>
        /// Each step computes (hash * 397) ^ value, since multiplication binds tighter than XOR,
        /// and overflow wraps silently in the default unchecked context; for example InvitedUsers 1
        /// and InviterBonuses 2 give 1 * 397 = 397, then 397 ^ 2 = 399.
        /// </summary>
        public int CalcHash()
        {
            int hash = InvitedUsers;
            hash = hash * 397 ^ InviterBonuses;
            hash = hash * 397 ^ LastDepositId;
            hash = hash * 397 ^ ReachedTop10;
            hash = hash * 397 ^ WonRating;
            hash = hash * 397 ^ LiberatedOtherSectors;
            // A long hashes to its low 32 bits XOR its high 32 bits, so any count below 2^31
            // hashes to itself.
            hash = hash * 397 ^ ReinforcementTroopsSent.GetHashCode();
            hash = hash * 397 ^ FunctionalBuildingsFinished;
            hash = hash * 397 ^ FunctionalBuildingsUpgraded;
            hash = hash * 397 ^ DecorBuildingsFinished;
            hash = hash * 397 ^ DefensiveBuildingsFinished;
            hash = hash * 397 ^ TechnologiesLearned;
            hash = hash * 397 ^ TechnologiesUpgraded;
            // Hashed as is, so the -1 starting value contributes all bits set at this step.
            hash = hash * 397 ^ ClanMembers;
            hash = hash * 397 ^ InfantryTroopsBuilt.GetHashCode();
            hash = hash * 397 ^ ArmouredTroopsBuilt.GetHashCode();
            hash = hash * 397 ^ ArtilleryTroopsBuilt.GetHashCode();
            hash = hash * 397 ^ AerospaceTroopsBuilt.GetHashCode();
            hash = hash * 397 ^ AttackingTroopsBuilt.GetHashCode();
            hash = hash * 397 ^ DefensiveTroopsBuilt.GetHashCode();
            hash = hash * 397 ^ ReconTroopsBuilt.GetHashCode();
            hash = hash * 397 ^ SuccessfulIntelligenceCount.GetHashCode();
            hash = hash * 397 ^ FriendsInvitedCount.GetHashCode();
            hash = hash * 397 ^ OwnOffersAccepted.GetHashCode();
            hash = hash * 397 ^ CyborgsCreated.GetHashCode();
            hash = hash * 397 ^ RecountedAchievements.GetHashCode();
            // A null LastBattleDate contributes 0; a set date contributes its DateTime hash.
            hash = hash * 397 ^ LastBattleDate.GetHashCode();
            hash = hash * 397 ^ DailyQuestCompleted.GetHashCode();
            hash = hash * 397 ^ AllianceDailyQuestComoleted.GetHashCode();
            hash = hash * 397 ^ VipDailyQuestCompleted.GetHashCode();
            hash = hash * 397 ^ CaravansSent.GetHashCode();
            hash = hash * 397 ^ FilledUserInfo.GetHashCode();
            // Double hashes follow the exact bit pattern, so even tiny rounding differences in
            // these powers change the result.
            hash = hash * 397 ^ PurchasesDefencePower.GetHashCode();
            hash = hash * 397 ^ PurchasesOffencePower.GetHashCode();
            // List<T> and GoldMoneyJournal do not override GetHashCode, so these use reference
            // hashes: assigning a new list or journal changes the result, while editing the
            // existing one in place does not; null adds 0.
            hash = hash*397 ^ (Deposits != null ? Deposits.GetHashCode() : 0);
            hash = hash *397 ^ (ThirdPartyPayments != null ? ThirdPartyPayments.GetHashCode() : 0);
            hash = hash*397 ^ (GoldMoneyJournal != null ? GoldMoneyJournal.GetHashCode() : 0);
            hash = hash*397 ^ (LastPaymentMethod != null ? LastPaymentMethod.GetHashCode() : 0);
            hash = hash * 397 ^ (MinedResources != null ? MinedResources.GetHashCode() : 0);
            hash = hash * 397 ^ (TreasuresCollected != null ? TreasuresCollected.GetHashCode() : 0);

            // Offers, achievements and alliance achievements are hashed through each item's own
            // CalcHash, unlike the reference-hashed lists above; a null list adds 0.
            hash = hash*397 ^ (SpecialOffersBought != null ? UpdatableUtils.CalcHash(SpecialOffersBought, o => o.CalcHash()) : 0);

            // A bool? holding true hashes to 1 and holding false to 0, so false and null both add
            // 0 here and only a pending true shows in the hash.
            hash = hash*397 ^ (ForceSendPayments.HasValue ? ForceSendPayments.GetHashCode() : 0);

            hash = hash * 397 ^ (Achievements != null ? UpdatableUtils.CalcHash(Achievements, o => o.CalcHash()) : 0);
            hash = hash * 397 ^ (AllianceAchievements != null ? UpdatableUtils.CalcHash(AllianceAchievements, o => o.CalcHash()) : 0);
            // Bonuses gets no per-item hasher (null is passed), so how its items are hashed is
            // left to UpdatableUtils.
            hash = hash * 397 ^ (Bonuses != null ? UpdatableUtils.CalcHash<Bonus>(Bonuses, null) : 0);
            return hash;
        }
    }
}
