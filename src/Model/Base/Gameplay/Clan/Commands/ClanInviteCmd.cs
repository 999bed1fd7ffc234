/*
 * A server edit command that adds a user to the roster in the Invited state, subject to the member
 * cap that AddMember checks.
 */
using Assets.Model.Base.Gameplay.Clan.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Clan.Commands
{
    public class ClanInviteCmd : UserEditCmd<long, Void>
    {
        public ClanInviteCmd(long userId)
        {
            this.Init("Clan.Invite", userId);
        }

        protected override void Edit(UserEditContext user, long userId, Void output)
        {
            user.Clan.AddMember(userId, ClanMemberState.Invited);
        }
    }
}
