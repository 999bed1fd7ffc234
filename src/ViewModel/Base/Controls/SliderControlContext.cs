/*
 * Backs a quantity picker with a whole-number input and a fractional slider, kept in step through
 * their change handlers. Set or Reset computes how many units of a price the user can afford and
 * writes the minimum and maximum. The increase and decrease steps move the slider, whose handler
 * rounds the value into the input and reports it through OnSelectedValueChanged. A maximum of zero
 * forces the input back to zero.
 */
using System;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.UnitInfo;

namespace Assets.ViewModel.Base.Controls
{
    public class SliderControlContext : RefreshableContext
    {
        /// <summary>
        /// Receives the rounded quantity each time the slider value changes.
        /// </summary>
        public Action<int> OnSelectedValueChanged;

        private Resources _price;
        private SliderSelectableType _sliderSelectableType;

        public readonly IntProperty InputSelectorValue = new IntProperty();
        public readonly IntProperty MaxQuantity = new IntProperty();
        public readonly IntProperty MinQuantity = new IntProperty();
        public readonly IntProperty MinQuantityLabel = new IntProperty();
        public readonly IntProperty SliderStopValue = new IntProperty();
        public readonly DoubleProperty SliderSelectorValue = new DoubleProperty();

        /// <summary>
        /// Price and type must be stored before SetAvailableQuantity runs, because it reads both.
        /// </summary>
        public void Set(UserReadContext user, Resources price, SliderSelectableType sliderSelectableType)
        {
            _price = price;
            _sliderSelectableType = sliderSelectableType;
            SetAvailableQuantity(user);
        }

        protected override void Subscribe(UserReadContext user)
        {
            InputSelectorValue.OnChange   += SelectionInputChanged;
            SliderSelectorValue.OnChange  += ChangeSelectedValue;
            MaxQuantity.OnChange          += OnMaxQuantityChanged;
            SliderStopValue.OnChange      += OnStopValueChanged;
        }

        /// <summary>
        /// Clears the input first, then recomputes the bounds for the current user.
        /// </summary>
        public void Reset(UserReadContext user)
        {
            InputSelectorValue.Set(0);
            SetAvailableQuantity(user);
        }

        public void DecreaseSelectedQuantity()
        {
            DecreaseValue();
        }

        public void IncreaseSelectedQuantity()
        {
            IncreaseValue();
        }

        private void OnStopValueChanged()
        {
        }

        private void OnMaxQuantityChanged()
        {
            ZeroBorderReachCheck(MaxQuantity.Value);
        }
        
        private void SetAvailableQuantity(UserReadContext user)
        {
            // Without a price, the bounds keep their previous values.
            if (_price == null)
                return;

            var availableQuantity = GetAvailableQuantity(user);

            // With 0 or 1 affordable the minimum is 0, otherwise it is 1. For example, 5
            // affordable gives a range of 1 to 5, and 1 affordable gives 0 to 1.
            if (availableQuantity == 0 || availableQuantity == 1)
            {
                MinQuantity.Set(0);
                MinQuantityLabel.Set(0);
            }
            else
            {
                MinQuantity.Set(1);
                MinQuantityLabel.Set(1);
            }

            // Written last, so OnMaxQuantityChanged sees the new minimum already in place.
            MaxQuantity.Set(availableQuantity);
        }

        private int GetAvailableQuantity(UserReadContext user)
        {
            // Construction blocks use a helper that also takes the user. Every other type is
            // computed from raw resources and the price alone.
            return _sliderSelectableType == SliderSelectableType.ConstructionBlock
                ? UnitBuyingQuantityHelper.CaltulateAvalaibelConstructionBlocksQuantity(user, user.Resources.Raw, _price)
                : UnitBuyingQuantityHelper.CaltulateAvalaibelQuantity(user.Resources.Raw, _price);
        }

        private void ZeroBorderReachCheck(int value)
        {
            if (value != 0)
                return;
            InputSelectorValue.Set(0);
        }

        private void SelectionInputChanged()
        {
            SliderSelectorValue.Set(InputSelectorValue.Value);
        }

        /// <summary>
        /// Rounds the slider to the nearest whole number, so 2.6 becomes 3, before the value
        /// reaches the input and the callback.
        /// </summary>
        private void ChangeSelectedValue()
        {
            var roundedValue = (int)Math.Round(SliderSelectorValue.Value);
            InputSelectorValue.Set(roundedValue);
            if (OnSelectedValueChanged != null)
                OnSelectedValueChanged(InputSelectorValue.Value);
        }

        private void IncreaseValue()
        {
            // Steps from the rounded slider value. At 2.6 with a maximum of 5 the slider becomes
            // 4, and at the maximum it stays put.
            var roundedValue = Math.Round(SliderSelectorValue.Value);
            if (roundedValue >= MaxQuantity.Value)
                return;

            roundedValue = roundedValue + 1;

            SliderSelectorValue.Set(roundedValue);
        }

        private void DecreaseValue()
        {
            var roundedValue = (int) Math.Round(SliderSelectorValue.Value);
            // Stops at the minimum, and also whenever the maximum is 0 or 1, so a range of 0 to 1
            // cannot be stepped down.
            if (roundedValue <= MinQuantity.Value || MaxQuantity.Value == 0 || MaxQuantity.Value == 1)
                return;

            roundedValue = roundedValue - 1;

            SliderSelectorValue.Set(roundedValue);
        }
    }
}
