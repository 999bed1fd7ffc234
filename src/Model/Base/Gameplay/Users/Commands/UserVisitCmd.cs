using System.Collections.Generic;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Users.Commands
{
    /// <summary>
    /// Loads another player's user to show that player's sector: the loaded user becomes the
    /// resident user (AppModel.ResidentUserContext) until the player goes back to their own sector.
    /// The request goes to the segment named by the player's note, which the caller must know.
    /// </summary>
    public class UserVisitCmd : GameCmd<long, User>
    {
        public UserVisitCmd(long userId)
        {
            Init("VisitUser", userId).SetSegment(AppModel.UserNotes[userId].SegmentId);
        }

        protected override void OnOk(User result)
        {
            AppModel.ResidentUserContext = new ResidentUserReadContext(new UserWrapper(result, new List<long>(), true));
        }
    }
}
