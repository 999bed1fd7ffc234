/*
 * Command that sends the server an achievement type id and level under the keys "i" and "l", the
 * same keys Achievement uses. It has no result data (Void).
 */
namespace Assets.Model.Base.Gameplay.Achievements
{
    using Assets.Model.Base.Network.GameServer;

    using Json;

    public class ReadAchievementCmd : UserEditCmd<ReadAchievementCmd.Input, Void>
    {
        public ReadAchievementCmd(AchievementTypeId typeId, int level)
        {
            // The command name and input go to the base Init together.
            Init("ReadAchievement", new Input
            {
                TypeId = typeId,
                Level = level
            });
        }

        public class Input
        {
            [JsonAttribute("i")]
            public AchievementTypeId TypeId;

            [JsonAttribute("l")]
            public int Level;
        }
    }
}
