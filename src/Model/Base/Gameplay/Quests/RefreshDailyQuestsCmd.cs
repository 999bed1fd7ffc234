/*
 * Server command named RefreshDailyQuests that carries no input and has a Void result.
 * QuestWrapper sends it from RefreshDaily.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Quests
{
    public class RefreshDailyQuestsCmd : UserEditCmd<Void>
    {
        public RefreshDailyQuestsCmd()
        {
            Init("RefreshDailyQuests");
        }
    }
}
