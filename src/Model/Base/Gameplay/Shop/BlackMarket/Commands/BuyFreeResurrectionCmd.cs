/*
 * Free variant of ResurrectionCmd with no price step: it points the shared resurrection logic at
 * the user's free losses lists. Wonder-battle losses are read and written the same way as in the
 * paid variant.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands
{
    public class BuyFreeResurrectionCmd : ResurrectionCmd
    {
        public BuyFreeResurrectionCmd(Troops.Troops troops, bool wonderResurrection) : base("BuyFreeResurrection", troops, wonderResurrection)
        {
        }

        /// <summary>
        /// The list the base PreEdit subtracts from for a normal resurrection; the result is stored
        /// back through SetRawLosses.
        /// </summary>
        protected override List<TroopsLosses> GetLosses(UserReadContext user)
        {
            return user.Troops.FreeLosses;
        }

        protected override List<TroopsLosses> GetRawLosses(UserReadContext user)
        {
            return user.Troops.RawFreeLosses;
        }

        protected override WonderTroopsLosses GetWonderLosses(UserReadContext user)
        {
            return user.Troops.WonderBattleLosses;
        }

        protected override void SetRawLosses(UserEditContext user, List<TroopsLosses> losses)
        {
            user.Troops.RawFreeLosses = losses;
        }

        protected override void SetWonderBattleLosses(UserEditContext user, WonderTroopsLosses wonderBattleLosses)
        {
            user.Troops.WonderBattleLosses = wonderBattleLosses;
        }

        /// <summary>
        /// Does nothing when there is no wonder-battle record, so the replacement is written only
        /// into an existing one.
        /// </summary>
        protected override void ChangeWonderBattleLossesTroopsLosses(UserReadContext user, TroopsLosses newLosses)
        {
            if (user.Troops.WonderBattleLosses != null)
            {
                user.Troops.WonderBattleLosses.TroopsLosses = newLosses;
            }
        }
    }
}
