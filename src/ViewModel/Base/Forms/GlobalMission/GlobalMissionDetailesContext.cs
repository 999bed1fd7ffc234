/*
 * Backs the details form for one global mission, identified by the quest prototype id in its
 * state. OnEnabled compares that id with the one shown last. It decides whether the tab index and
 * the leagues rating tab start over. Refresh then looks up the state and quest by prototype and
 * fills the flags, timer and rating button text. It hands the quest to the progress and rating tab
 * contexts, filling both rating tabs for alliance missions and only the user ratings tab for
 * others.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.GlobalMission
{
    public class GlobalMissionDetailesContext : FormContext<GlobalMissionDetailesContext.State>
    {
        public class State
        {
            public int QuestPrototypeId;
        }

        public readonly IntProperty TabIndex = new IntProperty(0);
        public readonly BoolProperty IsAllianceMission  = new BoolProperty();
        public readonly BoolProperty IsCompletingState = new BoolProperty(false);
        public readonly BoolProperty IsHybridAndNoAlly = new BoolProperty();
        public readonly BoolProperty HasAlliance = new BoolProperty();
        public readonly DoubleProperty Timer = new DoubleProperty();
        public readonly StringProperty RatingText = new StringProperty();
        public readonly GlobalMissionProgressContext Progress = new GlobalMissionProgressContext();

        public readonly GlobalMissionRatingTabContext LeaguesRatings = new GlobalMissionRatingTabContext();
        public readonly GlobalMissionRatingTabContext UserRatings = new GlobalMissionRatingTabContext();

        /// <summary>
        /// Set by OnEnabled and passed to the leagues rating tab in SetUpRatings. It is true when
        /// the form is shown for a different mission than last time.
        /// </summary>
        private bool needToResetTabIndex = true;

        /// <summary>
        /// Prototype id shown last time. It starts at 0, so the first enable with a nonzero id
        /// resets TabIndex.
        /// </summary>
        private int _questId = 0;

        protected override void Initialize(UserReadContext user)
        {
            base.Initialize(user);

            CanGoBack.Set(true);
        }

        protected override void OnEnabled()
        {            
            // Reopening for the same mission keeps the selected tab, and the leagues tab is then
            // set without a reset.
            if (_questId == CurrentState.QuestPrototypeId)
            {
                needToResetTabIndex = false;
                return;
            }

            _questId = CurrentState.QuestPrototypeId;
            needToResetTabIndex = true;

            TabIndex.Set(0);
        }

        protected override void Refresh(UserReadContext user)
        {
            var questState = user.Quests.GetStateByPrototype(CurrentState.QuestPrototypeId);
            // Returns early, leaving every property at its previous value, when the state or quest
            // for the prototype is missing.
            if (questState == null) return;
            var quest = user.Quests[questState.QuestId];
            if (quest == null) return;

            IsAllianceMission.Set(quest.IsAllianceGlobalMission);
            IsCompletingState.Set(questState.IsCompleting);
            IsHybridAndNoAlly.Set(quest.UseAllianceBehaviour && !user.RawGameData.IsAllianceAchievementsAvailable);
            HasAlliance.Set(user.RawGameData.IsInAlliance);
            RatingText.Set(IsAllianceMission 
                ? Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formGM_button_inClanRatings")
                : Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formGM_button_ratings"));
            Timer.Set(questState.TimeToDeadLine);

            Progress.Set(CurrentState.QuestPrototypeId);
       
            SetUpRatings(quest, questState);
        }

        private void SetUpRatings(Quest quest, QuestState questState)
        {
            if (quest.IsAllianceGlobalMission)
            {
                // Only the leagues tab follows needToResetTabIndex; the user ratings tab is always
                // set with the last argument true. The third argument differs between the two tabs
                // here and is false in the non-alliance branch.
                LeaguesRatings.Set(quest, questState, false, needToResetTabIndex);
                UserRatings.Set(quest, questState, true, true);   
            }
            else
            {
                UserRatings.Set(quest, questState, false, true);   
            }
        }

        private void OnJoinClanButtonPressed()
        {
            AppViewModel.Forms.Open(FormType.ClanForm, new Clans.ClanContext.State()
                {
                    NeedToGoBack = true
                });
        }
    }
}
