/*
 * Buys a sector skin for gold in two stages that share fields, so calls must run in order.
 * Validate looks the requested id up in static data and rejects it if it is unknown, already
 * owned, hidden, disabled, past its expiry on server time, or above the player's level. It then
 * stores the gold price in _price and checks the player can afford it. PreEdit applies the
 * purchase locally: it records ownership, deducts _price, saves the previous skin and makes the
 * new one current. Undo reverses those same steps from the saved values.
 */
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands
{
    public class BuySectorSkinCmd : UserEditCmd<int, Void>
    {
        /// <summary>
        /// Used only to price the skin; the id that is validated and recorded comes from the
        /// command input instead.
        /// </summary>
        private readonly SectorSkinType _type;

        // for cancellation
        private int _beforeBuyingSkinType;
        /// <summary>
        /// Set in Validate, then deducted in PreEdit and refunded in Undo, so Validate must run
        /// first.
        /// </summary>
        private Resources _price;

        public BuySectorSkinCmd(SectorSkinType type)
        {
            _type = type;
            EventCategory = EventCategory.Shop;

            Init("BuyCitySkin", type.Id);
        }

        protected override void Validate(UserReadContext user, int input)
        {
            var sectorSkinType = StaticData.Current.SectorSkinTypes.SingleOrDefault(st => st.Id == input);

            if (sectorSkinType == null)
            {
                throw new ClientLogicException(ErrorCode.CitySkin_NotFound, "Скин сектора не найден.");
            }

            // Each link is null-checked because skin data or its list may not exist before the
            // first purchase; a Count above zero means the id occurs at least once.
            if (user.Sector.SkinData != null &&
                user.Sector.SkinData.PurchasedSkinTypeIds != null &&
                user.Sector.SkinData.PurchasedSkinTypeIds.Count(skinTypeId => skinTypeId == input) != 0)
            {
                throw new ClientLogicException(ErrorCode.CitySkin_AlreadyPurchased, "Ты уже купил этот скин.");
            }

            // A skin counts as off sale if it is Invisible, ForceDisabled or expired; expiry is
            // compared with server time, not the device clock.
            if (sectorSkinType.Status == SectorSkinTypeStatuses.Invisible ||
                sectorSkinType.Status == SectorSkinTypeStatuses.ForceDisabled ||
                sectorSkinType.DateExpires < AppModel.ServerTime.UtcNow)
            {
                throw new ClientLogicException(ErrorCode.CitySkin_Expired, "Акция закончилась и этот скин больше не продается.");
            }

            if (sectorSkinType.RequiredLevel > user.Experience.Level)
            {
                throw new ClientLogicException(ErrorCode.CitySkin_AlreadyPurchased, string.Format("Для покупки этого скина необходимо достигнуть {0} уровня.", sectorSkinType.RequiredLevel));
            }

            // The shop supplies the price as a gold amount, which is wrapped into a Resources
            // value for the affordability check.
            _price = Resources.FromGoldMoney(user.Shop.GetSkinPrice(_type));

            if (!user.Resources.IsEnough(_price))
            {
                throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enough resources to buy skin");
            }
        }

        protected override void PreEdit(UserEditContext user, int typeId)
        {
            // The first purchase creates the skin data with an empty list, so the Add below always
            // has a list to append to.
            if (user.Sector.SkinData == null)
            {
                user.Sector.SkinData = new UserCitySkinData
                {
                    PurchasedSkinTypeIds = new System.Collections.Generic.List<int>()
                };
            }
            user.Sector.SkinData.PurchasedSkinTypeIds.Add(typeId);
            user.Resources.Substract(_price);
            // Saved before it is overwritten, so Undo can restore the skin that was active before
            // the purchase.
            _beforeBuyingSkinType = user.Sector.SkinData.CurrentSkinTypeId;
            user.Sector.SkinData.CurrentSkinTypeId = typeId;
            // Queued after all state changes, so anything handling the event sees the new current
            // skin.
            user.Sector.OnSkinChanged.Enqueue();
        }

        protected override void Edit(UserEditContext user, int input, Void output)
        {
            Notify(user);
        }

        protected override void EditOnFullUserRefresh(UserEditContext user, int input, Void output)
        {
            Notify(user);
        }

        protected override bool Undo(UserEditContext user, int typeId)
        {
            user.Sector.SkinData.PurchasedSkinTypeIds.Remove(typeId);
            user.Resources.Add(_price);
            user.Sector.SkinData.CurrentSkinTypeId = _beforeBuyingSkinType;
            user.Sector.OnSkinChanged.Enqueue();
            return false;
        }

        private void Notify(UserEditContext user)
        {
        }
    }
}
