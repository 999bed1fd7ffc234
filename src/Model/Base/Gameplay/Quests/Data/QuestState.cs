/*
 * Holds one quest's server-side state and folds newer server copies into the existing object
 * through Update. Update replaces the fields, decides whether anything meaningful changed, and on
 * a change raises side effects and queues the state in user.Quests.QuestStateChanged. Derived
 * properties measure time against AppModel.ServerTime, so deadline and start values are seconds
 * relative to server time. CalcHash folds most serialized fields into one number, and Update
 * leaves the JsonSkip client-only fields untouched.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Quests.Data {
    public class QuestState : IUpdatable<QuestState> {
        [JsonAttribute("l")] public int QuestId;
        [JsonAttribute("i")] public int PrototypeId;
        [JsonAttribute("r")] public bool IsRead;
        [JsonAttribute("f")] public bool IsForced;      // Обязательный ли квест или можно пропустить?
        [JsonAttribute("s")] public QuestStateId StateId;
        [JsonAttribute("a")] public DateTime TimeOpened;
        [JsonAttribute("z")] public DateTime? TimeWindowOpened;
        [JsonAttribute("t")] public DateTime? TimeStarted;
        [JsonAttribute("d")] public DateTime? TimeDeadline;
        [JsonAttribute(".ts")] public DateTime? UpcomingStartTime;
        [JsonAttribute("c")] public List<QuestCompletion> Completions;
        [JsonAttribute("di")] public List<QuestDepositDiscount> DiscountItems;

        [JsonAttribute("fd")] public QuestDepositDiscount DepositDiscount;

        [JsonAttribute("b")] public QuestBonuses Bonuses;
        [JsonAttribute("sb")] public List<SelectableBonusSlot> SelectableBonuses;
        [JsonAttribute("w")] public bool IsWindowOpened;

        [JsonAttribute(".r")] public int? Rev;

        // Client Only:
        [JsonSkip] public DateTime? LastStartedTime;
        [JsonSkip] public int Attempts;

        public bool IsTrigger {
            get { return DepositDiscount != null && DepositDiscount.IsTrigger; }
        }
        public bool IsNew { get { return StateId == QuestStateId.New; } }
        public bool IsCompleted { get { return StateId == QuestStateId.Completed; } }
        public bool IsUpcoming { get { return StateId == QuestStateId.Upcoming; } }
        public bool IsProgress { get { return StateId == QuestStateId.InProgress; } }
        /// <summary>
        /// With no deadline TimeToDeadLine is 0, so any quest without a deadline that is not
        /// completed reads as completing.
        /// </summary>
        public bool IsCompleting { get { return TimeToDeadLine <= 0 && !IsCompleted; } }
        /// <summary>
        /// Positive before the deadline, negative after it, and 0 when no deadline is set.
        /// </summary>
        public double TimeToDeadLine { get { return TimeDeadline.HasValue ? (TimeDeadline.Value - AppModel.ServerTime.UtcNow).TotalSeconds : 0d; } }
        public double TimeToStart { get { return UpcomingStartTime.HasValue ? (UpcomingStartTime.Value - AppModel.ServerTime.UtcNow).TotalSeconds : 0d; } }

        /// <summary>
        /// Only the first completion is consulted.
        /// </summary>
        public QuestCompletionGlobalMission GlobalMissionComplition { get { return Completions == null || Completions.Count == 0 ? null : Completions[0].GlobalMission; } }
        public bool IsMonsterQuest { get { return Completions != null && AotFixes.AotAny(Completions) && Completions[0].ByBattle != null && Completions[0].ByBattle.OrderId == TroopsOrderId.MonsterAttack; } }

        /// <summary>
        /// Only a new StateId, a different deadline or changed global mission progress counts as a
        /// change; the other timestamps, bonuses and flags are replaced silently.
        /// </summary>
        public void Update(UserEditContext user, QuestState other) {
            // The result of UpdatableUtils.Update seeds the change flag.
            bool changes = UpdatableUtils.Update(ref StateId, other.StateId);
            // Compared before TimeDeadline is overwritten below; Nullable.Equals treats two nulls
            // as equal.
            changes |= Nullable.Equals(TimeDeadline, other.TimeDeadline) == false;
            TimeOpened = other.TimeOpened;
            TimeWindowOpened = other.TimeWindowOpened;
            TimeStarted = other.TimeStarted;
            TimeDeadline = other.TimeDeadline;
            UpcomingStartTime = other.UpcomingStartTime;
            DepositDiscount = other.DepositDiscount;
            Bonuses = other.Bonuses; IsWindowOpened = other.IsWindowOpened; IsRead = other.IsRead;
            // Read before Completions is replaced so the old progress can be compared with the
            // server's; a server state without a global mission completion counts as a change.
            QuestCompletionGlobalMission myGlobalCompletion = GlobalMissionComplition;
            if (myGlobalCompletion != null) {
                var serverCompletion = other.GlobalMissionComplition;
                changes = changes || serverCompletion == null || myGlobalCompletion.BonusUserCurrent != serverCompletion.BonusUserCurrent || myGlobalCompletion.UserLeague != serverCompletion.UserLeague;
            }  
            Completions = other.Completions;
            DiscountItems = other.DiscountItems; SelectableBonuses = other.SelectableBonuses;
			// StateId already holds the server value here, so the completion branch reacts to the
			// new state.
			if (changes) {
                if (StateId == QuestStateId.Completed) {
                    // user.Quests is indexed by QuestId to reach the quest's category.
                    var quest = user.Quests[QuestId];
                    // Daily quests finished by an item raise no notification.
                    if (quest.CategoryId == QuestCategoryId.Daily && !IsComplitedByItem()) AppModel.Notifications.Push("notification-daily_finished", NotificationGroupId.DailyQuests, NotificationTransitionType.DailyQuestsForm);
                    switch (PrototypeId) {
                        // The tutorial completion report is routed through the main thread
                        // dispatcher rather than run inline.
                        case FluentQuestId.FinishAllTutorial: AppModel.MainThread.DispatchOrEnqueue("Advertising report", () => AppModel.Advertising.TryReportCompleteTutorial()); break;
                    }
                } 
				// Queued after all fields are replaced, so consumers see the updated state.
				user.Quests.QuestStateChanged.Enqueue(this);
			}
        }

        /// <summary>
        /// Combines fields with the multiply-by-397 and XOR pattern, and unchecked lets the
        /// multiplication wrap. IsRead, IsForced, Rev, DepositDiscount and the client-only fields
        /// are left out, so changes to them keep the same hash.
        /// </summary>
        public int CalcHash() {
            unchecked {
                var hashCode = QuestId;
                hashCode = (hashCode * 397) ^ PrototypeId;
                hashCode = (hashCode * 397) ^ (int) StateId;
                hashCode = (hashCode * 397) ^ TimeOpened.GetHashCode();
                hashCode = (hashCode * 397) ^ TimeWindowOpened.GetHashCode();
                hashCode = (hashCode * 397) ^ TimeStarted.GetHashCode();
                hashCode = (hashCode * 397) ^ TimeDeadline.GetHashCode();
                hashCode = (hashCode * 397) ^ UpcomingStartTime.GetHashCode();
                // QuestBonuses does not override GetHashCode, so this term follows object
                // identity: a new Bonuses instance with equal contents still changes the hash.
                hashCode = (hashCode * 397) ^ (Bonuses != null ? Bonuses.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ IsWindowOpened.GetHashCode();
                hashCode = (hashCode * 397) ^ (Completions != null ? Completions.CalcHash() : 0);
                hashCode = (hashCode * 397) ^ (DiscountItems != null ? DiscountItems.CalcHash() : 0);
                hashCode = (hashCode * 397) ^ (SelectableBonuses != null ? SelectableBonuses.CalcHash() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// True when any completion's daily part reports CompletedByItem; used here only to
        /// suppress the daily notification.
        /// </summary>
        private bool IsComplitedByItem() {
            if (Completions == null || Completions.Count == 0) return false;
            for (int i = 0; i < Completions.Count; i++) {
                if (Completions[i].Daily != null && Completions[i].Daily.CompletedByItem) return true;
            }
            return false;
        }
    }
}
