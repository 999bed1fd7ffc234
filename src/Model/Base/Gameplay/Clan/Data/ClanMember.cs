/*
 * A serialized roster entry that pairs a user id with a membership state.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Clan.Data
{
    public class ClanMember
    {
        [Json("u")]
        public long UserId;

        [Json("s")]
        public ClanMemberState State;

        public override int GetHashCode()
        {
            unchecked
            {
                // Truncates the id to int, then multiplies by 397 and xors in the state; unchecked
                // lets both steps wrap instead of throwing.
                int hashCode = (int)this.UserId;
                hashCode = (hashCode * 397) ^ (int)this.State;
                return hashCode;
            }
        }
    }
}
