/*
 * Game-server command that closes one quest, sending its id and any chosen bonus ids under the
 * short JSON keys i and b, and expecting no result data.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Network.GameServer;
using Json;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Quests
{
    public class CloseQuestCmd : UserEditCmd<CloseQuestCmd.Input, Void>
    {
        public CloseQuestCmd(QuestState stateRef, List<int> selectableBonusesIds = null)
        {
            EventCategory = EventCategory.Quests;
            Init("CloseQuest", new Input { QuestId = stateRef.QuestId, SelectableBonusesIds = selectableBonusesIds });
        }

        public class Input
        {
            [JsonAttribute("i")] public int QuestId;
            [JsonAttribute("b")] public List<int> SelectableBonusesIds;
        }
    }
}
