/*
 * Drives one quest row: a title, a progress status, a group icon and, for the recommended slot, a
 * picture. The QuestState it is bound to is held through a QuestStateFinder and read again from
 * the user model on each refresh, so the row follows later changes to that quest. Subscribe
 * listens for changes to this quest's state, and it also turns on per-normalize refreshes while
 * the first completion condition tracks buildings, technologies, troops or stats. OnStatusChanged
 * turns those refreshes off once the quest is completed. Refresh fills the static parts, and
 * OnStatusChanged fills the progress text.
 */
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Controls.MainScene.Map;

namespace Assets.ViewModel.Base.Forms.Quests
{
    public class QuestItemContextTdr : RefreshableContext
    {
        /// <summary>
        /// The integer values are what GroupIcon exposes to the view, and -1 means no icon.
        /// </summary>
        private enum GroupIconId
        {
            Undefined = -1,
            Recommended = 0,
            Done = 1,
            Construction = 2,
            Research = 3,
            Military = 4,
            Achievement = 5
        }

        /// <summary>
        /// Rewards that are shown and claimed: the state's own bonuses, or the prototype's when
        /// those are null or empty.
        /// </summary>
        private QuestBonuses _bonuses;

        /// <summary>
        /// When true, Refresh also sets IconUrl; only the recommended slot is built this way.
        /// </summary>
        private readonly bool _isRecomended;

        public readonly StringProperty Title = new StringProperty();
        public readonly StringProperty Status = new StringProperty();
        public readonly BoolProperty IsStatusVisible = new BoolProperty();
        public readonly BoolProperty IsCompleted = new BoolProperty();
        public readonly IntProperty GroupIcon = new IntProperty();
        public readonly StringProperty IconUrl = new StringProperty();
        public readonly IntProperty StatsLevel = new IntProperty();
        public readonly BoolProperty ItemEnabled = new BoolProperty(true);
        public readonly BoolProperty IsBundleImage = new BoolProperty();
        public readonly IntProperty Prototype = new IntProperty();

        /// <summary>
        /// Holds the bound state and resolves it against a user context, returning null once the
        /// quest no longer exists.
        /// </summary>
        private readonly QuestStateFinder _stateFinder = new QuestStateFinder();

        public QuestItemContextTdr() {}

        public QuestItemContextTdr(bool isRecomended)
        {
            _isRecomended = isRecomended;
        }

        public int QuestId { get; private set; }

        /// <summary>
        /// QuestId is assigned after Set so the item can be matched by QuestGroupContext before any
        /// Refresh has run.
        /// </summary>
        public static QuestItemContextTdr Create(UserReadContext user, QuestState state,
            CloseQuestContext closeContext)
        {
            var item = new QuestItemContextTdr();
            item.Set(state, closeContext);
            item.QuestId = state.QuestId;

            return item;
        }

        /// <summary>
        /// closeContext is accepted but not stored. The call rebinds the finder and marks the item
        /// for a full refresh and resubscription.
        /// </summary>
        public void Set(QuestState state, CloseQuestContext closeContext)
        {
            _stateFinder.SetObject(state);
            MarkAsDirtyAndResubscribe();
        }

        protected override void OnEnabled() {}

        protected override void OnDisabled() {}

        protected override void Subscribe(UserReadContext user)
        {
            // Only events for this item's QuestId trigger a refresh.
            Subscriber.Enable(user.Quests.QuestStateChanged, s => s.QuestId == QuestId);

            var readState = _stateFinder.GetCorrespondingObject(user);
            if (readState == null)
                return;

            // Progress text is computed right away here and then kept current on each normalize,
            // but only for these condition kinds.
            if (readState.Completions != null && readState.Completions.AotAny())
            {
                var completion = readState.Completions[0];
                if (completion.ByBuilding != null || completion.ByTechnology != null || completion.ByTroops != null
                    || completion.ByStats != null)
                {
                    OnStatusChanged(user);
                    Subscriber.EnableOnNormalized();
                }
            }
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            OnStatusChanged(user);
        }

        protected override void Refresh(UserReadContext user)
        {
            var state = _stateFinder.GetCorrespondingObject(user);
            if (state == null)
                return;
            var proto = user.Quests[state.QuestId];
            Prototype.Set(proto.PrototypeId);

            _bonuses = state.Bonuses;
            if (_bonuses == null || _bonuses.IsEmpty())
                _bonuses = proto.Bonuses;
            QuestId = state.QuestId;
            var target = QuestsHelper.FetchTargetSot(state);
            Title.Set(user.Quests.GetQuestTitle(state, proto, target));
            IsCompleted.Set(state.StateId == QuestStateId.Completed);
            if (state.Completions != null && state.Completions.AotAny() && state.Completions[0].ByStats != null)
            {
                var completion = state.Completions[0].ByStats;
                // An unfinished stats quest shows the level below its target. For example, a
                // target of Level 3 shows 2 until completed and then 3.
                StatsLevel.Set(IsCompleted ? completion.Level : completion.Level - 1);
            }
            else
                StatsLevel.Set(0);

            // Must follow the IsCompleted update above, because FetchIconId returns Done for any
            // completed quest.
            GroupIcon.Set((int) FetchIconId(proto.Group));

            if (_isRecomended)
            {
                if (proto.CategoryId == QuestCategoryId.Raid)
                {
                    // The raid level is the prototype id's offset from
                    // QuestDetailsContext.QuestRaidLevelProtorypeId. First throws if no non-event
                    // location has that level.
                    var level = proto.PrototypeId - QuestDetailsContext.QuestRaidLevelProtorypeId;
                    var location = user.Raids.Locations.First(l => l.Level == level && !l.IsEventLocation);
                    IconUrl.Set(GlobalMapUtils.GetRaidLocationSpriteName(location.Closed, (int) location.Type.Id, false, true));
                }
                else
                    IconUrl.Set(user.Quests.GetQuestIcon(state, proto, target));
            }
            // Technology targets, raid quests and monster quests use bundle images.
            IsBundleImage.Set((target != null && target.IsTechnology) || proto.CategoryId == QuestCategoryId.Raid || state.IsMonsterQuest);

            ItemEnabled.Set(true);
        }

        private void OnItemClick()
        {
            AppViewModel.Forms.Open(FormType.QuestDetailsForm,
                new QuestDetailsContext.State(_stateFinder.GetCorrespondingObject(), QuestId));
        }

        private void OnClaimReward()
        {
            // Inside the callback given to ClaimReward, the row is disabled first. A close command
            // is then sent for the current state, and the earned-trophies notification is pushed
            // only through IfOk.
            QuestsHelper.ClaimReward(_bonuses, () =>
            {
                ItemEnabled.Set(false);
                var state = _stateFinder.GetCorrespondingObject();
                if (state == null)
                    return;
                new CloseQuestCmd(state, null).IfOk(c =>
                {
                    AppModel.Notifications.PushLocalizedNotification(
                        Localizer.Instance.Localize("notification-reward", new object[] { _bonuses.GetEarnedTrophiesStr() }),
                        NotificationGroupId.ItemsUse);
                }).Execute();
            });
        }

        private void OnStatusChanged(UserReadContext user)
        {
            var state = _stateFinder.GetCorrespondingObject(user);
            if (state == null)
                return;

            IsCompleted.Set(state.StateId == QuestStateId.Completed);

            var statusStr = string.Empty;
            // With no completions the status stays empty and is hidden.
            if (state.Completions != null && state.Completions.AotAny())
            {
                long count = 0;
                long total = 0;
                var completion = state.Completions[0];
                QuestsHelper.GetCounts(user, completion, ref count, ref total);
                // Counts are shown when the total exceeds 1 or troops are tracked. For example, 3
                // of 10 buildings gives a counted string, while a single-target condition uses the
                // SO progress text.
                statusStr = total > 1 || completion.ByTroops != null
                    ? QuestsHelper.BuildCountedProgressString(count, total)
                    : QuestsHelper.BuildSoProgressString(user, state);

                if (completion.ByStats != null)
                    StatsLevel.Set(IsCompleted ? completion.ByStats.Level : completion.ByStats.Level - 1);
            }

            Status.Set(statusStr);
            IsStatusVisible.Set(statusStr.Length > 0);

            // A completed quest no longer changes progress, so per-normalize refreshes stop.
            if (state.StateId == QuestStateId.Completed)
                Subscriber.DisableOnNormalized();
        }

        /// <summary>
        /// Hero has no case and falls through to Undefined unless the quest is completed.
        /// </summary>
        private GroupIconId FetchIconId(QuestGroup group)
        {
            if (IsCompleted)
                return GroupIconId.Done;

            switch (group)
            {
                case QuestGroup.Done:
                    return GroupIconId.Done;
                case QuestGroup.Construction:
                    return GroupIconId.Construction;
                case QuestGroup.Scientific:
                    return GroupIconId.Research;
                case QuestGroup.Military:
                    return GroupIconId.Military;
                case QuestGroup.Achievement:
                    return GroupIconId.Achievement;
            }

            return GroupIconId.Undefined;
        }
    }
}
