/*
 * Buys a boost that raises how many extra favorite users the user may keep, paid from resources.
 * Validate looks the boost up by id and keeps it in _boostType for PreEdit and Undo. PreEdit saves
 * the old count, raises it up to the configured maximum and charges the price. Undo restores the
 * saved count and refunds the price.
 */
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands
{
    public class BuyExtraFavoriteUsersCmd : UserEditCmd<BuyExtraFavoriteUsersCmd.Input, Void>
    {
        /// <summary>
        /// Set by Validate; PreEdit and Undo read its price and its boost value.
        /// </summary>
        private ExtraFavoriteUsersBoostType _boostType;
        /// <summary>
        /// Count saved before PreEdit raises it, so Undo restores the exact old value even when the
        /// maximum cut the boost short.
        /// </summary>
        private int _extraFavoriteUsersCount;

        public BuyExtraFavoriteUsersCmd(ExtraFavoriteUsersBoostTypeId typeId)
        {
            EventCategory = EventCategory.Shop;
            Init("BlackMarket.BuyExtraFavoriteUsers", new Input { BoostId = typeId });
        }

        protected override void Validate(UserReadContext user, Input input)
        {
            // SingleOrDefault also throws if the boost id appears more than once.
            _boostType = StaticData.Current.BlackMarketData.ExtraFavoriteUsersBoosts.SingleOrDefault(
                type => type.TypeId == input.BoostId);

            if (_boostType == null)
            {
                throw new ClientLogicException(ErrorCode.BlackMarket_InvalidExtraFavoriteUsersBoostId, "Invalid favorites boost id");
            }

            if (!user.Resources.IsEnough(_boostType.Price))
            {
                throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enough resources to buy offer");
            }

            // Refuses the purchase once the count has reached the maximum. Below the maximum the
            // boost is allowed even if it would overshoot, because PreEdit caps the result.
            if (user.KnownUsers.ExtraFavoriteUsersCount >=
                StaticData.Current.KnownUsersData.MaxExtraFavoriteUsersLimit)
            {
                throw new ClientLogicException(ErrorCode.BlackMarket_MaximumExtraFavoriteUsersReached, "Maximum extra favorite users reached");
            }
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            _extraFavoriteUsersCount = user.KnownUsers.ExtraFavoriteUsersCount;
            // The new count is capped at the maximum, e.g. a count of 8, a boost of 5 and a
            // maximum of 10 give 10.
            user.KnownUsers.ExtraFavoriteUsersCount = System.Math.Min(user.KnownUsers.ExtraFavoriteUsersCount + _boostType.BoostValue, StaticData.Current.KnownUsersData.MaxExtraFavoriteUsersLimit);
            user.Resources.Substract(_boostType.Price);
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
            user.KnownUsers.ExtraFavoriteUsersCount = _extraFavoriteUsersCount;
            user.Resources.Add(_boostType.Price);
            return false;
        }

        private void Notify(UserEditContext user)
        {
        }

        public class Input
        {
            [JsonAttribute("i")]
            public ExtraFavoriteUsersBoostTypeId BoostId;
        }
    }
}
