/*
 * Holds the user's troops, three kinds of troop losses and the training factory under short JSON
 * keys. Update merges newer data from the server and raises change events only for parts that
 * differ: troops by Equals, losses by a combined hash, the factory through UpdatableUtils.
 * CalcHash folds the same pieces into one value.
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Troops
{
    /// <summary>
    /// The user's troops in the sector, the losses that can still be resurrected and the training
    /// queue.
    /// </summary>
    public class UserTroopsData : IUpdatable<UserTroopsData>
    {
        [Json("t")]
        public Troops Troops = new Troops();

        [Json("l")]
        public List<TroopsLosses> TroopsLosses = new List<TroopsLosses>();

        [Json("fl")]
        public List<TroopsLosses> FreeTroopsLosses = new List<TroopsLosses>();

        [Json("wl")]
        public WonderTroopsLosses WonderBattleLosses;

        [Json("f")]
        public TroopsFactory TroopsFactory = new TroopsFactory();

        public void Update(UserEditContext user, UserTroopsData other)
        {
            // A null incoming Troops keeps the current troops instead of clearing them.
            if (other.Troops != null && !Troops.Equals(other.Troops))
            {
                Troops = other.Troops;
                user.Troops.OnTroopsChanged.Enqueue(Troops);
            }

            // Losses are compared by hash only, so two sets of losses with the same hash count as
            // unchanged and no event is queued.
            if (CalcLossesHash() != other.CalcLossesHash())
            {
                TroopsLosses = other.TroopsLosses;
                FreeTroopsLosses = other.FreeTroopsLosses;
                WonderBattleLosses = other.WonderBattleLosses;
                user.Troops.OnLossesChanged.Enqueue();
            }

            UpdatableUtils.Update(user, ref TroopsFactory, other.TroopsFactory);
        }

        public int CalcHash()
        {
            var hash = HashTroops(Troops);
            // Each part is folded as hash * 397 ^ next; for example, a hash of 2 followed by 5
            // gives 794 ^ 5 = 799.
            hash = hash * 397 ^ CalcLossesHash();
            hash = hash * 397 ^ (TroopsFactory != null ? TroopsFactory.CalcHash() : 0);
            return hash;
        }

        int CalcLossesHash()
        {
            var hash = HashLosses(TroopsLosses);
            hash = hash * 397 ^ HashLosses(FreeTroopsLosses);
            hash = hash * 397 ^ (WonderBattleLosses != null ? WonderBattleLosses.CalcHash() : 0);
            // The wonder troop losses are also folded in here, so a change in those troops alone
            // changes the losses hash.
            if (WonderBattleLosses != null && WonderBattleLosses.TroopsLosses != null)
                hash = hash * 397 ^ HashTroops(WonderBattleLosses.TroopsLosses.Losses);
            return hash;
        }

        static int HashLosses(List<TroopsLosses> losses)
        {
            if (losses == null)
                return 0;
            // Each loss entry mixes its losses date, expiration date and troop counts in the same
            // multiply-and-xor way.
            return losses.CalcHash(l => (l.LossesDate.GetHashCode() * 397 ^ l.ExpirationDate.GetHashCode()) * 397 ^ HashTroops(l.Losses));
        }

        static int HashTroops(Troops troops)
        {
            if (troops == null || troops.CountByType == null)
                return 0;
            var hash = 0;
            // Summed so that the order of the dictionary does not matter.
            foreach (var pair in troops.CountByType)
                hash += pair.Key * 397 ^ pair.Value.GetHashCode();
            return hash;
        }
    }
}
