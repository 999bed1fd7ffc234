/*
 * Fills the quest info form for quests that require constructing or upgrading a building. Set
 * stores the building, quest state and quest, and picks a single-building or several-buildings
 * progress label. Initialize resolves the required building from the quest state. Refresh reads
 * that building back to show its level, feed the progress context and decide whether progress is
 * shown. CheckForComplition switches the reward button state and shows the outro text once the
 * quest is completed.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Quests;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
    public class BuildingQuestContext : QuestBaseContext
    {
        public readonly QuestProgressContext UpgradeContext = new QuestProgressContext();
        public readonly IntProperty Level = new IntProperty();

        public void Set(UserReadContext user, SceneObject obj, UserRef<QuestState> questState, Quest quest)
        {
            BaseSet(obj, questState, quest);
            ShowQuestActions.Set(true);
            RequiredObj = obj;

            if (obj != null)
            {
                var qs = CurrentQuestState.Get(user);
                // Assumes the first completion has a building part; a required count of 1 selects
                // the single-building label.
                ProgressText.Set(qs.Completions[0].ByBuilding.CountRequired == 1 ? Localizer.Instance.Localize("forms-questInfo-singleBuildingProgress") : Localizer.Instance.Localize("forms-questInfo-fewBuildingsProgress"));
            }
        }

        protected override void Initialize(UserReadContext user)
        {
            // The building is resolved once here, and Refresh reads it through this reference
            // rather than looking it up again.
            RequiredObjRef = new UserRef<SceneObject>(user, RequiredSceneObjectHelper.GetConstructionQuestSceneObject(user, CurrentQuestState.Get(user)));
        }

        protected override void Refresh(UserReadContext user)
        {
            base.Refresh(user);
            var qs = CurrentQuestState.Get(user);
            RequiredObj = RequiredObjRef.Get(user);
            Level.Set(BuildingFormatHelper.GetBuildingPreviewLevel(RequiredObj));
            UpgradeContext.Set(CurrentQuestState);
            UpgradeContext.SetRequiredObject(new UserRef<SceneObject>(user, RequiredObj));

            // With a building present, progress is hidden for a single-building quest whose first
            // level builds instantly or which is already completed, and whenever the target level
            // is not exactly one above the current level; target 4 with current level 2 hides it.
            var hideProgress = RequiredObj != null && qs.Completions[0].ByBuilding.CountRequired == 1 && (RequiredObj.Type.SaleableInfo.GetLevelInfo<SaleableLevelInfo>(1).ConstructionSeconds == 0 || qs.StateId == QuestStateId.Completed)
                            || RequiredObj != null && (qs.Completions[0].ByBuilding.Level - RequiredObj.Level != 1);
            ShowProgress.Set(!hideProgress);
            CheckForComplition(user, qs);
        }

        public override void CheckForComplition(UserReadContext user, QuestState questState)
        {
            if (questState == null)
            {
                return;
            }

            base.CheckForComplition(user, questState);
            // Until completion the reward button stays at state 1 and the outro text is left
            // untouched.
            if (questState.StateId != QuestStateId.Completed)
            {
                RewardButtonStateIndex.Set(1);
                return;
            }

            RewardButtonStateIndex.Set(0);

            Completed.Set(!user.Quests.IsFailed(questState));
            DescriptionText.Set(CurrentQuest.OutroText ?? string.Empty);
            ShowDescriptionText.Set(!string.IsNullOrEmpty(DescriptionText));
        }
    }
}
