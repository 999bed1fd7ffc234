/*
 * View model for technology quests in the quest info view. Initialize resolves the required scene
 * object once and keeps it as a user reference. Each Refresh re-reads that object and updates the
 * progress context and the completion display.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Forms.Quests;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
	public class TechnologyQuestContext : QuestBaseContext
	{
		public readonly QuestProgressContext UpgradeContext = new QuestProgressContext();

		protected override void Initialize(UserReadContext user)
		{
			RequiredObjRef = new UserRef<SceneObject>(user,
				RequiredSceneObjectHelper.GetTechnologyQuestSceneObject(user, CurrentQuestState.Get(user)));
		}

		protected override void Refresh(UserReadContext user)
		{
			base.Refresh(user);

			var state = CurrentQuestState.Get(user);

			ProgressText.Set(Localizer.Instance.Localize("forms-questInfo-technologyProgress"));
			CheckForComplition(user, state);

			UpgradeContext.Set(CurrentQuestState);

			// Re-resolved on every refresh from the reference stored in Initialize, so a null
			// object hides the progress below.
			RequiredObj = RequiredObjRef.Get(user);

			UpgradeContext.SetRequiredObject(new UserRef<SceneObject>(user, RequiredObj));
			ShowProgress.Set(RequiredObj != null && (state.StateId != QuestStateId.Completed));
		}

		public override void CheckForComplition(UserReadContext user, QuestState questState)
		{
			base.CheckForComplition(user, questState);

			// On completion, Completed reflects whether the quest did not fail. The outro text is
			// shown only when non-empty, and null is treated as empty.
			if (questState != null && questState.StateId == QuestStateId.Completed)
			{
				Completed.Set(!user.Quests.IsFailed(questState));
				DescriptionText.Set(CurrentQuest.OutroText ?? string.Empty);
				ShowDescriptionText.Set(!string.IsNullOrEmpty(DescriptionText));
			}

		}
	}
}
