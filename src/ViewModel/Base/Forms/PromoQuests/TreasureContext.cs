/*
 * Runs a promo form where the user picks one of three treasure chests for a quest. The pick goes
 * to the server, and the chest animations and the revealed discount update from the reply. Every
 * chest click goes through OpenBox. It sets WasOpened before sending OpenTreasureBoxCmd, so
 * further clicks are ignored, and a command error clears it again. On success, ChestOpenCmdDone
 * finds the numbered chest and discount fields by reflection and starts a one-shot timer that
 * later sets AnimationDone on the main thread. Refresh re-reads quest name, icon, text and
 * remaining time using State.QuestId.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System;
using System.Reflection;
using System.Threading;
using Assets.Common.PerformanceProfiler;

namespace Assets.ViewModel.Base.Forms.PromoQuests
{
    public class TreasureContext : FormContext<TreasureContext.State>
    {
        /// <summary>
        /// ChestOpenCmdDone builds the names "ChestState1" to "ChestState3" from this count, so it
        /// must match the number of ChestStateN fields.
        /// </summary>
        private const int ChestCount = 3;
        /// <summary>
        /// Milliseconds until AnimationDone is set, used as the one-shot timer's due time.
        /// </summary>
        private const int AnimationDuration = 4000;

        public readonly StringProperty QuestName = new StringProperty();
        public readonly StringProperty QuestText = new StringProperty();
        public readonly StringProperty MainQuestIcon = new StringProperty();
        public readonly DoubleProperty QuestTime = new DoubleProperty();
        public readonly BoolProperty WasOpened = new BoolProperty(false);
        public readonly BoolProperty AnimationDone = new BoolProperty(false);

        public readonly IntProperty ActionButtonStateId = new IntProperty();
        public readonly StringProperty ActionButtonText = new StringProperty();
        public AnimatorTriggerProperty ChestState1 = new AnimatorTriggerProperty();
        public AnimatorTriggerProperty ChestState2 = new AnimatorTriggerProperty();
        public AnimatorTriggerProperty ChestState3 = new AnimatorTriggerProperty();

        public StringProperty DiscountPercent1 = new StringProperty();
        public StringProperty DiscountPercent2 = new StringProperty();
        public StringProperty DiscountPercent3 = new StringProperty();

        /// <summary>
        /// Stays -1 until a chest is clicked, then holds a 0-based index; the matching field suffix
        /// is index + 1.
        /// </summary>
        private int _selectedChestIdx = -1;
        /// <summary>
        /// Holds the one-shot timer so it stays referenced until its callback disposes it.
        /// </summary>
        private Timer _timer;

        public TreasureContext()
        {

        }

        protected override void Initialize(UserReadContext user)
        {
            base.Initialize(user);
            TitleText.SetLocalizedValue("forms-formPromotions-title");
            QuestText.Set(Localization.Get("forms-formDiscounts-preamble"));
        }

        protected override void OnEnabled()
        {
            // The 30 FPS request is keyed by this instance's hash code, and OnDisabled removes it
            // with the same key.
            FPSManager.AddFpsAction(FPSManager.FPSState.Fps30, GetHashCode());
        }

        protected override void OnDisabled()
        {
            FPSManager.RemoveAllFpsAction(GetHashCode());
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Quests.StatesChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            UpdateQuestInfo(user);
        }

        public void OnChestClicked1()
        {
            if (WasOpened.Value)
                return;

            _selectedChestIdx = 0;

            OpenBox(_selectedChestIdx);
        }

        public void OnChestClicked2()
        {
            if (WasOpened.Value)
                return;

            _selectedChestIdx = 1;

            OpenBox(_selectedChestIdx);
        }

        public void OnChestClicked3()
        {
            if (WasOpened.Value)
                return;

            _selectedChestIdx = 2;

            OpenBox(_selectedChestIdx);
        }

        private void SetTreasureAnimationTrigger(int openedTreasureId)
        {
            // The selected chest gets 0 and the others 1; selecting index 1 gives 1, 0, 1 for
            // chests one to three.
            Func<int, int> getState = (id) => { return openedTreasureId == id ? 0 : 1; };
            ChestState1.Set(getState(0));
            ChestState2.Set(getState(1));
            ChestState3.Set(getState(2));
        }

        public enum ChestState
        {
            ChestWait = 0,
            ChestOpen = 1,
            ChestDisable = 2
        }

        public void OnActionButtonClick()
        {
            AppViewModel.Forms.Open(FormType.BankFormTDR, null);
        }

        private void OpenBox(int boxIdx)
        {
            // Repeats the click handlers' guard, so only one open command can be in flight from
            // any caller.
            if (WasOpened.Value)
                return;

            // Set before the command runs so clicks during the request do nothing; the error
            // handler resets it so the user can pick again.
            WasOpened.Set(true);

            // Callers assign _selectedChestIdx to boxIdx just before this call, so both hold the
            // same index.
            SetTreasureAnimationTrigger(_selectedChestIdx);

            new OpenTreasureBoxCmd(boxIdx, CurrentState.QuestId)
                .IfOk(ChestOpenCmdDone)
                .IfError(cmd =>
                {
                    WasOpened.Set(false);
                })
                .Execute();
        }

        /// <summary>
        /// Returns false when the quest or its state is missing, which Refresh ignores; name and
        /// icon may already be set by then.
        /// </summary>
        private bool UpdateQuestInfo(UserReadContext user)
        {
            var quest = user.Quests.GetByPrototype(CurrentState.QuestId);
            if (quest == null)
                return false;

            QuestName.Set(quest.Name);
            MainQuestIcon.Set(quest.PictureUrl);

            var questState = user.Quests.GetStateByPrototype(CurrentState.QuestId);
            if (questState == null)
                return false;

            var text = WasOpened.Value ? Localization.Get("forms-formDiscounts-congratulation") : Localization.Get("forms-formDiscounts-preamble");
            QuestText.Set(text);

            var timespan = questState.TimeDeadline.Value - AppModel.ServerTime.UtcNow;
            // A passed deadline gives a negative span, which leaves QuestTime at its previous
            // value.
            if (timespan.TotalSeconds >= 0)
            {
                QuestTime.Set(timespan.TotalSeconds);
            }

            return true;
        }

        private void ChestOpenCmdDone(IGameCmd command)
        {
            // Timeout.Infinite as the period makes the callback fire once, after
            // AnimationDuration.
            _timer = new Timer(o => { OnTimerFinish(); }, null, AnimationDuration, Timeout.Infinite);

            for (int i = 1; i <= ChestCount; ++i)
            {
                // Fields are looked up by name, and missing ones are skipped by the null checks,
                // so renaming a field silently stops its update.
                var propertyField = this.GetType().GetField("ChestState" + i);
                if (propertyField != null)
                {
                    var chestStateProperty = propertyField.GetValue(this) as Property<int>;
                    if (chestStateProperty != null)
                    {
                        // With _selectedChestIdx 1, chest 2 gets 1 and chests 1 and 3 get 2,
                        // matching ChestOpen and ChestDisable.
                        if (i == (_selectedChestIdx + 1))
                            chestStateProperty.Set(1);
                        else
                            chestStateProperty.Set(2);                        
                    }
                }
            }

            using (AppModel.ReadUser())
            {
                QuestText.Set(Localization.Get("forms-formDiscounts-congratulation"));
            }

            string discountText = string.Empty;
            var userCmd = command as OpenTreasureBoxCmd;
            if(userCmd != null)
            {
                // A percentage of 15 gives "15%"; if the command is not an OpenTreasureBoxCmd the
                // text stays empty.
                discountText = userCmd.Response.Value.DiscountPercentage.ToString() + "%";
            }

            // Only the picked chest's discount field receives the text; the other two are left
            // unchanged.
            var discountPercentField = this.GetType().GetField("DiscountPercent" + (_selectedChestIdx + 1));
            if (discountPercentField != null)
            {
                var discountProperty = discountPercentField.GetValue(this) as StringProperty;
                if(discountProperty != null)
                {
                    discountProperty.Set(discountText);
                }
            }
        }

        private void OnTimerFinish()
        {
            // The timer callback runs off the main thread, so the property update and disposal are
            // handed to the main thread.
            AppModel.MainThread.DispatchOrEnqueue("Timer_TreasureContext", () =>
            {
                AnimationDone.Set(true);

                _timer.Dispose();
                _timer = null;
            }
            );
        }

        #region State

        /// <summary>
        /// Its QuestId selects the quest for Refresh and is sent with OpenTreasureBoxCmd.
        /// </summary>
        public class State
        {
            public int QuestId;

            public State()
            {
            }

            public State(int questId)
            {
                QuestId = questId;
            }
        }

        #endregion
    }
}
