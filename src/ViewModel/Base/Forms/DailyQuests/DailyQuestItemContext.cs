using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.DailyQuests
{
    /// <summary>
    /// View-model for one daily mission row. Each row keeps its own quest state finder, so every
    /// lookup in Refresh, Subscribe and the button handlers resolves the same quest state.
    /// </summary>
    public class DailyQuestItemContext : RefreshableContext, ISettableContext<DailyQuestItemContext.State>
    {
        /// <summary>
        /// Input bundle for Set. The callbacks are added to this row's events, so they fire for
        /// this row's kind only.
        /// </summary>
        public class State
        {
            public QuestStateFinder StateFinder = new QuestStateFinder();
            public DailyQuestDescription Description;
            public bool StartButtonEnabled { get; set; }
            public Quest Quest;
            public Action<DailyQuestKind> OnQuestStarted;
            public Action<DailyQuestKind> OnQuestCompleted;
            public Action<DailyQuestKind> OnRewardCollected;
        }

        public enum QuestUiStatesEnum
        {
            StartQuest = 0,
            InProgress = 1,
            ClaimReward = 2,
        }

        private Quest _curreQuest;
        private DailyQuestKind _kind;

        public readonly StringProperty Title     = new StringProperty();
        public readonly StringProperty Time      = new StringProperty();
        
        public readonly IntProperty IconIndex     = new IntProperty();
        public readonly IntProperty DifficultyIndex = new IntProperty();

        public readonly StringProperty Difficulty = new StringProperty();
        
        public readonly BoolProperty   StartButtonEnabled = new BoolProperty();
        public readonly StringProperty BoostCost          = new StringProperty();

        public readonly StringProperty ProgressTitle = new StringProperty();
        public readonly BoolProperty ShowDuration = new BoolProperty();

        public readonly FloatProperty ProgressValue    = new FloatProperty();
        public readonly FloatProperty ProgressTimeLeft = new FloatProperty();


        public readonly BoolProperty BeforeCompleted = new BoolProperty();
        public readonly StringProperty WaitingText   = new StringProperty();

        public readonly StringProperty UraniumAmount    = new StringProperty();
        public readonly StringProperty TitaniumAmount   = new StringProperty();
        public readonly StringProperty CreditsAmount    = new StringProperty();
        public readonly StringProperty ExperienceAmount = new StringProperty();

        public readonly IntProperty QuestUiStateId = new IntProperty();

        private Resources _boostCost;
        private QuestStateFinder _currentQuestStateFinder = new QuestStateFinder();

        public event Action<DailyQuestKind> OnQuestStarted;
        public event Action<DailyQuestKind> OnQuestCompleted;
        public event Action<DailyQuestKind> OnRewardCollected;

        public void Set(State state)
        {
            SetParams(state.Description, state.StateFinder, state.Quest);
            SetStartButtonEnabled(state.StartButtonEnabled);

            // Handlers are added with +=, so calling Set twice on one row adds each callback twice
            // and fires it twice per event.
            OnQuestStarted       += state.OnQuestStarted;
            OnQuestCompleted     += state.OnQuestCompleted;
            OnRewardCollected    += state.OnRewardCollected;

            ShowDuration.Set(true);
        }

        private void SetParams(DailyQuestDescription description, QuestStateFinder stateRef, Quest quest)
        {
            Title.Set(description.Name);

            _currentQuestStateFinder = stateRef;
            _curreQuest = quest;
            _kind = description.Kind;

            // Rareness and DailyQuestTypeId are treated as 1-based and shifted to 0-based view
            // indices, e.g. Basic = 1 gives index 0. A value of 0 would give -1.
            DifficultyIndex.Set((int)description.Rareness - 1);

            IconIndex.Set(description.DailyQuestTypeId - 1);

            // A rareness with no case below leaves Difficulty holding the previous text.
            switch( description.Rareness )
            {
                case DailyQuestRareness.Basic:
                {
                    Difficulty.Set( Localizer.Instance.Localize("forms-formQuest_daily_rareness_basic") );
                }
                break;
                case DailyQuestRareness.Common:
                {
                    Difficulty.Set( Localizer.Instance.Localize("forms-formQuest_daily_rareness_common") );
                }
                break;
                case DailyQuestRareness.Uncommon:
                {
                    Difficulty.Set( Localizer.Instance.Localize("forms-formQuest_daily_rareness_uncommon") );
                }
                break;
                case DailyQuestRareness.Rare:
                {
                    Difficulty.Set( Localizer.Instance.Localize("forms-formQuest_daily_rareness_rare") );
                }
                break;
                case DailyQuestRareness.Epic:
                {
                    Difficulty.Set( Localizer.Instance.Localize("forms-formQuest_daily_rareness_epic") );
                }
                break;
            }
        }

        protected override void Subscribe(UserReadContext user)
        {
            // Without a state there is nothing to observe, so no subscription is made and this row
            // does not react to quest changes.
            QuestState state = _currentQuestStateFinder.GetCorrespondingObject(user);

            if (state == null)
                return;

            Subscriber.Enable(user.Quests.QuestStateChanged, state);
        }
        
        /// <summary>
        /// Runs on each normalized time tick while enabled, and keeps the countdown text and boost
        /// price current.
        /// </summary>
        protected override void RefreshOnNormalized(UserReadContext user)
        {
            QuestState state = _currentQuestStateFinder.GetCorrespondingObject(user);

            if ( state == null
                 || !state.TimeDeadline.HasValue ) { return; }

            // Remaining time is deadline minus normalized now. For example, a deadline of 12:30 at
            // 12:10 gives 20 minutes.
            TimeSpan fLastQuestDate = state.TimeDeadline.Value - user.Normalization.Time;

            if (fLastQuestDate.TotalSeconds > 0)
            {
                ProgressTitle.Set(DateFormatHelper.GetDateTimeString(fLastQuestDate, DateFormatModes.Full));
                // The boost price is fetched again on each tick, so the cost shown follows the
                // remaining time.
                _boostCost = user.Shop.GetInstantObjectPrice(BoostTypeId.DailyQuest, state.QuestId);
                BoostCost.Set((int)_boostCost.GoldMoney);
            }
            else
            {
                // Once time runs out, the tick is turned off and the row waits for the quest to
                // become Completed.
                Subscriber.DisableOnNormalized();
                StartWaitingState("controls-dailyQuestListItem-deforeQuestCompleted");
            }
        }
        
        protected override void Refresh(UserReadContext user)
        {
            QuestState state = _currentQuestStateFinder.GetCorrespondingObject(user);

            if (state == null)
                return;

            // Maps the model's quest state to the three UI states. Any other StateId leaves the UI
            // state unchanged.
            switch (state.StateId)
            {
                case QuestStateId.New:
                {
                    QuestUiStateId.Set((int)QuestUiStatesEnum.StartQuest);
                    // Shows the planned duration from the first completion entry, so Completions
                    // must contain at least one item for a New quest.
                    Time.Set(DateFormatHelper.GetDateTimeString(TimeSpan.FromMinutes(state.Completions[0].Daily.DurationMinutes), DateFormatModes.Full));
                }
                break;
                case QuestStateId.InProgress:
                {
                    QuestUiStateId.Set((int)QuestUiStatesEnum.InProgress);

                    // The tick is enabled only while time remains. An expired quest goes straight
                    // to the waiting display.
                    if (!CheckProgressTimeExpired(user))
                    {
                        Subscriber.EnableOnNormalized(user);
                        RefreshProgress(user);
                        // Sets the boost cost right away instead of waiting for the first tick.
                        _boostCost = user.Shop.GetInstantObjectPrice(BoostTypeId.DailyQuest, state.QuestId);
                        BoostCost.Set((int) _boostCost.GoldMoney);
                    }
                    else
                    {
                        StartWaitingState("controls-dailyQuestListItem-deforeQuestCompleted");
                    }
                }
                break;
                case QuestStateId.Completed:
                {
                    QuestUiStateId.Set((int)QuestUiStatesEnum.ClaimReward);

                    // Raised on every Refresh while the state is Completed, not just once.
                    if (OnQuestCompleted != null)
                        OnQuestCompleted(_kind);
                    StopWaitingState();
                }
                break;
            }


            // Reward amounts are refreshed for every state, including those with no matching case.
            SetReward(state.Bonuses);
        }

        private void RefreshProgress(UserReadContext user)
        {
            QuestState state = _currentQuestStateFinder.GetCorrespondingObject(user);

            if (state == null)
                return;

            if (state.StateId != QuestStateId.InProgress || state.TimeDeadline == null || state.TimeStarted == null)
                return;

            TimeSpan fLastQuestDate = state.TimeDeadline.Value - user.Normalization.Time;
            TimeSpan fStarted       = state.TimeStarted.Value  - user.Normalization.Time;

            // Progress is elapsed over total. For example, started 15 minutes ago with a 60-minute
            // total gives 0.25. Both values use the same normalized clock.
            var fProgressValue = Math.Abs(fStarted.TotalSeconds) / (state.TimeDeadline.Value - state.TimeStarted.Value).TotalSeconds;

            ProgressValue.Set((float)fProgressValue);
            // Time left is in seconds and can be zero or below once the deadline passes.
            ProgressTimeLeft.Set((float) fLastQuestDate.TotalSeconds);
        }

        private void SetReward(QuestBonuses bonuses)
        {
            // Without Resources only experience is written, and the old resource texts stay.
            if (bonuses == null) { return; }

            //инициализация контекста Reward
            if (bonuses.Resources != null)
            {
                UraniumAmount.Set(bonuses.Resources.Uranium.ToString());
                TitaniumAmount.Set(bonuses.Resources.Titanite.ToString());
                CreditsAmount.Set(bonuses.Resources.Money.ToString());
            }
            ExperienceAmount.Set(bonuses.Experience.ToString());
        }

        /// <summary>
        /// A missing state counts as expired. A state without a deadline never does.
        /// </summary>
        private bool CheckProgressTimeExpired(UserReadContext user)
        {
            QuestState state = _currentQuestStateFinder.GetCorrespondingObject(user);

            if (state == null)
                return true;

            // Exactly zero seconds remaining already counts as expired.
            return state.TimeDeadline.HasValue && ((state.TimeDeadline.Value - user.Normalization.Time).TotalSeconds <= 0);
        }

        public void SetStartButtonEnabled(bool enabled)
        {
            StartButtonEnabled.Set(enabled);
        }

        private void StartWaitingState(string textLocalizationKey)
        {
            BeforeCompleted.Set(true);
            WaitingText.SetLocalizedValue(textLocalizationKey);
        }

        private void StopWaitingState()
        {
            BeforeCompleted.Set(false);
        }

        /// <summary>
        /// Claims the reward: first the resource alert, then CloseQuestCmd when it is confirmed.
        /// </summary>
        public void OnGetReward()
        {
            var state = _currentQuestStateFinder.GetCorrespondingObject();
            if (state == null)   return;

            var bonuses = state.Bonuses;
            // Falls back to the quest's static bonuses when the state carries none. _curreQuest
            // must be set by Set.
            if (bonuses == null || bonuses.IsEmpty()) { bonuses = _curreQuest.Bonuses; }

            UsersHelper.ShowAlertAddResourcesNotSave( bonuses.Resources, 
                () =>
                {
                    // The waiting display stays on from starting until finished, and the
                    // notification and event are raised only on success.
                    new CloseQuestCmd(state)
                    .IfStarting(cmd =>StartWaitingState("controls-dailyQuestListItem-gettingReward"))
                    .IfFinished(cmd => StopWaitingState())
                    .IfOk(cmd =>
                    {
                        AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("notification-reward", bonuses.GetEarnedTrophiesStr()), NotificationGroupId.ItemsUse);

                        if (OnRewardCollected != null)
                            OnRewardCollected(_kind);

                    }).Execute();
                });
        }

        public void OnStartQuest()
        {
            // The started event and MarkAsDirty run when the command begins, before any server
            // result.
            var startQuestCmd = new StartQuestCmd(_curreQuest.Id);

            startQuestCmd.IfStarting(cmd =>
                                         {
                                             if (OnQuestStarted != null)
                                                 OnQuestStarted(_kind);

                                             MarkAsDirty();
                                         })
                                         .Execute();
        }

        public void OnBoostQuestProgress()
        {
            // Continues only when the helper returns true. It may show a popup for missing
            // crystals.
            var needGold = MiniBankHelper.CheckAndShowMissingCrystalsPopup(_boostCost);

            if (!needGold)
                return;

            ButtonContext.AlertButtonData[] singChoiceButtons =
                {
                    new ButtonContext.AlertButtonData
                    {
                        Type = DialogResult.Ok,
                        ColorType = ButtonContext.ButtonColorType.Crystal,
                        ButtonCaption = Localizer.Instance.Localize("global-app_ok"),
                        GoldMoney = _boostCost.GoldMoney
                    },

                    new ButtonContext.AlertButtonData
                    {
                        Type = DialogResult.Cancel
                    },
                };
            Action<DialogResult> singChoiceCallback = (result) =>
            {
                // The boost is bought only on Ok, and the state is looked up again at that moment
                // in case it changed.
                if (result != DialogResult.Ok)
                    return;

                var currentState = _currentQuestStateFinder.GetCorrespondingObject();
                if(currentState != null)
                    new BuyBoostTdrCmd(BoostTypeId.DailyQuest, currentState).Execute();
            };

            // Runs while the popup is open. It closes the popup once less than one second remains,
            // since a boost no longer makes sense. Otherwise it updates the price on the Ok
            // button.
            Action<AlertPopupContext, UserReadContext> onRefreshCallback = (context, user) =>
            {
                var state = _currentQuestStateFinder.GetCorrespondingObject(user);

                if (state == null || !state.TimeDeadline.HasValue)
                    return;

                if ((state.TimeDeadline.Value - user.Normalization.Time).TotalSeconds < 1)
                    context.ClosePopup();
                else
                    context.Buttons[0].GoldMoney.SetValue(_boostCost.GoldMoney);
            };

            AppViewModel.Dialogs.OpenMessageBox( Localizer.Instance.Localize("popups-dailyQuests-boostConfirm-message"),
                singChoiceButtons, singChoiceCallback, onRefresh:onRefreshCallback);
        }
    }
}
