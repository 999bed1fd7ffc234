using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.BlackMarket.Items
{
    /// <summary>
    /// One decorative base skin row in the market. It tracks its price, level lock, and whether it
    /// is bought or active.
    /// </summary>
    public class Skin : RefreshableContext, ISettableContext2<SectorSkinType>
    {
        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty Description = new StringProperty();
        public readonly IntProperty Price = new IntProperty();
        public readonly StringProperty Icon = new StringProperty();
        public readonly IntProperty Bonus = new IntProperty();
        public readonly BoolProperty IsBought = new BoolProperty();
        public readonly BoolProperty IsActivated = new BoolProperty();
        public readonly BoolProperty IsUnavailableNow = new BoolProperty();
        public readonly StringProperty RequiredLevel = new StringProperty();

        private SectorSkinType _skin;

        public Skin()
        {
        }

        /// <summary>
        /// Reading this before Set throws, because _skin is still null.
        /// </summary>
        public int Order { get { return _skin.Order; } }

        public void Set(UserReadContext user, SectorSkinType skin)
        {
            _skin = skin;
            Name.Set(_skin.NameLocalized);
            Description.Set(_skin.DescriptionLocalized);
            // The displayed price comes from the user's shop. It may differ from the raw
            // _skin.Price used for the crystal check.
            Price.Set((int)user.Shop.GetSkinPrice(_skin));
            Icon.Set(_skin.UrlShop);

            if (_skin.DefenceBonusPoints != null)
            {
                // A skin with no defence bonus leaves Bonus at its previous value.
                Bonus.Set((int)_skin.DefenceBonusPoints);
            }

            UpdateButtonsStates(user);
        }

        private void UpdateButtonsStates(UserReadContext user)
        {
            IsUnavailableNow.Set(user.Experience.Level < _skin.RequiredLevel);
            RequiredLevel.Set(string.Format(Localizer.Instance.Localize("forms-formBlackMarket_skinUnavailableUntilLevel"), _skin.RequiredLevel));

            // With no skin data, the bought and active flags keep whatever they were.
            if (user.RawGameData.CitySkinsData == null)
            {
                return;
            }

            // These flags are only ever set to true, except IsActivated when a bought skin is not
            // current. A skin that stops being current keeps IsActivated true.
            if (_skin.Id == user.RawGameData.CitySkinsData.CurrentSkinTypeId)
            {
                IsActivated.Set(true);
            }
            else if (user.RawGameData.CitySkinsData.PurchasedSkinTypeIds.Contains(_skin.Id))
            {
                IsBought.Set(true);
                IsActivated.Set(false);
            }
        }

        public Resources GetPrice()
        {
            return _skin.Price;
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Sector.OnSkinChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            UpdateButtonsStates(user);
        }

        public void OnPurchaseClicked()
        {
            // The purchase stops here if the crystal check fails. That helper shows the
            // missing-crystals popup.
            if (!MiniBankHelper.CheckAndShowMissingCrystalsPopup(GetPrice()))
            {
                return;
            }

            new BuySectorSkinCmd(_skin).IfOk(cmd =>
            {

                Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-formBlackMarket-blackMarketItem-success-title"), NotificationGroupId.ItemsUse);
            }).Execute();
        }

        public void OnActivateClicked()
        {
            new SelectSectorSkinCmd(_skin.Id).Execute();
        }

        public void OnCancelClicked()
        {
            // Passing -1 selects no skin, which clears the current appearance.
            new SelectSectorSkinCmd(-1).Execute();
        }
    }
}
