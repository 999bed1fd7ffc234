/*
 * Drives a form that sends one chosen resource (money, uranium or titanite) to another user by
 * caravan. _resourceTypeSelected holds a 1 in the chosen resource's slot, and that marker is
 * scaled by the slider value to give the amount to send. The slider, the numeric input and
 * MaxQuantity are linked through OnChange handlers that keep one another in sync. Each slider
 * change recomputes the resource amount, the caravans needed, the delivery time and whether
 * sending is allowed. ApplyLimits caps the amount by the stock held and the free caravan capacity.
 * SendResources issues the unit-send command and returns to the previous form on success.
 */
namespace Assets.ViewModel.Base.Forms.TradeGateway
{
    using System;

    using Assets.Model.Base;
    using Assets.Model.Base.Common.Localization;
    using Assets.Model.Base.Gameplay;
    using Assets.Model.Base.Gameplay.Common;
    using Assets.Model.Base.Gameplay.Units;
    using Assets.Model.Base.Gameplay.Units.Payloads;
    using Assets.Model.Base.Network.GameServer;

    using Assets.ViewModel.Base.Common;
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;
    using Assets.ViewModel.Base.TDR.Popups;
    using Assets.Model.Base.Common.Misc;

    public class SendResourcesFormContext : FormContext<SendResourcesFormContext.State>
    {
        public readonly DoubleProperty SliderSelector = new DoubleProperty();

        public readonly IntProperty InputSelector = new IntProperty();

        public readonly IntProperty MaxQuantity = new IntProperty();

        public readonly IntProperty CaravansRequired = new IntProperty();

        public readonly StringProperty CaravansAvailable = new StringProperty();

        public readonly StringProperty DeliveryTime = new StringProperty();

        public readonly BoolProperty SendingIsAvailable = new BoolProperty();

        public readonly BoolProperty IsCurrentlyAvailable = new BoolProperty();

        /// <summary>
        /// The selected resource's slot is 1 until the slider scales it into the actual amount; all
        /// other slots stay 0.
        /// </summary>
        private Resources _resourceTypeSelected = new Resources();

        private double _caravanCapacity;

        private int _caravansAvailable;

        protected override void Initialize(UserReadContext user)
        {
            // Going back is allowed only when the target is someone other than the resident
            // context's user.
            CanGoBack.Set(CurrentState != null && CurrentState.TargetUserId != AppModel.ResidentUserContext.Id);
        }

        protected override void Refresh(UserReadContext user)
        {
            // The free caravan count and caravan capacity are cached here, and ApplyLimits and
            // UpdateDelivery read them.
            _caravansAvailable = user.Units.GetFreeCaravansCount(user);
            CaravansAvailable.Set("[82BDF9]" + _caravansAvailable + "[-] " + Localizer.Instance.Localize("forms-formChangeDraws_selectDrawControl_free"));
            _caravanCapacity = user.ConstructionData.GetCaravanCapacity(); 
            
            UpdateSliderVisibility();
            ApplyLimits();
        }

        private void UpdateSliderVisibility()
        {
            // The slider is shown only when a caravan is free and a resource has been chosen.
            IsCurrentlyAvailable.Set(_caravansAvailable != 0 && _resourceTypeSelected.GetAny() > 0);
        }

        protected override void Subscribe(UserReadContext user)
        {
            // Input changes feed the slider, and slider changes feed the input back. This loop
            // presumably settles once the value no longer changes.
            SliderSelector.OnChange += SliderSelectorChanged;
            InputSelector.OnChange += InputSelectorChanged;
            MaxQuantity.OnChange += MaxQuantityChanged;
        }

        private void ApplyLimits()
        {
            Resources residentResources;
            using (var user = AppModel.ReadUser())
            {
                residentResources = user.Resources.Raw;
            }

            // For example, a capacity of 500 with 3 free caravans gives 1500. With 900 uranium
            // selected, MaxQuantity becomes min(900, 1500) = 900.
            var maxCargoAmount = _caravanCapacity * _caravansAvailable;
            var resourcesLimitation = 0.0;
            // Only one slot is expected to be positive; uranium is checked first, then titanite,
            // then money.
            if (_resourceTypeSelected.Uranium > 0)
            {
                resourcesLimitation = residentResources.Uranium;
            }
            else if (_resourceTypeSelected.Titanite > 0)
            {
                resourcesLimitation = residentResources.Titanite;
            }
            else if (_resourceTypeSelected.Money > 0)
            {
                resourcesLimitation = residentResources.Money;
            }
            
            MaxQuantity.Set((int)System.Math.Min(resourcesLimitation, maxCargoAmount));
            // Running the slider handler rescales the amount and refreshes the input, delivery
            // time and availability under the new limit.
            SliderSelectorChanged();
        }

        private void UpdateResources()
        {
            // Raising the positive parts to 1 and the rest to 0 turns a previously scaled amount
            // back into the selection marker before rescaling.
            _resourceTypeSelected = new Resources(0, _resourceTypeSelected.Money > 0 ? 1 : 0, _resourceTypeSelected.Uranium > 0 ? 1 : 0, _resourceTypeSelected.Titanite > 0 ? 1 : 0, 0, 0, 0);
            // At zero the marker stays at 1, which is why UpdateAvailability also requires the
            // slider to be above zero.
            if (SliderSelector.Value > 0)
            {
                _resourceTypeSelected.Scale(SliderSelector.Value);
            }
        }

        private void UpdateDelivery()
        {
            // For example, 1200 units with a capacity of 500 gives 2.4, which rounds up to 3
            // caravans.
            CaravansRequired.Set((int)System.Math.Ceiling((int)SliderSelector/ _caravanCapacity));

            if (CurrentState == null)
            {
                return;
            }

            AppModel.UserNotes.Request(CurrentState.TargetUserId, SetDeliveryTime);
        }

        private void SetDeliveryTime(Model.Base.Gameplay.Users.Notes.UserNote note)
        {
            using (var user = AppModel.ReadUser())
            {
                // The delivery estimate uses the scaled resource amount and the caravan count
                // computed in UpdateDelivery.
                var payload = new TradingPayload { CaravanSpeed = user.Units.CaravanSpeed, Resources = _resourceTypeSelected, NumberOfCaravans = CaravansRequired };
                var timeSpan = user.Units.GetTimeSpan(new Unit { TargetUserId = CurrentState.TargetUserId, TradingPayload = payload }, user.MapPos, note.MapPos, false, true);
                DeliveryTime.Set(timeSpan.GetDateTimeString(Assets.Model.Base.Common.Misc.DateFormatModes.Full, false, false));
            }
        }

        private void UpdateAvailability()
        {
            SendingIsAvailable.Set(SliderSelector > 0 && _resourceTypeSelected.GetAny() > 0.0);
            UpdateSliderVisibility();
        }

        /// <summary>
        /// The slider value is rounded first, so 4.6 becomes 5 and then 6. Nothing changes once the
        /// rounded value has reached MaxQuantity.
        /// </summary>
        public void Increase()
        { 
            var newValue = System.Math.Round(SliderSelector.Value);
            if (newValue >= MaxQuantity)
            {
                return;
            }

            SliderSelector.Set(++newValue);
        }

        public void Decrease()
        {
            var oldValue = (int)System.Math.Round(SliderSelector.Value);
            // Decreasing does nothing at zero, and it also does nothing when MaxQuantity is 0 or
            // 1.
            if (oldValue <= 0 || MaxQuantity == 0 || MaxQuantity == 1)
            {
                return;
            }

            SliderSelector.Set(--oldValue);
        }

        private void SliderSelectorChanged()
        {
            InputSelector.Set((int)SliderSelector.Value);
            UpdateResources();
            UpdateDelivery();
            UpdateAvailability();
        }

        private void InputSelectorChanged()
        {
            SliderSelector.Set((double)InputSelector.Value);
        }

        /// <summary>
        /// When the limit drops below the current amount, the slider is pulled down to the limit,
        /// which in turn updates the input and the amount.
        /// </summary>
        private void MaxQuantityChanged()
        {
            if (SliderSelector.Value > MaxQuantity.Value)
            {
                SliderSelector.Set(MaxQuantity);
            }
        }

        public void SendResources()
        {
            // Without state, the resources go to the resident context's user. This happens only if
            // the resident context is a resident and a positive amount is chosen.
            if (CurrentState == null)
            {
                var residentContext = AppModel.ResidentUserContext;
                if (residentContext == null || !residentContext.IsResident)
                {
                    return;
                }
                
                if (_resourceTypeSelected.GetAny() <= 0)
                {
                    return;
                }

                var payload = new TradingPayload { Resources = _resourceTypeSelected };
                var sendReq =
                    new UnitSendCmd(AppModel.UserId, residentContext.Id, payload, null, null, MapObjectTypeId.UserOrLocation);
                
                sendReq.IfOk(cmd =>
                    {
                        AppModel.Notifications.Push("forms-formChangeResources_send_success", Model.Base.Gameplay.Users.Data.NotificationGroupId.Reinforcement);
                        AppViewModel.Forms.OpenPrevious();
                    });

                sendReq.Execute();
                return;
            }

            var trPayload = new TradingPayload { Resources = _resourceTypeSelected };
            // With state, the resources go to TargetUserId and the state's RequestId is passed
            // along.
            var sendReq2 = new UnitSendCmd(AppModel.UserId, CurrentState.TargetUserId, trPayload, null, CurrentState.RequestId, MapObjectTypeId.UserOrLocation);
            sendReq2.IfOk(cmd =>
            {
                AppModel.Notifications.Push("forms-formChangeResources_send_success", Model.Base.Gameplay.Users.Data.NotificationGroupId.Reinforcement);
                AppViewModel.Forms.OpenPrevious();
            });

            sendReq2.Execute();
        }

        private void OnUraniumClick()
        {
            // Each resource click resets the marker to that resource alone. ApplyLimits then
            // recomputes the maximum and rescales the amount.
            _resourceTypeSelected = new Resources(0, 0, 1, 0, 0, 0, 0);
            UpdateResources();
            UpdateAvailability();
            ApplyLimits();
        }

        private void OnTitaniteClick()
        {
            _resourceTypeSelected = new Resources(0, 0, 0, 1, 0, 0, 0);
            UpdateResources();
            UpdateAvailability();
            ApplyLimits();
        }

        private void OnMoneyClick()
        {
            _resourceTypeSelected = new Resources(0, 1, 0, 0, 0, 0, 0);
            UpdateResources();
            UpdateAvailability();
            ApplyLimits();
        }

        public void OpenCalculator()
        {
            // The calculator is bounded from 0 to the current MaxQuantity, and its result comes
            // back through OnCalculatorValueSet.
            AppViewModel.Popups
                .Open(
                    PopupType.CalculatorPopup,
                    new CalculatorPopupContext.State
                    {
                        NeedToUseSignedValues = false,
                        SimpleValue = true,
                        OnOkClickAction = OnCalculatorValueSet,
                        StickToLeft = true,
                        MinValue = 0,
                        MaxValue = MaxQuantity
                    });
        }

        public void OnCalculatorValueSet(CalculatorDataFields data)
        {
            // Setting the input propagates to the slider through InputSelectorChanged. int.Parse
            // throws if the field isn't an integer.
            InputSelector.Set(int.Parse(data.FirstField));
        }

        public class State
        {
            /// <summary>
            /// TargetUserId is compared with the resident context in Initialize, and RequestId is
            /// passed with the send command.
            /// </summary>
            public long RequestId;

            public long TargetUserId;
        }
    }
}
