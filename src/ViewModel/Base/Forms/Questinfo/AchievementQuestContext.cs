/*
 * Fills the quest info form for achievement quests, including battle quests that count robberies
 * or collected resources. On each refresh it returns to the previous form when the quest has no
 * open state. Otherwise it sets texts, decides whether progress is shown and shows how many
 * robberies remain. Once the quest is completed, CheckForComplition picks success or failure texts
 * and a status id from CheckIfRobberiesSuccess, which judges battle quests against their deadline.
 * Only the first completion entry is ever examined.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Quests;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
    public class AchievementQuestContext : QuestBaseContext
    {
        public readonly QuestProgressContext UpgradeContext = new QuestProgressContext();
        public readonly StringProperty AvailableRobbery = new StringProperty();
        public readonly IntProperty StatusId = new IntProperty();
        public readonly StringProperty RewardText = new StringProperty();
        public readonly StringProperty SecondSteps = new StringProperty();

        protected override void Subscribe(UserReadContext user)
        {
            base.Subscribe(user);
            Subscriber.Enable(user.Quests.StatesChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            base.Refresh(user);

            var cqs = CurrentQuestState.Get(user);
            // A quest that is no longer open sends the form back and skips every update below.
            if (!user.Quests.HasOpenState(cqs.QuestId))
            {
                AppViewModel.Forms.OpenPrevious();
                return;
            }

            RewardText.Set(Localizer.Instance.Localize("forms-questInfo-claimReward"));
            ProgressText.Set(Localizer.Instance.Localize("forms-questInfo-commonProgress"));

            // Runs after the reward text is set above, so a failed battle quest can replace it
            // with the OK label.
            CheckForComplition(user, cqs);
            UpgradeContext.Set(CurrentQuestState);

            var completions = cqs.Completions;
            // Progress shows when the first completion needs a stat value above 1, or is a battle
            // with a positive resource target or initial robbery count, or for the
            // finish-all-tutorial quest; ValueRequired 1 hides it, and 3 shows it.
            ShowProgress.Set(completions != null && (completions[0].ByStats != null && completions[0].ByStats.ValueRequired > 1 || (completions[0].ByBattle != null && ((completions[0].ByBattle.TargetResources.HasValue && completions[0].ByBattle.TargetResources.Value > 0) || (completions[0].ByBattle.InitialRobberyCount.HasValue && completions[0].ByBattle.InitialRobberyCount.Value > 0)))) || cqs.PrototypeId == FluentQuestId.FinishAllTutorial);
            // Without completions the robbery text keeps whatever value it had before.
            if (completions == null) return;

            var txt = string.Empty;
            var byBattle = completions[0].ByBattle;
            if (byBattle != null)
            {
                var avTxt = Localizer.Instance.Localize("forms-quests-achievement-availableRobebry");
                // With both a resource target and an initial robbery count, remaining robberies
                // are initial minus made (5 - 2 = 3); otherwise the user's overall robbery counter
                // is shown.
                var availRobbery = byBattle.TargetResources.HasValue && byBattle.InitialRobberyCount.HasValue
                    ? byBattle.InitialRobberyCount.Value - byBattle.RobberyCount
                    : user.Units.RobberyCounter;
                txt = string.Format("{0} {1}", avTxt, availRobbery);
            }
            // Non-battle quests get an empty string here.
            AvailableRobbery.Set(txt);
        }

        public override void CheckForComplition(UserReadContext user, QuestState questState)
        {
            if (questState == null)
                return;

            base.CheckForComplition(user, questState);
            if (questState.StateId == QuestStateId.Completed)
            {
                // Completed reflects only whether the quest failed, separately from the robbery
                // result below.
                Completed.Set(!user.Quests.IsFailed(questState));

                switch (CheckIfRobberiesSuccess(user))
                {
                    // A failed battle quest gets the second outro text, an OK button label and
                    // status 0.
                    case BattleQuestResultType.False:
                        DescriptionText.Set(CurrentQuest.OutroText2);
                        RewardText.Set(Localizer.Instance.Localize("global-app_ok"));
                        StatusId.Set(0);
                        break;
                    case BattleQuestResultType.True:
                    // Success or non-battle gets the main outro, shown only when not empty, and
                    // status 1.
                    case BattleQuestResultType.NonBattle:
                        DescriptionText.Set(CurrentQuest.OutroText ?? string.Empty);
                        ShowDescriptionText.Set(!string.IsNullOrEmpty((string) DescriptionText));
                        StatusId.Set(1);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns NonBattle when the first completion has no battle part. Otherwise it returns
        /// False only after the deadline has passed with a target unmet, and True in every other
        /// case.
        /// </summary>
        private BattleQuestResultType CheckIfRobberiesSuccess(UserReadContext user)
        {
            var qs = CurrentQuestState.Get(user);
            if (qs.Completions != null && qs.Completions[0].ByBattle != null)
            {
                var completion = qs.Completions[0].ByBattle;
                var robberiesRequired = completion.InitialRobberyCount;
                var robberiesMade = completion.RobberyCount;
                var demandLevel = completion.MinDemandedUserLevel;
                var gotResources = completion.GotResources;
                var resourcesRequired = completion.TargetResources;
                var deadline = qs.TimeDeadline;

                // Before the deadline, or with no deadline, a battle quest counts as a success.
                if (deadline.HasValue && deadline <= user.Normalization.Time)
                {
                    // Fails on a resource or robbery shortfall, or when a minimum demanded level
                    // is set and any robbery was made; 3 of 5 robberies after the deadline fails.
                    if ((resourcesRequired.HasValue && gotResources < resourcesRequired.Value)
                        || (robberiesRequired.HasValue && robberiesMade < robberiesRequired.Value)
                        || (demandLevel.HasValue && robberiesMade > 0))
                    {
                        return BattleQuestResultType.False;
                    }
                }

                return BattleQuestResultType.True;
            }

            return BattleQuestResultType.NonBattle;
        }

        private enum BattleQuestResultType
        {
            True,
            False,
            NonBattle,
        }
    }
}
