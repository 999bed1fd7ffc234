/*
 * A server edit command that accepts an invitation: it removes every invitation from the inviter,
 * then adds the inviter to the roster as a Normal member through AddMember.
 */
using Assets.Model.Base.Gameplay.Clan.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Clan.Commands
{
    public class ClanAcceptCmd : UserEditCmd<long, Void>
    {
        public ClanAcceptCmd(long inviterUserId)
        {
            this.Init("Clan.Accept", inviterUserId);
        }

        protected override void Edit(UserEditContext user, long inviterUserId, Void output)
        {
             user.Clan.RemoveInvitation(inviterUserId);
             user.Clan.AddMember(inviterUserId, ClanMemberState.Normal);
        }
    }
}
