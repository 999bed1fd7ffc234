using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.UnitInfo
{
    /// <summary>
    /// Purchase block of the unit info form: the price of one unit, how many the user can pay
    /// for, the chosen count and its total price. Only own units from the shop or a mutation can
    /// be bought here.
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
        private Resources _price;

        public void Set(SceneObjectType type, TroopsOwnerType ownerType, UnitWrapperReadOnly.UnitSource source, long? emitterId = null, bool isHeroSquad = false)
        {
            _type = type;
            IsBuyable.Set(ownerType == TroopsOwnerType.Own && !isHeroSquad &&
                (source == UnitWrapperReadOnly.UnitSource.Default || source == UnitWrapperReadOnly.UnitSource.Mutation));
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

            _price = user.Shop.GetPrice(_type, 1);
            UnitPrice.Set(_price);

            var max = UnitBuyingQuantityHelper.CaltulateAvalaibelQuantity(user.Resources.Raw, _price);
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

            var troops = SceneObjectFactory.MakeBuyingTroops(_type, InputSelectorValue.Value);
            new BuyTroopsCmd(troops).IfOk(cmd => InputSelectorValue.Set(0)).Execute();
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
