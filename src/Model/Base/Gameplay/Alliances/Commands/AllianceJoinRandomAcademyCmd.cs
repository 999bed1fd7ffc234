/*
 * Asks the server to place the user in a random academy, with no local checks or effects.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AllianceJoinRandomAcademyCmd : UserCmd
    {
        public AllianceJoinRandomAcademyCmd()
        {
            EventCategory = EventCategory.Alliance;
            Init("Alliance.JoinRandomAcademy");
        }
    }
}
