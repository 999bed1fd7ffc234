/*
 * Spends resources to raise the user's caravan capacity percent boost with a black market offer,
 * capped at a configured maximum. Validate looks up the offer by id in static data and checks the
 * price and the cap. PreEdit, which relies on the offer found by Validate, deducts the price,
 * saves the previous boost and applies the new one. Undo reverses both. Caravan acceleration is
 * recomputed after every change to the boost.
 */
using System;
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Json;
using Void = Assets.Model.Base.Network.GameServer.Void;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands
{
    public class BuyCaravansCapacityBoostCmd : UserEditCmd<BuyCaravansCapacityBoostCmd.Input, Void>
    {
        public class Input
        {
            [JsonAttribute("i")]
            public CaravansCapacityBoostTypeId CaravansBoostId;
        }

        /// <summary>
        /// Offer found by Validate and used by PreEdit and Undo, so Validate must run before either
        /// of them.
        /// </summary>
        private CaravansCapacityBoostType _boostType;
        /// <summary>
        /// Boost value before PreEdit changed it, possibly null, kept so Undo can restore it
        /// exactly.
        /// </summary>
        private int? _caravanCapacityPercent;

        public BuyCaravansCapacityBoostCmd(CaravansCapacityBoostTypeId typeId)
        {
            EventCategory = EventCategory.Shop;
            Init("BlackMarket.BuyCaravansCapacity", new Input {CaravansBoostId = typeId});
        }

        protected override void Validate(UserReadContext user, Input input)
        {
            // An unknown id leaves the offer null, which is rejected just below.
            _boostType = StaticData.Current.BlackMarketData.CaravansCapacityBoosts.FirstOrDefault(b => b.TypeId == input.CaravansBoostId);
            if (_boostType == null)
                throw new ClientLogicException(ErrorCode.BlackMarket_InvalidCaravansCapacityBoostId, "Invalid caravans boost id");

            if (!user.Resources.IsEnough(_boostType.Price))
                throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enough resources to buy offer");

            // A user already at or above the cap is refused; a null current boost makes this
            // comparison false, so it passes.
            if (user.ConstructionData.CaravanCapacityPercentBoost >= StaticData.Current.KnownUsersData.MaxCaravansCapacityBoost)
                throw new ClientLogicException(ErrorCode.BlackMarket_CaravansCapacityBoostLimitReached, "Maximum boost reached");
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            user.Resources.Substract(_boostType.Price);
            _caravanCapacityPercent = user.ConstructionData.CaravanCapacityPercentBoost;
            // A null current boost makes the sum null, so ?? falls back to the offer value alone;
            // with current 20, offer 10 and cap 25 the result is min(30, 25) = 25.
            user.ConstructionData.CaravanCapacityPercentBoost = Math.Min(user.ConstructionData.CaravanCapacityPercentBoost + _boostType.BoostValue ?? _boostType.BoostValue, StaticData.Current.KnownUsersData.MaxCaravansCapacityBoost);
            // Acceleration depends on the boost, so it is recomputed at the normalized time right
            // after the change.
            user.ConstructionData.UpdateAcceleration(user, user.Normalization.Time);
        }

        protected override void Edit(UserEditContext user, Input input, Void output)
        {
            Notify(user);
        }

        protected override void EditOnFullUserRefresh(UserEditContext user, Input input, Void output)
        {
            Notify(user);
        }

        protected override bool Undo(UserEditContext user, Input input)
        {
            user.Resources.Add(_boostType.Price);
            // Puts back the saved value, including null when there was no boost before.
            user.ConstructionData.CaravanCapacityPercentBoost = _caravanCapacityPercent;
            user.ConstructionData.UpdateAcceleration(user, user.Normalization.Time);
            return false;
        }

        private void Notify(UserEditContext user)
        {
        }
    }
}
