/*
 * Builds the quest-detail view model. Refresh reads the referenced quest state and classifies it
 * by its first completion through QuestsUtils.GetQuestType. It then creates and fills the matching
 * child context, sets the title and publishes the child through CurrentContext. The scene object
 * type found along the way is passed into the title lookup. CurrentState must hold a QuestState
 * reference before Refresh runs.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
    public class QuestInfoContext : FormContext<QuestInfoContext.State>
    {
        public class State
        {
            /// <summary>
            /// This reference is resolved against the user on every Refresh, so each refresh reads
            /// the user's current quest state.
            /// </summary>
            public UserRef<QuestState> QuestState;

            public State(UserRef<QuestState> qs)
            {
                this.QuestState = qs;
            }

            public State()
            {
            }
        }

		/// <summary>
		/// Holds the child context for the current quest kind. It starts as null and is replaced
		/// only when Refresh builds a new child.
		/// </summary>
		public readonly VariableContext<QuestBaseContext> CurrentContext = new VariableContext<QuestBaseContext>(null);

		public QuestInfoContext()
		{
        }

        protected override void Refresh(UserReadContext user)
        {
            // Stays null for achievement and location quests, so in those cases the title is built
            // without an object type.
            SceneObjectType type = null;

            var questState = this.CurrentState.QuestState.Get(user);

			var quest = user.Quests[questState.QuestId];

            QuestBaseContext questContext = null;

            // GetQuestType throws when the first completion has none of its checked fields set, so
            // Refresh fails on such a quest instead of skipping it.
            switch (QuestsUtils.GetQuestType(questState.Completions, quest))
            {
                case QuestsUtils.QuestType.Achievement:
			        var achieveContext = new AchievementQuestContext();

			        achieveContext.BaseSet(this.CurrentState.QuestState, quest, true);

			        achieveContext.SetAchievementTexture(questState);

			        questContext = achieveContext;
			        break;

                case QuestsUtils.QuestType.ConstractionBuildings:
			        var buildingQuestctx = new BuildingQuestContext();

                    // Only the first completion is read. Its SotId gives the building type, which
                    // is looked up as a buyable object. That object's type also feeds the title.
                    var buildingSO = user.Buying.GetBuyingObject(StaticData.GetObjectType(questState.Completions[0].ByBuilding.SotId));

			        type = buildingSO.Type;

			        buildingQuestctx.Set(user, buildingSO, this.CurrentState.QuestState, quest);

			        questContext = buildingQuestctx;
			        break;

                case QuestsUtils.QuestType.ConstractionTechnologies:
			        var technologyQuestcontext = new TechnologyQuestContext();

			        type = StaticData.GetObjectType(questState.Completions[0].ByTechnology.SotId);

                    technologyQuestcontext.BaseSet(questState.Completions[0].ByTechnology.SotId, this.CurrentState.QuestState, quest);

			        questContext = technologyQuestcontext;
			        break;

                case QuestsUtils.QuestType.ConstractionTroops:
                    var troopsQuestcontext = new TroopsQuestContext();

			        // The troops type id is cast to int because both the static lookup and BaseSet
			        // take a plain integer id.
			        type = StaticData.GetObjectType((int)questState.Completions[0].ByTroops.TroopsTypeId);

                    troopsQuestcontext.BaseSet((int)questState.Completions[0].ByTroops.TroopsTypeId, this.CurrentState.QuestState, quest);

			        questContext = troopsQuestcontext;
			        break;

                case QuestsUtils.QuestType.RaidAndSimpleLocations:
			        var locationsQuestcontext = new LocationsQuestContext();

			        locationsQuestcontext.Set(user, questState.Completions[0].RaidLocation.RaidLocationLevel, this.CurrentState.QuestState, quest);

			        questContext = locationsQuestcontext;
			        break;
            }

			this.TitleText.Set(user.Quests.GetQuestTitle(questState, quest, type));

            // If no case matched, the previously published child context stays in place.
            if (questContext != null)
            {
                this.CurrentContext.SetValue(questContext);
            }
        }
    }
}
