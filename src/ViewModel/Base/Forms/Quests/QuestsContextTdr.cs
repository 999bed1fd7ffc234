/*
 * Form-level context for the quest screen: one recommended-quest item plus six group lists.
 * Initialize binds each QuestGroupContext to its group and publishes them in a fixed display
 * order. Every StatesChanged event causes a Refresh that re-queries the recommended quest and each
 * group's states from the user model and pushes them into the matching group. A CloseQuestContext
 * is created on enable and flushed on disable.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay.Quests;

namespace Assets.ViewModel.Base.Forms.Quests
{
    public class QuestsContextTdr : FormContext
    {
        public readonly Collection<QuestGroupContext> QuestGroups = new Collection<QuestGroupContext>();
        /// <summary>
        /// Built with true so it also gets an IconUrl picture.
        /// </summary>
        public readonly QuestItemContextTdr RecommendedQuest = new QuestItemContextTdr(true);

        private CloseQuestContext _closeQuestsContext;
        private readonly QuestGroupContext _doneQuests = new QuestGroupContext();
        private readonly QuestGroupContext _heroQuests = new QuestGroupContext();
        private readonly QuestGroupContext _constructionQuests = new QuestGroupContext();
        private readonly QuestGroupContext _scientificQuests = new QuestGroupContext();
        private readonly QuestGroupContext _militaryQuests = new QuestGroupContext();
        private readonly QuestGroupContext _achievementQuests = new QuestGroupContext();

        protected override void Initialize(UserReadContext user)
        {
            // Each group keeps the CloseQuestContext reference held in the field when this runs.
            _doneQuests.Init(QuestGroup.Done, _closeQuestsContext);
            _heroQuests.Init(QuestGroup.Hero, _closeQuestsContext);
            _constructionQuests.Init(QuestGroup.Construction, _closeQuestsContext);
            _scientificQuests.Init(QuestGroup.Scientific, _closeQuestsContext);
            _militaryQuests.Init(QuestGroup.Military, _closeQuestsContext);
            _achievementQuests.Init(QuestGroup.Achievement, _closeQuestsContext);

            // Display order of the groups: Done first, then Hero, Construction, Scientific,
            // Military and Achievement.
            var groups = new QuestGroupContext[]
            {
                _doneQuests,
                _heroQuests,
                _constructionQuests,
                _scientificQuests,
                _militaryQuests,
                _achievementQuests,
            };
            QuestGroups.Set(groups);
        }

        protected override void OnEnabled()
        {
            _closeQuestsContext = new CloseQuestContext();
        }

        protected override void OnDisabled()
        {
            // Flushes the context created by the matching OnEnabled call.
            _closeQuestsContext.Flush();
        }

        protected override void Subscribe(UserReadContext user)
        {
            // Any change to the quest states reruns Refresh for the whole form.
            Subscriber.Enable(user.Quests.StatesChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            // The recommended item is rebound on every refresh, since the recommended quest can
            // change between refreshes.
            RecommendedQuest.Set(user.Quests.GetRecommendedQuest(), _closeQuestsContext);
            _doneQuests.Set(user, user.Quests.GetCommonCompletedQuests());
            _heroQuests.Set(user, user.Quests.GetHeroQuests());
            _constructionQuests.Set(user, user.Quests.GetConstructionQuests());
            _scientificQuests.Set(user, user.Quests.GetResearchQuests());
            _militaryQuests.Set(user, user.Quests.GetMilitaryQuests());
            _achievementQuests.Set(user, user.Quests.GetAchievementQuests());
        }
    }
}
