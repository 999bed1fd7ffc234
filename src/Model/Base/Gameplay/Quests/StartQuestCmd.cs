/*
 * User edit command that asks the server to start one quest. It sends the quest id under the JSON
 * key i, tags the command with the Quests event category and expects no result payload. The Input
 * object is built in the constructor and handed to the base through Init along with the command
 * name.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Artifacts.Data;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Quests
{
    public class StartQuestCmd : UserEditCmd<StartQuestCmd.Input, Void>
    {
        public StartQuestCmd(int questId)
        {
            EventCategory = EventCategory.Quests;

            Init("StartQuest", new Input {QuestId = questId});
        }

        public class Input
        {
            [Json("i")] public int QuestId;
        }
    }
}
