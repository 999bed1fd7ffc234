/*
 * A serialized invitation record: the inviter's user id and the time.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Clan.Data
{
    public class ClanInvitation
    {
        [Json("u")]
        public long InviterUserId;

        [Json("t")]
        public DateTime Time;
    }
}
