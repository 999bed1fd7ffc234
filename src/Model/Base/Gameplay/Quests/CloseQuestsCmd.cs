/*
 * Batches several quest closings into a single CloseQuests request while applying each one to
 * local user data at once. AddState grants the reward and removes the quest state as each quest is
 * added, keeping what is needed to reverse it. ExecuteImpl is empty, so Execute sends nothing; the
 * request goes out only when Flush calls the base implementation. Undo resets experience to the
 * value read at construction and puts back states and rewards for quests not reopened meanwhile.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Network.GameServer;
using Json;
using System.Collections.Generic;
using System.Reflection;

namespace Assets.Model.Base.Gameplay.Quests
{
    public class CloseQuestsCmd : UserEditCmd<CloseQuestsCmd.Input, Void>
    {
        public class QuestToClose
        {
            [JsonAttribute("i")] public int QuestId;
            [JsonAttribute("b")] public List<int> SelectableBonusesIds;
        }
        public class Input
        {
            [JsonAttribute("q")] public List<QuestToClose> Quests;
        }
        public class QuestContainer
        {
            public QuestStateFinder State = new QuestStateFinder();
            public QuestState RemovedState;
            public Quest Quest;
            public RewardUndoState RewardState;
        }

        private readonly Input _input;
        /// <summary>
        /// Read once when the command is built, so Undo resets experience to its level before the
        /// batch, discarding any change since then.
        /// </summary>
        private readonly long _userExperience;
        /// <summary>
        /// Keyed by quest id; holds what Undo needs and blocks adding the same quest twice.
        /// </summary>
        private readonly Dictionary<int, QuestContainer> _closedQuests;

        public CloseQuestsCmd()
        {
            Init("CloseQuests", _input = new Input() { Quests = new List<QuestToClose>() });
            EventCategory = EventCategory.Quests;

            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                _userExperience = user.Experience.Experience;
            }

            _closedQuests = new Dictionary<int, QuestContainer>();
        }

        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

     
        /// <summary>
        /// Left empty so that Execute, as CloseQuestContext calls it, sends nothing.
        /// </summary>
        protected override void ExecuteImpl()
        {
        }

        public void Flush(UserEditContext user)
        {
            // While the app is inactive nothing is sent.
            if (!AppModel.IsActive)
                return;

            base.ExecuteImpl();
        }


        public void AddState(UserEditContext user, QuestState stateRef, List<int> selectableBonusesIds = null)
        {
            var finder = new QuestStateFinder();
            finder.SetObject(stateRef);

            var quest = user.Quests[stateRef.QuestId];
            // A repeated quest id is logged and ignored; the first entry's bonuses stand.
            if (_closedQuests.ContainsKey(stateRef.QuestId))
            {
                Log.WarnFormat("Quest already added [QuestId = {0}]", stateRef.QuestId);
                return;
            }

            _input.Quests.Add(new QuestToClose { QuestId = stateRef.QuestId, SelectableBonusesIds = selectableBonusesIds});
            // The reward is applied before the state is removed; the returned undo data lets Undo
            // take that reward back.
            var undo = user.Quests.AddReward(quest, stateRef, selectableBonusesIds);
            user.Quests.RemoveState(stateRef);

            _closedQuests.Add(stateRef.QuestId, 
                new QuestContainer {Quest = quest, State = finder, RemovedState = stateRef, RewardState = undo});
        }


        protected override bool Undo(UserEditContext user, Input input)
        {
            user.Experience.Experience = _userExperience;

            // Restores each quest's state before removing its reward, the reverse of AddState.
            // Quests whose state a refresh has opened again are skipped.
            foreach (var questToClose in input.Quests)
            {
                // Indexing assumes each quest id in input was recorded by AddState.
                var container = _closedQuests[questToClose.QuestId];
                if (container.State.GetCorrespondingObject(user) != null) continue;
                var state = container.RemovedState;

                var quest = container.Quest;
                var undo = container.RewardState;

                user.Quests.AddState(state);
                user.Quests.RemoveReward(undo, quest, state, questToClose.SelectableBonusesIds);
            }

            return false;
        }
    }
}
