/*
 * Paid resurrection: it prices the requested troops with a discount, charges the price up front,
 * and lets ResurrectionCmd move the troops out of the regular losses lists. When the output
 * reports a different price, Edit refunds the difference. Undo refunds the full up-front charge
 * before running the base undo.
 */
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Network.GameServer;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands
{
    public class BuyResurrectionCmd : ResurrectionCmd
    {
        /// <summary>
        /// Up-front charge computed in Validate and used by PreEdit, Edit and Undo.
        /// </summary>
        private Resources _price;

        public BuyResurrectionCmd(Troops.Troops troops, bool wonderResurrection) : base("BuyResurrection", troops, wonderResurrection)
        {
        }

        protected override void Validate(UserReadContext user, Input input)
        {
            // Wonder resurrections use the super hospital discount, and all others use the shop's
            // resurrection discount.
            _price = user.Shop.GetResurrectionPriceWithDiscount(input.Troops,
                (input.WonderResurrection ? user.Troops.GetSuperHospitalDiscount() : user.Shop.GetResurrectionDiscount()));
            if (!user.Resources.IsEnough(_price))
            {
                throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enough resources to resurrect troops");
            }
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            // The charge is taken first, and then the base PreEdit takes the troops out of the
            // losses.
            user.Resources.Substract(_price);
            base.PreEdit(user, input);
        }

        protected override void Edit(UserEditContext user, Input input, Output output)
        {
            // When the output price differs, the difference is added back, e.g. 100 charged with
            // 80 in the output returns 20.
            if (_price.NotEquals(output.Price))
            {
                user.Resources.Add(_price.Substract(output.Price));
            }

            base.Edit(user, input, output);
        }

        protected override bool Undo(UserEditContext user, Input input)
        {
            // Refunds the up-front charge, then lets the base class restore the troops and losses.
            user.Resources.Add(_price);
            return base.Undo(user, input);
        }

        protected override List<TroopsLosses> GetLosses(UserReadContext user)
        {
            return user.Troops.Losses;
        }

        protected override List<TroopsLosses> GetRawLosses(UserReadContext user)
        {
            return user.Troops.RawLosses;
        }

        protected override WonderTroopsLosses GetWonderLosses(UserReadContext user)
        {
            return user.Troops.WonderBattleLosses;
        }

        protected override void SetRawLosses(UserEditContext user, List<TroopsLosses> losses)
        {
            user.Troops.RawLosses = losses;
        }

        protected override void SetWonderBattleLosses(UserEditContext user, WonderTroopsLosses wonderBattleLosses)
        {
            user.Troops.WonderBattleLosses = wonderBattleLosses;
        }

        protected override void ChangeWonderBattleLossesTroopsLosses(UserReadContext user, TroopsLosses newLosses)
        {
            if (user.Troops.WonderBattleLosses != null)
            {
                user.Troops.WonderBattleLosses.TroopsLosses = newLosses;
            }
        }
    }
}
