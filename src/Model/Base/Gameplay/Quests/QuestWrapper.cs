/*
 * Mutable layer over the read-only quest wrapper that keeps the user's opened quest states, read
 * marks, cached state lists and rewards in step with server commands. The constructor drops
 * stats-based top achievements. CacheStates rebuilds the client and deadline lists and the
 * daily-limit flag, and Refresh then uses those lists and that flag to decide whether to send
 * refresh or completion commands. Read marks flow from settings into QuestIdsMarkedAsRead and the
 * states, and ReadQuestIdsAreDirty flags that they changed. AddReward and RemoveReward are paired
 * through a RewardUndoState so that a granted reward can be taken back.
 */
using System;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Artifacts.Data;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Network.GameServer;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Model.Base.Gameplay.Quests
{
    public class QuestWrapper : QuestWrapperReadOnly
    {
        /// <summary>
        /// Cached result of CheckCompletedDailyQuestsLimit. Only CacheStates sets it and
        /// RefreshDailyQuests reads it; while it is true no daily refresh is sent.
        /// </summary>
        private bool _completedQuestsLimitReached;

        public QuestWrapper(User user, UserWrapper wrapper)
            : base(user, wrapper)
        {
            // Filtering runs once at construction, so stats-based top achievements are already
            // gone before any cache pass or refresh sees the opened states.
            FilterTopAchievement();
        }

        public void ApplyReadQuests()
        {
            // The body runs on the main thread, either now or later, so callers cannot assume the
            // states are marked when this method returns.
            AppModel.MainThread.DispatchOrEnqueue("QuestWrapper.ApplyReadQuests", () =>
            {

                // Only opened, unread states whose id is stored in settings are touched, and each
                // id is added to QuestIdsMarkedAsRead at most once.
                foreach (var state in OpenedStates.Where(s => s != null && AppModel.Settings.ReadQuestIds.Contains(s.QuestId) && !s.IsRead))
                {
                    if (!QuestIdsMarkedAsRead.Contains(state.QuestId))
                    {
                        QuestIdsMarkedAsRead.Add(state.QuestId);
                    }
                    state.IsRead = true;
                }

                // This is set even when no state matched.
                ReadQuestIdsAreDirty = true;
            });
        }

        /// <summary>
        /// Prunes the stored read ids against local state and then applies the rest. Example:
        /// settings hold [3, 7], state 3 is already read and state 7 is not. The list becomes [7],
        /// is written back, is copied into QuestIdsMarkedAsRead, and ApplyReadQuests then marks 7
        /// as read.
        /// </summary>
        public void UpdateReadQuestIds()
        {
            var ids = AppModel.Settings.ReadQuestIds;

            if (ids == null || ids.Count == 0)
            {
                return;
            }

            // Drops every stored id whose opened state is already read. Ids with no opened state
            // stay in the list.
            ids.RemoveAll(lq => OpenedStates.Where(os => os.IsRead).Select(qs => qs.QuestId).Contains(lq));
            AppModel.Settings.ReadQuestIds = ids;
            QuestIdsMarkedAsRead = ids.ToList();

            // When nothing is left to apply, the main-thread dispatch is skipped.
            if (ids.Count == 0)
            {
                return;
            }

            ApplyReadQuests();
        }

        public void MarkAsRead(int questId)
        {
            // SingleOrDefault throws if two opened states share the quest id. An unknown or
            // already read id returns with no change.
            var state = OpenedStates.SingleOrDefault(qs => qs.QuestId == questId);

            if (state == null || state.IsRead)
            {
                return;
            }

            state.IsRead = true;
            if (!QuestIdsMarkedAsRead.Contains(questId))
            {
                QuestIdsMarkedAsRead.Add(questId);
                ReadQuestIdsAreDirty = true;
            }
            // After this AND, the flag is true only if it was already true or was set just above,
            // and AddReadQuestId also returned true. Only then is the change event queued.
            ReadQuestIdsAreDirty &= AppModel.Settings.AddReadQuestId(questId);
            if (ReadQuestIdsAreDirty) QuestStateChanged.Enqueue(state);
        }

        public void CacheStates()
        {
            // Both lists are rebuilt from scratch, so states gone since the last call drop out.
            ClientStates.Clear();
            StatesWithDeadline.Clear();

            foreach (var state in OpenedStates)
            {
                if (state.Completions != null)
                {
                    // A state goes into ClientStates if at least one of its completions has a
                    // ByClient part.
                    if (state.Completions.FirstOrDefault(c => c.ByClient != null) != null)
                    {
                        ClientStates.Add(state);
                    }
                }

                if (state.TimeDeadline != null)
                {
                    StatesWithDeadline.Add(state);
                }
            }

            // Recomputed on each cache pass. RefreshDailyQuests reads this value, so it is only as
            // current as the last CacheStates call.
            _completedQuestsLimitReached = CheckCompletedDailyQuestsLimit(User.Alliance.UserInAlliance);
        }

        /// <summary>
        /// Removes opened states whose first ByStats completion tracks StatsTypeId.MaxUsers and
        /// records their ids in RemovedStates, which is cleared first. It does nothing when the
        /// feature setting is off or no states are loaded.
        /// </summary>
        public void FilterTopAchievement()
        {
            if (!AppModel.Settings.Features.FilterTopAchievements)
            {
                return;
            }

            if (QuestData.OpenedStateById == null)
            {
                return;
            }

            RemovedStates.Clear();

            // Iterating a copied key list lets entries be removed from the dictionary inside the
            // loop.
            var states = QuestData.OpenedStateById.Keys.ToList();
            for (var i = states.Count - 1; i >= 0; i--)
            {
                var id = states[i];

                var state = QuestData.OpenedStateById[id];

                // Only the first ByStats completion is checked. States without one are kept.
                var completion = state.Completions != null ? state.Completions.FirstOrDefault(c => c.ByStats != null) : null;

                if (completion == null)
                {
                    continue;
                }
                if (completion.ByStats.StatsTypeId == StatsTypeId.MaxUsers)
                {
                    QuestData.OpenedStateById.Remove(state.QuestId);
                    RemovedStates.Add(id);
                }
            }
        }

        public void AddCompletedWizard(WizardKindId wizard)
        {
            // WizardData is created on first use. Wizard kinds are stored as ints, and each kind
            // is kept once.
            var wizardData =  QuestData.WizardData ?? (QuestData.WizardData = new UserQuestDataWizard());

            if (!wizardData.CompletedWizards.Contains((int)wizard))
            {
                wizardData.CompletedWizards.Add((int)wizard);
            }
        }

        /// <summary>
        /// Stores each incoming quest by id, replacing any earlier copy, and raises the matching
        /// opened state's Rev to the quest's Rev but never lowers it. Example: a state at Rev 3
        /// becomes 5 for a quest at Rev 5, while a quest at Rev 2 leaves it at 3. A null list does
        /// nothing.
        /// </summary>
        public void Update(IList<Quest> quests)
        {
            if (quests == null)
            {
                return;
            }

            foreach (var quest in quests)
            {
                Quests[quest.Id] = quest;

                QuestState os;
                if (quest.Rev != null && QuestData.OpenedStateById.TryGetValue(quest.Id, out os))
                {
                    if (os.Rev < quest.Rev)
                    {
                        os.Rev = quest.Rev;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the three periodic checks in a fixed order: the daily refresh, then expired
        /// deadlines, then upcoming quests that have started. The last two read StatesWithDeadline
        /// and the first reads the limit flag, and CacheStates fills both.
        /// </summary>
        public void Refresh()
		{
			RefreshDailyQuests();
			RefreshQuestsWithDeadline();
			RefreshUpcomingQuests();
		}

        public void GenerateOutroTextsIfNeeded()
        {
            if (Quests == null)
            {
                return;
            }

            foreach (var quest in Quests.Values)
            {
                // One number in 1..QuestOutroOptionsCount is drawn per quest and shared by all
                // four keys, so they use the same suffix. Example: with a count of 3, Next(1, 4)
                // yields 1, 2 or 3, and a null OutroText gets the key quests_outro_text_2 when 2
                // is drawn.
                var questNumberForOutro = new System.Random().Next(1, Quest.QuestOutroOptionsCount + 1);
                // Only missing fields are filled, so values that are already set stay as they are.
                if (quest.OutroVoiceUrl == null)
                {
                    var voiceUrlKey = string.Format("quests_outro_voice_url_{0}", questNumberForOutro);
                    quest.OutroVoiceUrl = new LocalizedText {Value = Localization.Get(voiceUrlKey)};
                }

                if (quest.OutroText == null)
                {
                    var textKey = string.Format("quests_outro_text_{0}", questNumberForOutro);
                    quest.OutroText = new LocalizedText {Value = Localization.Get(textKey)};
                }

                if (quest.OutroVoiceUrl2 == null)
                {
                    var voiceUrlKey = string.Format("quests_outro_voice_url2_{0}", questNumberForOutro);
                    quest.OutroVoiceUrl2 = new LocalizedText { Value = Localization.Get(voiceUrlKey) };
                }

                if (quest.OutroText2 == null)
                {
                    var textKey = string.Format("quests_outro_text2_{0}", questNumberForOutro);
                    quest.OutroText2 = new LocalizedText { Value = Localization.Get(textKey) };
                }
            }
        }

        /// <summary>
        /// Sends a daily refresh unless one of the gates below stops it. The delay gate and the
        /// per-day count gate apply only while the server date equals the date of the last refresh.
        /// </summary>
        private void RefreshDailyQuests()
        {
            if (QuestData.DailyData == null)
            {
                return;
            }

            var serverTime = AppModel.ServerTime.UtcNow;
            var lastDay = serverTime.Date == QuestData.DailyData.LastRefreshTime.Date;

            var hoursRefreshDelay = StaticData.Current.DailyQuestData.RefreshDelayHours;
            var timeForNewRefresh = QuestData.DailyData.LastRefreshTime.AddHours(hoursRefreshDelay);
            // Example: a last refresh at 10:00 with a 4-hour delay gives 14:00. On the same date,
            // a call at 13:00 or at exactly 14:00 returns and a call at 14:01 goes on. Any time
            // after midnight skips this check because lastDay is false.
            if (lastDay && timeForNewRefresh >= serverTime)
            {
                return;
            }

            var maxRefreshesNumber = StaticData.Current.DailyQuestData.RefreshesNumberPerDay;
            // Per-day refresh cap from static data, checked only on the same date.
            if (lastDay && QuestData.DailyData.RefreshesNumber >= maxRefreshesNumber)
            {
                return;
            }

            if (_completedQuestsLimitReached)
            {
                return;
            }

            RefreshDaily();
        }

        private void RefreshDaily()
        {
            // DailyQuestsChanged is queued only when the server command succeeds; on error nothing
            // is queued.
            new RefreshDailyQuestsCmd().IfOk(cmd => DailyQuestsChanged.Enqueue()).Execute();
        }

        /// <summary>
        /// Moves upcoming deadline states whose start time has come (TimeToStart at or below zero)
        /// to New and queues a change for each one.
        /// </summary>
        private void RefreshUpcomingQuests()
        {
            if (StatesWithDeadline.Count == 0)
            {
                return;
            }

            foreach (var state in StatesWithDeadline.Where(state => state.IsUpcoming))
            {
                if (state.TimeToStart <= 0.0d)
                {
                    state.StateId = QuestStateId.New;

                    QuestStateChanged.Enqueue(state);
                }
            }
        }

        /// <summary>
        /// Sends a counted completion attempt for the first state whose deadline is before the
        /// normalization time and that is not completed, then stops. At most one command goes out
        /// per Refresh, and TryCompleteQuestWithCounterCmd spaces out and caps repeated attempts
        /// for the same state.
        /// </summary>
        private void RefreshQuestsWithDeadline()
        {
            if (StatesWithDeadline.Count < 1)
            {
                return;
            }

            foreach (var state in StatesWithDeadline)
            {
                if (state.TimeDeadline != null && state.TimeDeadline.Value < User.Normalization.Time && state.StateId != QuestStateId.Completed)
                {
                    new TryCompleteQuestWithCounterCmd(state, QuestCompletionByClientCode.None, 0).Execute();

                    break;
                }
            }
        }

        /// <summary>
        /// Keyed by QuestId, and StatesChanged is queued after the dictionary changes.
        /// </summary>
        public void AddState(QuestState state)
        {
            QuestData.OpenedStateById.Add(state.QuestId, state);
            StatesChanged.Enqueue();
        }

        public void RemoveState(QuestState state)
        {
            QuestData.OpenedStateById.Remove(state.QuestId);
            StatesChanged.Enqueue();
        }

        /// <summary>
        /// Grants the quest's bonuses to the user and returns a RewardUndoState for RemoveReward.
        /// The undo state is passed to the experience add and lists the items added. Troops go to
        /// the user's troops, or are merged into the bunker unit, which is created if none exists,
        /// when MoveTroopsBonusToBunker is set. If GetBonuses returns null, an empty undo state is
        /// returned.
        /// </summary>
        public RewardUndoState AddReward(Quest quest, QuestState state, List<int> selectableBonusesIds)
        {
            var rewardState = new RewardUndoState();

            var bonuses = GetBonuses(quest, state, selectableBonusesIds);
            if (bonuses != null)
            {
                if (bonuses.Resources != null)
                {
                    User.Resources.Add(bonuses.Resources);
                }

                if (bonuses.Troops != null)
                {
                    if (!bonuses.MoveTroopsBonusToBunker)
                    {
                        User.Troops.AddTroops(bonuses.Troops);
                    }
                    else
                    {
                        var unit = User.Units.FindOrCreateInBunkerUnit();
                        unit.MergeTroopsPayload(bonuses.Troops);
                    }
                }

                if (bonuses.Experience > 0L)
                {
                    User.Experience.AddPoints(rewardState, bonuses.Experience);
                }

                if (bonuses.DrawingParts != null && bonuses.DrawingParts.Count > 0)
                {
                    foreach (var part in bonuses.DrawingParts)
                    {
                        User.Drawings.AddDrawingPart(part);
                    }
                }

                if (bonuses.Items != null && bonuses.Items.Count > 0)
                {
                    User.Items.AddItems(bonuses.Items);
                    rewardState.AddedItems.AddRange(bonuses.Items);
                }

                if (bonuses.ArtifactTypes != null)
                {
                }
            }

            return rewardState;
        }

        /// <summary>
        /// Reverses AddReward. It recomputes the bonuses with GetBonuses, so it must get the same
        /// quest, state and selectable ids. Items are taken from the undo state's AddedItems rather
        /// than from the bonuses. A bunker unit left with no troops is removed.
        /// </summary>
        public void RemoveReward(RewardUndoState rewardState, Quest quest, QuestState state, List<int> selectableBonusesIds)
        {
            var bonuses = GetBonuses(quest, state, selectableBonusesIds);
            if (bonuses != null)
            {
                if (bonuses.Resources != null)
                {
                    User.Resources.Substract(bonuses.Resources);
                }

                if (bonuses.Troops != null)
                {
                    if (!bonuses.MoveTroopsBonusToBunker)
                    {
                        User.Troops.RemoveTroops(bonuses.Troops);
                    }
                    else
                    {
                        var unit = User.Units.FindInBunkerUnit();
                        unit.TroopsPayload.Troops.RemoveTroops(bonuses.Troops);
                        if (unit.TroopsPayload.Troops.IsEmpty)
                        {
                            User.Units.Remove(unit);
                        }
                    }
                }

                if (bonuses.Experience > 0L)
                {
                    User.Experience.RemovePoints(rewardState, bonuses.Experience);
                }
                
                if (bonuses.DrawingParts != null && bonuses.DrawingParts.Count > 0)
                {
                    foreach (var part in bonuses.DrawingParts)
                    {
                        User.Drawings.RemoveDrawingPart(part);
                    }
                }

                if (rewardState.AddedItems != null && rewardState.AddedItems.Count > 0)
                {
                    User.Items.RemoveItems(rewardState.AddedItems);
                }

                if (bonuses.ArtifactTypes != null)
                {
                }
            }
        }

        /// <summary>
        /// Looks at in-progress completions of in-progress states whose deadline is absent or still
        /// ahead of server time, and asks tryComplete about each one. For the first it accepts, it
        /// sends TryCompleteQuestCmd with that completion's ByClient code and param, or None and 0
        /// when there is no ByClient, and then returns. At most one command is sent per call, and
        /// none when background commands are not allowed.
        /// </summary>
        public void TryCompleteQuestCompletions(Func<QuestCompletion, bool> tryComplete)
        {
            if (QuestData == null || QuestData.OpenedStateById == null)
            {
                return;
            }

            if (!AppModel.BackgroundGameCmdAllowed)
            {
                return;
            }

            var states =
                QuestData.OpenedStateById.Values.Where(
                    q => q.Completions != null && q.StateId == QuestStateId.InProgress
                         && (q.TimeDeadline == null || (q.TimeDeadline != null && AppModel.ServerTime.UtcNow < q.TimeDeadline)));

            foreach (var state in states)
            {
                foreach (var completion in state.Completions.Where(c => c.StateId == QuestCompletionStateId.InProgress))
                {
                    if (!tryComplete(completion))
                    {
                        continue;
                    }

                    var cmd = completion.ByClient == null
                        ? new TryCompleteQuestCmd(QuestCompletionByClientCode.None, 0)
                        : new TryCompleteQuestCmd(completion.ByClient.Code, completion.ByClient.Param);

                    cmd.Execute();

                    return;
                }
            }
        }
    }
}
