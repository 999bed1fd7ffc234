using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.UnitInfo
{
    /// <summary>
    /// Purchase block of the unit info form: the price of one unit, how many the user can pay
    /// for, the chosen count and its total price. Own units are bought from every source that
    /// opens the buying form, each with its own command: the black market sells its lot, the
    /// hospital and the wonder's super hospital resurrect the lost ones, and the shop, a mutation
    /// and an upgradable unit's base type buy new ones.
    /// </summary>
    public class UnitInfoContextHelper : RefreshableContext
    {
        public readonly IntProperty InputSelectorValue = new IntProperty();
        public readonly IntProperty MinUnitQuantity = new IntProperty();
        public readonly IntProperty MaxUnitQuantity = new IntProperty();
        public readonly ResourcesContext UnitPrice = new ResourcesContext();
        public readonly ResourcesContext TotalPrice = new ResourcesContext();
        public readonly BoolProperty IsBuyable = new BoolProperty();
        public readonly BoolProperty CanBuy = new BoolProperty();

        private SceneObjectType _type;
        private UnitWrapperReadOnly.UnitSource _source;
        private Resources _price;

        public void Set(SceneObjectType type, TroopsOwnerType ownerType, UnitWrapperReadOnly.UnitSource source, long? emitterId = null, bool isHeroSquad = false)
        {
            _type = type;
            _source = source;
            IsBuyable.Set(ownerType == TroopsOwnerType.Own && !isHeroSquad && source != UnitWrapperReadOnly.UnitSource.NonBuyingSource);
            MarkAsDirty();
        }

        protected override void OnEnabled()
        {
            InputSelectorValue.OnChange += OnCountChanged;
        }

        protected override void OnDisabled()
        {
            InputSelectorValue.OnChange -= OnCountChanged;
        }

        /// <summary>
        /// Resources grow with every normalization, so the count the user can pay for follows it.
        /// </summary>
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.EnableOnNormalized(user);
        }

        protected override void Refresh(UserReadContext user)
        {
            if (_type == null || !IsBuyable.Value)
                return;

            // The market sells at most its lot, the hospitals no more than were lost.
            var limit = int.MaxValue;
            switch (_source)
            {
                case UnitWrapperReadOnly.UnitSource.BlackMarket:
                    _price = user.Shop.GetBlackMarketPrice(_type.Id);
                    limit = (int)StaticData.Current.BlackMarketData.TroopTypes.Single(t => (int)t.TroopsTypeId == _type.Id).MaxCount;
                    break;
                case UnitWrapperReadOnly.UnitSource.Hospital:
                    _price = user.Shop.GetResurrectionPriceWithDiscount(_type.Id, 1, user.Shop.GetResurrectionDiscount());
                    limit = user.Troops.GetLossesCount(user, _type.Id);
                    break;
                case UnitWrapperReadOnly.UnitSource.SuperHospital:
                    _price = user.Shop.GetResurrectionPriceWithDiscount(_type.Id, 1, user.Troops.GetSuperHospitalDiscount());
                    limit = user.Troops.WonderBattleLosses.TroopsLosses.GetCountById(_type.Id);
                    break;
                default:
                    _price = user.Shop.GetPrice(_type, 1);
                    break;
            }
            UnitPrice.Set(_price);

            var max = Math.Min(UnitBuyingQuantityHelper.CaltulateAvalaibelQuantity(user.Resources.Raw, _price), limit);
            MaxUnitQuantity.Set(max);
            MinUnitQuantity.Set(max > 0 ? 1 : 0);
            if (InputSelectorValue.Value > max)
                InputSelectorValue.Set(max);
            OnCountChanged();
        }

        public void OnBuyClick()
        {
            if (!CanBuy.Value || !AppModel.IsActive)
                return;

            switch (_source)
            {
                case UnitWrapperReadOnly.UnitSource.BlackMarket:
                    new BuyBlackMarketOfferCmd(_type.Id, InputSelectorValue.Value).IfOk(cmd => InputSelectorValue.Set(0)).Execute();
                    break;
                case UnitWrapperReadOnly.UnitSource.Hospital:
                case UnitWrapperReadOnly.UnitSource.SuperHospital:
                    new BuyResurrectionCmd(new Troops(_type.Id, InputSelectorValue.Value), _source == UnitWrapperReadOnly.UnitSource.SuperHospital)
                        .IfOk(cmd => InputSelectorValue.Set(0)).Execute();
                    break;
                default:
                    var troops = SceneObjectFactory.MakeBuyingTroops(_type, InputSelectorValue.Value);
                    new BuyTroopsCmd(troops).IfOk(cmd => InputSelectorValue.Set(0)).Execute();
                    break;
            }
        }

        private void OnCountChanged()
        {
            if (_price == null)
                return;

            TotalPrice.Set(Resources.Scale(_price.Clone(), InputSelectorValue.Value));
            CanBuy.Set(InputSelectorValue.Value > 0 && InputSelectorValue.Value <= MaxUnitQuantity.Value);
        }
    }
}
