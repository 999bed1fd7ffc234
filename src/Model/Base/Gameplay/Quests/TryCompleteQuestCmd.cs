/*
 * User edit command that sends a client completion code and a numeric parameter under the JSON
 * keys c and p, and gets back a bool. QuestWrapper sends it directly, and
 * TryCompleteQuestWithCounterCmd wraps it with waits and an attempt limit.
 */
using System.Reflection;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Quests.Completions;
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
    public class TryCompleteQuestCmd : UserEditCmd<TryCompleteQuestCmd.Input, bool>
    {
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public TryCompleteQuestCmd(QuestCompletionByClientCode code, long param)
        {
            Init("TryCompleteQuest", new Input {Code = code, Param = param});
        }

        /// <summary>
        /// Only logs the bool result at warning level. The local user context is not changed here.
        /// </summary>
        protected override void Edit(UserEditContext user, Input input, bool output)
        {
            Log.WarnFormat("TryComplete [RESULT = {0}]", output);
        }

        public class Input
        {
            [Json("c")] public QuestCompletionByClientCode Code;
            [Json("p")] public long Param;
        }
    }
}
