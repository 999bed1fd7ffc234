/*
 * Accepts a join request the user's alliance received. On a partial OK the request is removed and
 * the member the server returned is added, in one edit context.
 */
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AcceptAllianceRequestCmd : AllianceCmd<long, AllianceMember>
    {
        private readonly AllianceRequest _request;

        public AcceptAllianceRequestCmd(AllianceRequest request)
        {
            _request = request;
            Init("Alliance.AcceptRequest", request.UserId);
        }

        protected override void OnOkPartial(AllianceMember output)
        {
            using (var user = AppModel.EditUser())
            {
                user.Alliance.Membership.RemoveRequestReceived(_request);
                user.Alliance.Membership.AddMember(output);
            }
        }
    }
}
