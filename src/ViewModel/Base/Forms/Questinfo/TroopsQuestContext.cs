/*
 * View model for troop quests in the quest info view, driven by the troop requirement of the first
 * completion entry. Initialize maps the troop type id to an object type and stores the matching
 * scene object as a reference. Refresh picks the progress text, feeds the progress context and
 * hides progress when completion is instant.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Forms.Quests;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
	public class TroopsQuestContext : QuestBaseContext
	{
		public readonly QuestProgressContext UpgradeContext = new QuestProgressContext();

		protected override void Initialize(UserReadContext user)
		{
			var sot = StaticData.GetObjectType(
				(int) CurrentQuestState.Get(user).Completions[0].ByTroops.TroopsTypeId);
			var building = RequiredSceneObjectHelper.GetTroopsQuestSceneObject(user, sot);
			RequiredObjRef = new UserRef<SceneObject>(user, building);
		}

		protected override void Refresh(UserReadContext user)
		{
			base.Refresh(user);

			var state = CurrentQuestState.Get(user);
			ProgressText.Set(state.Completions[0].ByTroops.CountRequired == 1 
				? Localizer.Instance.Localize("forms-questInfo-trainTroopProgress")
				: Localizer.Instance.Localize("forms-questInfo-commonProgress"));
			CheckForComplition(user, state);
			UpgradeContext.Set(CurrentQuestState);

			UpgradeContext.SetRequiredObject(RequiredObjRef);
			var byTroops = state.Completions[0].ByTroops;
			var enhanced = StaticData.GetObjectType((int)byTroops.TroopsTypeId).TroopsInfo.SupportParameters != null;
			// Example: one required troop whose type has support parameters counts as instant, so
			// no progress is shown; two such troops still show progress.
			var instantComplition = (byTroops.CountRequired == 1 && enhanced) || (state.StateId == QuestStateId.Completed);
			ShowProgress.Set(!instantComplition);
		}

		public override void CheckForComplition(UserReadContext user, QuestState questState)
		{
			base.CheckForComplition(user, questState);
			if (questState == null) return;

			// The counts are read from the current quest state, not from the argument.
			var state = CurrentQuestState.Get(user);
			if (questState.StateId == QuestStateId.Completed)
			{
				// A completed state whose built count differs from the required count sets button
				// state 2 and stops without marking the quest completed.
				if (state.Completions[0].ByTroops.CountRequired != state.Completions[0].ByTroops.CountBuilt)
				{
					RewardButtonStateIndex.Set(2);
					return;
				}
				RewardButtonStateIndex.Set(0);
				Completed.Set(true);
				DescriptionText.Set(CurrentQuest.OutroText ?? string.Empty);
				ShowDescriptionText.Set(!string.IsNullOrEmpty(DescriptionText));
			}
		}
	}
}
