/*
 * A server edit command that removes a user from the clan data entirely, dropping both their
 * invitations and their roster entry; either removal does nothing when absent.
 */
using Assets.Model.Base.Gameplay.Clan.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Clan.Commands
{
    public class ClanCancel : UserEditCmd<long, Void>
    {
        public ClanCancel(long userId)
        {
            this.Init("Clan.Cancel", userId);
        }

        protected override void Edit(UserEditContext user, long userId, Void output)
        {
            user.Clan.RemoveInvitation(userId);
            user.Clan.RemoveMember(userId);
        }
    }
}
