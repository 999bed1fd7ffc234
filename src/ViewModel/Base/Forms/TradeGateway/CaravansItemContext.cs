/*
 * Shows one trade between this user and another as a list row. The row may hold the user's own
 * outgoing unit, the other side's unit, or both. Set stores the units in unit finders. Refresh
 * resolves them against the current user model and fills avatar, visibility, type, progress,
 * resource and drawing properties, in that order. RefreshOnNormalized only rewrites the two
 * countdown strings. The row's Type is 0 for a resource trade and 1 for a drawing-part trade, and
 * SetResources and SetDrawings branch on it.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Trading;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using System;


namespace Assets.ViewModel.Base.Forms.TradeGateway
{
    public class CaravansItemContext : RefreshableContext
    {
        /// <summary>
        /// 1 when the shown unit carries a drawing part, otherwise 0. It is set in SetType.
        /// </summary>
        public readonly IntProperty Type = new IntProperty();
        public readonly IntProperty CaravansCount = new IntProperty();
        public readonly AvatarContext Avatar = new AvatarContext();

        /// <summary>
        /// Countdown text, starting fill fraction, seconds left and returning flag for the user's
        /// own unit. The Their group below mirrors these for the other side.
        /// </summary>
        public readonly StringProperty MyProgressString = new StringProperty();
        public readonly FloatProperty MyProgressStartValue = new FloatProperty();
        public readonly FloatProperty MyProgressLeftTime = new FloatProperty();
        public readonly BoolProperty MyUnitReturns = new BoolProperty();

        public readonly StringProperty TheirProgressString = new StringProperty();
        public readonly FloatProperty TheirProgressStartValue = new FloatProperty();
        public readonly FloatProperty TheirProgressLeftTime = new FloatProperty();
        public readonly BoolProperty TheirUnitReturns = new BoolProperty();

        public readonly ResourcesContext MyUnitResources = new ResourcesContext();
        public readonly ResourcesContext TheirUnitResources = new ResourcesContext();

        public readonly StringProperty MyDrawingName = new StringProperty();
        public readonly StringProperty TheirDrawingName = new StringProperty();


        public readonly BoolProperty MyUnitVisible = new BoolProperty();
        public readonly BoolProperty TheirUnitVisible = new BoolProperty();
        /// <summary>
        /// True when the user's unit carries neither resources nor a drawing part. The row then
        /// shows only the returning text.
        /// </summary>
        public readonly BoolProperty IsMyEmptyReturningCaravan = new BoolProperty();

        public readonly StringProperty ReturningFromText = new StringProperty();
        
        public readonly BoolProperty BoostButtonShow = new BoolProperty();

        /// <summary>
        /// Each finder keeps a reference to a unit passed to Set. At refresh time it returns the
        /// matching unit from the current user data, or null if there is none.
        /// </summary>
        private readonly UnitFinder _myUnitFinder = new UnitFinder();
        private readonly UnitFinder _theirUnitFinder = new UnitFinder();

        public CaravansItemContext()
        {
        }

        /// <summary>
        /// Only stores the units. No properties change until Refresh runs.
        /// </summary>
        public void Set(UserReadContext user, ItemData data)
        {
            _myUnitFinder.SetObject(data.MyUnit);
            _theirUnitFinder.SetObject(data.TheirUnit);
        }

        protected override void Initialize(UserReadContext user)
        {
        }
        protected override void Subscribe(UserReadContext user)
        {
            // Enables the normalized notifications that drive RefreshOnNormalized, alongside
            // refreshes on unit state changes.
            Subscriber.EnableOnNormalized();
            Subscriber.Enable<Unit>(user.Units.OnUnitStateChanged);
        }
        protected override void Refresh(UserReadContext user)
        {


            // Units are looked up again on each refresh rather than taken from Set, so the values
            // come from current state.
            var data = new ItemData { MyUnit = _myUnitFinder.GetCorrespondingObject(user), TheirUnit = _theirUnitFinder.GetCorrespondingObject(user) };
            // SetAvatar must run before SetVisibilities, which reads Avatar.UserName. SetType must
            // run before SetResources and SetDrawings, which branch on Type.Value.
            SetAvatar(data);
            SetVisibilities(data);
            SetType(data);
            SetProgress(data);
            SetResources(data);
            SetDrawings(data);   
        }

        /// <summary>
        /// Updates only the countdown strings. Progress start values, visibility and resources keep
        /// their last full-refresh values.
        /// </summary>
        protected override void RefreshOnNormalized(UserReadContext user)
        {
            var myunit = _myUnitFinder.GetCorrespondingObject(user);
            var theirunit = _theirUnitFinder.GetCorrespondingObject(user);
            if (myunit != null)
            {
                // A missing arrival time falls back to the default DateTime, so the countdown
                // becomes a large negative span.
                DateTime arrTime = myunit.ArrivalTime ?? new DateTime();
                DateTime serverTime = AppModel.ServerTime.UtcNow;

                TimeSpan MytimeOffer = arrTime - serverTime;
                MyProgressString.Set(DateFormatHelper.GetDateTimeString(MytimeOffer, DateFormatModes.Short));
            }
            if (theirunit != null)
            {
                DateTime arrTime = theirunit.ArrivalTime ?? new DateTime();
                DateTime serverTime = AppModel.ServerTime.UtcNow;
                TimeSpan TheirtimeOffer = arrTime - serverTime;
                TheirProgressString.Set(DateFormatHelper.GetDateTimeString(TheirtimeOffer, DateFormatModes.Short));
            }
        }

        private void OnBoostClick()
        {
            var normalizedUnit = _myUnitFinder.GetCorrespondingObject();
            // Opens the boost popup for the user's own unit as currently resolved by the finder.
            AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new Forms.Boost.BoostContext.State(normalizedUnit));
        }

       

        private void SetType(ItemData data)
        {
            // The user's own unit is checked first. The other side's unit decides the type only
            // when the user's own unit is absent.
            var unit = data.MyUnit ?? data.TheirUnit;
            if (unit != null)
            {
                Type.Set(unit.TradingPayload.DrawingPart != null ? 1 : 0);
            }
        }

        private void SetVisibilities(ItemData data)
        {
            // Only the user's own unit can make the row an empty returning caravan. The other
            // side's payload is not checked.
            IsMyEmptyReturningCaravan.Set(data.MyUnit != null && data.MyUnit.TradingPayload.Resources == null && data.MyUnit.TradingPayload.DrawingPart == null);
            if(IsMyEmptyReturningCaravan.Value)
            {
                ReturningFromText.Set(Localizer.Instance.Localize("forms-trade_emptyCaravasReturnFrom", Avatar.UserName.Value));
            }
            // Units on both sides are hidden while the row is an empty returning caravan.
            MyUnitVisible.Set(IsMyEmptyReturningCaravan == false && data.MyUnit != null);
            TheirUnitVisible.Set(IsMyEmptyReturningCaravan == false && data.TheirUnit != null);
            // Both conditions imply the user's own unit exists, so the button shows exactly when
            // data.MyUnit is not null.
            BoostButtonShow.Set(IsMyEmptyReturningCaravan.Value || MyUnitVisible.Value);
        }

        private void SetProgress(ItemData data)
        {
            if (data.MyUnit != null)
            {
                TimeSpan travelTime = data.MyUnit.TravelTime ?? new TimeSpan();
                DateTime arrTime = data.MyUnit.ArrivalTime ?? new DateTime();
                DateTime serverTime = AppModel.ServerTime.UtcNow;
                TimeSpan MytimeOffer = arrTime - serverTime;
                MyProgressString.Set(DateFormatHelper.GetDateTimeString(MytimeOffer, DateFormatModes.Short));
                // Fraction of the trip already done. For example, 600 s travel time with 150 s
                // left gives 1 - 150/600 = 0.75.
                MyProgressStartValue.Set(1 - Math.Abs((float)MytimeOffer.TotalSeconds) / (float)travelTime.TotalSeconds);
                MyProgressLeftTime.Set((float)MytimeOffer.TotalSeconds);
                // A unit counts as returning when its moving-back state is set.
                MyUnitReturns.Set(data.MyUnit.StateMovingBack != null);
            }
            if (data.TheirUnit != null)
            {
                TimeSpan travelTime = data.TheirUnit.TravelTime ?? new TimeSpan();
                DateTime arrTime = data.TheirUnit.ArrivalTime ?? new DateTime();
                DateTime serverTime = AppModel.ServerTime.UtcNow;
                TimeSpan TheirTimeoffer = arrTime - serverTime;
                TheirProgressString.Set(DateFormatHelper.GetDateTimeString(TheirTimeoffer, DateFormatModes.Short));
                TheirProgressStartValue.Set(1 - Math.Abs((float)TheirTimeoffer.TotalSeconds) / (float)travelTime.TotalSeconds);
                TheirProgressLeftTime.Set((float)TheirTimeoffer.TotalSeconds);
                TheirUnitReturns.Set(data.TheirUnit.StateMovingBack != null);
            }
        }

        /// <summary>
        /// The avatar shows the other party in the trade.
        /// </summary>
        private void SetAvatar(ItemData data)
        {
            // Once both units have arrived or been removed there is no one to show, and the
            // avatar stays as it was.
            if (data.TheirUnit == null && data.MyUnit == null)
                return;
            // The other party is the owner of their unit if it exists. Otherwise it is the target
            // of the user's own unit.
            long otherUserId = (data.TheirUnit != null) ? data.TheirUnit.OwnerUserId : data.MyUnit.TargetUserId;
            var user = AppModel.UserNotes[otherUserId];
            Avatar.Set(user);
        }

        private void SetResources(ItemData data)
        {
            // A drawing trade always counts as one caravan. A resource trade takes its count from
            // the user's own unit's payload. If only their unit exists, CaravansCount keeps its
            // previous value.
            if(Type.Value != 0)
            {
                CaravansCount.Set(1);
            }
            else
            {
                if (data.MyUnit != null)
                {

                    MyUnitResources.Set(data.MyUnit.TradingPayload.Resources);
                    CaravansCount.Set(data.MyUnit.TradingPayload.NumberOfCaravans);

                }
                if (data.TheirUnit != null)
                {

                    TheirUnitResources.Set(data.TheirUnit.TradingPayload.Resources);

                }
            }
        }

        private void SetDrawings(ItemData data)
        {
            // Drawing names apply only to drawing trades (Type 1).
            if(Type.Value != 1)
            {
                return;
            }
            if(data.MyUnit != null)
            {
                var sceneObjectType = StaticData.GetObjectType(data.MyUnit.TradingPayload.DrawingPart.TypeId);
                if(sceneObjectType != null)
                {
                    var text = string.Format(
                        "{0} {1}",
                        sceneObjectType.Name,
                        Localizer.Instance.Localize(
                        "form-formCommandCenter_controls_troopsDescriptionControl_part",
                        data.MyUnit.TradingPayload.DrawingPart.Part + 1));
                    MyDrawingName.Set(text);
                }
            }

            if (data.TheirUnit != null)
            {
                var sceneObjectType = StaticData.GetObjectType(data.TheirUnit.TradingPayload.DrawingPart.TypeId);
                if (sceneObjectType != null)
                {
                    var text = string.Format(
                        "{0} {1}",
                        sceneObjectType.Name,
                        Localizer.Instance.Localize(
                        "form-formCommandCenter_controls_troopsDescriptionControl_part",
                        data.TheirUnit.TradingPayload.DrawingPart.Part + 1));
                    TheirDrawingName.Set(text);
                }
            }


        }

        /// <summary>
        /// The two units of one trade. Either may be null, and FetchMyCaravans in the tab context
        /// fills them by owner.
        /// </summary>
        public class ItemData
        {
            public Unit MyUnit;
            public Unit TheirUnit;
        }


    }
}
