/*
 * Drives the action panel's progress row for one tracked item: a building or technology under
 * construction, a moving unit, or a troops order. The base class holds the bindable properties and
 * a sealed Refresh that calls TryRefreshData first; on success it runs RefreshStaticInfo and then
 * RefreshOnNormalized, and on failure it calls StopProgress, which zeroes the row. The generic
 * layer keeps an ObjectFinder that looks the tracked object up again in each user context, and
 * stops progress once the lookup returns null. Concrete classes fill the row and handle the boost,
 * cancel and click buttons. The Updatable subclasses choose their own object inside TryRefreshData
 * and subscribe to collection events instead of a single object.
 */
using System;
using System.Linq;

using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;

using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.ViewModel.Base.Forms.UnitShop;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Forms.CommandCenter;
using Assets.ViewModel.Base.Forms.TechInfo;
using Assets.ViewModel.Base.Forms.CommandCenter.MovingUnits;
using Assets.ViewModel.Base.Popups;
using JetBrains.Annotations;

namespace Assets.ViewModel.Base.Controls.MainScene.ActionPanel
{
	/// <summary>
	/// Refresh is sealed, so subclasses change behaviour only through TryRefreshData,
	/// RefreshStaticInfo, RefreshOnNormalized and the button handlers.
	/// </summary>
	public abstract class ActionProgressContextBase : RefreshableContext
	{
		/// <summary>
		/// Runs only when TryRefreshData has returned true, and always before RefreshOnNormalized
		/// in the same refresh.
		/// </summary>
		protected abstract void RefreshStaticInfo(UserReadContext user);

		/// <summary>
		/// Stored in BoostKind as an int, and cast back in OnBoostPressed to choose between a
		/// command and the boost popup. ItemBoost is both the starting value and the fallback.
		/// </summary>
		protected enum BoostKindId
		{
			ItemBoost = 0,
			PaidBoost = 1,
			FreeBoost = 2,
		}

		public readonly BoolProperty CancelVisibility = new BoolProperty(false);
		public readonly BoolProperty BoostVisibility = new BoolProperty(true);
		public readonly BoolProperty IsReturnOrder = new BoolProperty(false);
		public readonly BoolProperty DurationTextVisibility = new BoolProperty(true);
		public readonly BoolProperty ForegroundVisibility = new BoolProperty(true);
		public readonly BoolProperty IsTechnology = new BoolProperty(false);

		/// <summary>
		/// Holds a 0 to 1 fraction, because SetProgressProperties divides the model's percentage by
		/// 100.
		/// </summary>
		public readonly FloatProperty ProgressValue = new FloatProperty();
		public readonly FloatProperty LeftSeconds = new FloatProperty();

		public readonly StringProperty DurationText = new StringProperty();
		public readonly StringProperty ProgressText = new StringProperty();
		public readonly StringProperty TechnologyIconUrl = new StringProperty();
		public readonly StringProperty BoostCost = new StringProperty();

		public readonly IntProperty TroopsOrder = new IntProperty();
		public readonly IntProperty OrderIdIndex = new IntProperty(2);
		public readonly IntProperty ResourceKind = new IntProperty(-1);

		/// <summary>
		/// Written from the user's incoming troops count by the unit tracking context and reset to
		/// 0 by StopProgress.
		/// </summary>
		public readonly IntProperty IncomingTroopsCount = new IntProperty();
		public readonly IntProperty BoostKind = new IntProperty((int)BoostKindId.ItemBoost);

		protected ActionProgressContextBase()
		{
		}

		/// <summary>
		/// Example: when an Updatable context finds nothing in progress, TryRefreshData returns
		/// false and the row falls to zero progress and zero time instead of keeping stale values.
		/// </summary>
		protected sealed override void Refresh(UserReadContext user)
		{
            if (TryRefreshData(user))
            {
                RefreshStaticInfo(user);
                RefreshOnNormalized(user);
            }
            else
            {
                StopProgress();
            }
		}

	    /// <summary>
	    /// The default returns true, so contexts built around a fixed object always go on to
	    /// refresh it. The Updatable subclasses override this to pick their object.
	    /// </summary>
	    protected virtual bool TryRefreshData(UserReadContext user)
	    {
	        return true;
	    }

        /// <summary>
        /// Sets progress and left time to zero, clears the incoming troops count and turns off the
        /// normalized refresh. SetRef is the call that turns that refresh back on.
        /// </summary>
        protected void StopProgress()
        {
            SetProgressProperties(0f, TimeSpan.Zero);
            IncomingTroopsCount.Set(0);
            Subscriber.DisableOnNormalized();
        }

	    /// <summary>
	    /// Only clears the row. Subclasses call this before or alongside their own cancel commands.
	    /// </summary>
	    public virtual void OnCancelPressed()
	    {
	        StopProgress();
	    }

		public abstract void OnBoostPressed();
		public abstract void OnActionPanelItemClicked();


		/// <summary>
		/// A null argument leaves its property as it was. Example: progress 75 and a left time of 1
		/// min 30 s give ProgressValue 0.75 and LeftSeconds 90.
		/// </summary>
		protected void SetProgressProperties(float? progress, TimeSpan? leftTime)
		{
			if (progress.HasValue)
				ProgressValue.Set(progress.Value / 100f);

			if (leftTime.HasValue) 
				LeftSeconds.Set((float)leftTime.Value.TotalSeconds);
		}

		/// <summary>
		/// A null left time keeps the previous text rather than clearing it.
		/// </summary>
		protected void SetDurationText(TimeSpan? leftTime)
		{
			if (leftTime.HasValue)
				DurationText.Set(DateFormatHelper.GetDateTimeString(leftTime.Value, DateFormatModes.Full));
		}

		/// <summary>
		/// Does nothing for a null unit. The boost button is shown only for the player's own unit.
		/// A paid instant return, with its gold price in BoostCost, is offered only when that unit
		/// is moving back; every other case falls back to the item boost.
		/// </summary>
		protected void SetBoostProperties(UserReadContext user, Unit unit)
		{
			if(unit==null)
				return;

			BoostVisibility.Set(unit.IsMine);

			if (BoostVisibility && unit.StateMovingBack != null)
			{
				BoostKind.Set((int)BoostKindId.PaidBoost);
				BoostCost.Set(user.Shop.GetInstantUnitReturnPrice(unit).GoldMoney);
			}
			else
			{
				BoostKind.Set((int)BoostKindId.ItemBoost);
			}
		}
	}

    /// <summary>
    /// The ObjectFinder field is marked NotNull, and each concrete constructor assigns it before
    /// any refresh can use it.
    /// </summary>
    public abstract class ActionProgressContextBase<T> : ActionProgressContextBase where T : class, IUpdatable<T>
    {
        [NotNull]
        protected ObjectFinderBase<T> ObjectFinder;
        
        protected ActionProgressContextBase()
        {
        }

        /// <summary>
        /// Turns on the normalized refresh at once for a context built around a known object. The
        /// parameterless constructor leaves this to SetRef.
        /// </summary>
        protected ActionProgressContextBase(UserReadContext user)
        {
            Subscriber.EnableOnNormalized(user);
        }

        /// <summary>
        /// Subclasses call this first and then return on their own null lookup, so a vanished
        /// object only stops progress and touches nothing else.
        /// </summary>
        protected override void RefreshOnNormalized(UserReadContext user)
        {
            var refToModel = ObjectFinder.GetCorrespondingObject(user);
            if (refToModel == null)
            {
                StopProgress();
            }
        }

        /// <summary>
        /// Re-enables the normalized refresh because StopProgress may have disabled it during an
        /// earlier failed refresh.
        /// </summary>
        protected void SetRef([NotNull] T refToModel,[NotNull] UserReadContext user)
        {
            ObjectFinder.SetObject(refToModel);
            Subscriber.EnableOnNormalized(user);
        }

    }

    public class ActionProgressSceneObjectContext : ActionProgressContextBase<SceneObject>
	{
		/// <summary>
		/// Filled by ConstructionHelper.RefreshState on every normalized refresh; it decides
		/// whether the cancel and boost buttons are visible.
		/// </summary>
		private ConstructionHelper.State _state;
		/// <summary>
		/// Set to true while a free boost command runs and back to false when it finishes, is
		/// cancelled or fails. While it is true, OnCancelPressed sends no cancel command.
		/// </summary>
		private bool _isBoostProcessInProgress;

		/// <summary>
		/// Used by the Updatable subclasses, which choose their object later in TryRefreshData.
		/// </summary>
		protected ActionProgressSceneObjectContext()
		{
		    ObjectFinder = new SceneObjectFinder();
		}

        public ActionProgressSceneObjectContext([NotNull] SceneObject refToModel, UserReadContext user) : base(user)
        {
            ObjectFinder = new SceneObjectFinder();
            ObjectFinder.SetObject(refToModel);
        }

        /// <summary>
        /// The id filter means only boosts applied to this object trigger a refresh. If the object
        /// cannot be found, nothing is subscribed. The sealed overrides in the Updatable subclasses
        /// replace this subscription.
        /// </summary>
        protected override void Subscribe(UserReadContext user)
        {
            var refToModel = ObjectFinder.GetCorrespondingObject(user);
            if (refToModel == null)
            {
                return;
            }

            Subscriber.Enable<long>(
                user.Buying.OnBoostApplied, 
                id => id == refToModel.Id);
        }

		protected override void RefreshOnNormalized(UserReadContext user)
		{
            base.RefreshOnNormalized(user);

            var refToModel = ObjectFinder.GetCorrespondingObject(user);
            if (refToModel == null)
            {
                return;
            }

			ConstructionHelper.RefreshState(user, refToModel, out _state);
            CancelVisibility.Set(_state == ConstructionHelper.State.InProgressCancelable);

            // A free boost replaces whatever kind was set earlier; without one the row goes back to
            // its first kind, the item boost.
            if (user.Shop.IsFreeBoosAvailable(refToModel))
				BoostKind.Set((int) BoostKindId.FreeBoost);
            else
				BoostKind.Set((int) BoostKindId.ItemBoost);

			// A building hides the boost button only in the non-cancelable, non-boostable state; a
			// technology always shows it. Other object types keep the previous visibility.
			if (refToModel.Type.BuildingInfo != null)
                BoostVisibility.Set(_state != ConstructionHelper.State.InProgressNonCancelableNonBoostable);
			else if (refToModel.Type.TechnologyInfo != null)
				BoostVisibility.Set(true);

            if (refToModel.ConstructionInfo != null)
				SetDurationText(refToModel.ConstructionInfo.LeftTime);
		}

		/// <summary>
		/// ProgressText reads as "Name (level/max)", with the level taken from
		/// BuildingInfoHelper.GetBuildingLevelWithProgress.
		/// </summary>
		protected override void RefreshStaticInfo(UserReadContext user)
		{
			var so = ObjectFinder.GetCorrespondingObject(user);
            if (so == null)
			{
				return;
			}

			var type = StaticData.GetObjectType(so.TypeId);
			ProgressText.Set(string.Format("{0} ({1}/{2})", type.Name, BuildingInfoHelper.GetBuildingLevelWithProgress(so), so.MaxLevel));
            SetProgressProperties(so.ConstructionInfo.Progress, so.ConstructionInfo.LeftTime);
		}

		/// <summary>
		/// Buildings open the building info form and technologies open the technology info form;
		/// any other object opens nothing.
		/// </summary>
		public sealed override void OnActionPanelItemClicked()
		{
			var so = ObjectFinder.GetCorrespondingObject();
			if (so == null)
				return;

            if (so.IsBuilding)
                AppViewModel.Forms.Open(FormType.BuildingInfoForm, new BuildingInfoContext.State(so));
            else if (so.IsTechnology)
                AppViewModel.Forms.Open(FormType.TechnologyInfoForm, new TechInfoContext.State(so));
		}

		/// <summary>
		/// A free boost is bought directly, as a building speedup or a research speedup depending
		/// on IsBuilding. Every other kind opens the boost popup for the object.
		/// </summary>
		public sealed override void OnBoostPressed()
		{
			var so = ObjectFinder.GetCorrespondingObject();
			if (so == null)
				return;

			var boost = (BoostKindId) BoostKind.Value;
			switch (boost)
			{
				case BoostKindId.FreeBoost:
					new BuyBoostTdrCmd(so.IsBuilding ? BoostTypeId.BuildingSpeedup : BoostTypeId.ResearchSpeedup, so)
						.IfCancelledOrError(lmbd => _isBoostProcessInProgress = false)
						.IfStarting(lmbd => _isBoostProcessInProgress = true)
						.IfFinished(lmbd => _isBoostProcessInProgress = false)
						.Execute();
					break;
				default:
					AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(so));
					break;
			}
		}


		/// <summary>
		/// The base call runs first, so the row is zeroed even when a running free boost stops the
		/// cancel command from being sent. A successful CancelBuyCmd stops progress once more.
		/// </summary>
		public override void OnCancelPressed()
		{
		    base.OnCancelPressed();
                
			if (_isBoostProcessInProgress)
				return;

			var so = ObjectFinder.GetCorrespondingObject();
			if (so == null)
				return;

			new CancelBuyCmd(so)
				.IfOk(lmbd => StopProgress())
				.Execute();
		}
	}

	/// <summary>
	/// Follows the first building returned by GetBuildingInConstructionProgress(false, true). It
	/// refreshes on building finish, add, remove and start events and on worker changes.
	/// </summary>
	public sealed class ActionProgressBuildingUpdatableContext : ActionProgressSceneObjectContext
	{
		public ActionProgressBuildingUpdatableContext()
		{
		}

		protected sealed override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable<SceneObject>(
				user.Sector.OnBuildingFinished
				);

			Subscriber.Enable<SceneObject>(
				user.Sector.OnBuildingsAdded
				);

			Subscriber.Enable<SceneObject>(
				user.Sector.OnBuildingsRemoved);

			Subscriber.Enable<SceneObject>(
                user.Sector.OnBuildingStarted
				);

			Subscriber.Enable(
				user.Workers.OnChanged
				);
		}

		/// <summary>
		/// Reset clears the previous object first, so if no construction is found nothing stays
		/// tracked and Refresh stops progress.
		/// </summary>
		protected sealed override bool TryRefreshData(UserReadContext user)
		{
		    ObjectFinder.Reset();
            var constructions = user.Sector.GetBuildingInConstructionProgress(false, true);
            if (constructions.Length > 0)
		    {
		        SetRef(constructions.First(), user);
                return true;
            }
		    return false;
		}
	}

	/// <summary>
	/// Follows the user's researching technologies and refreshes on technology and worker changes.
	/// </summary>
	public sealed class ActionProgressTechnologyUpdatableContext : ActionProgressSceneObjectContext
	{
		public ActionProgressTechnologyUpdatableContext()
		{
		}

		protected sealed override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable<SceneObject>(
				user.Technologies.OnChanged);

			Subscriber.Enable(
				user.Workers.OnChanged);
		}

		/// <summary>
		/// A null or empty list returns false. Otherwise SetRef is called for every researching
		/// technology in list order.
		/// </summary>
		protected override sealed bool TryRefreshData(UserReadContext user)
		{
		    ObjectFinder.Reset();
            var constructions = user.Technologies.ResearchingTechnologies;
            if (constructions != null && constructions.Count > 0)
            {
                for (var i = 0; i < constructions.Count; i++)
                {
                    SetRef(constructions[i], user);
                }
                return true;
            }
		    return false;
		}
	}

    /// <summary>
    /// Tracks one moving unit. The two constructors differ only in whether the unit is given up
    /// front.
    /// </summary>
    public class ActionProgressTrackingContext : ActionProgressContextBase<Unit>
    {
        public ActionProgressTrackingContext()
        {
            ObjectFinder = new UnitFinder();
        }

        public ActionProgressTrackingContext([NotNull] Unit refToModel, UserReadContext user) 
            : base(user)
        {
            ObjectFinder = new UnitFinder();
            ObjectFinder.SetObject(refToModel);
        }

        /// <summary>
        /// The paid return price is recomputed on every normalized refresh, not just when the
        /// static info is refreshed. Cancel is shown only when all of these hold: the unit is not
        /// moving back, it is moving forward, it can be cancelled plainly or with an item, it
        /// belongs to the current user, and it is not a MissileStrike1 order.
        /// </summary>
        protected sealed override void RefreshOnNormalized(UserReadContext user)
        {
            base.RefreshOnNormalized(user);

            var unit = ObjectFinder.GetCorrespondingObject(user);
            if (unit == null)
            {
                return;
            }

            if (BoostKind.Value == (int)BoostKindId.PaidBoost)
            {
                BoostCost.Set(user.Shop.GetInstantUnitReturnPrice(unit).GoldMoney);
            }

            CancelVisibility.Set(
                unit.StateMovingBack == null 
                && unit.StateMovingForward != null
                && (unit.IsCancelableByItem(user) || unit.IsCancelable) 
                && unit.OwnerUserId == AppModel.UserId
                && (unit.TroopsPayload == null || unit.TroopsPayload.Order != TroopsOrderId.MissileStrike1));
            
            SetDurationText(unit.LeftTime);
        }

        /// <summary>
        /// SetBoostProperties sets BoostKind here, and RefreshOnNormalized reads it right
        /// afterwards to decide whether to update BoostCost; Refresh keeps that order.
        /// </summary>
        protected sealed override void RefreshStaticInfo(UserReadContext user)
        {
            var unit = ObjectFinder.GetCorrespondingObject(user);
            if (unit == null)
            {
                return;
            }

            SetBoostProperties(user, unit);
            SetProgressProperties(unit.Progress, unit.LeftTime);
            IsReturnOrder.Set(unit.IsGoingToMySector);
            OrderIdIndex.Set((int)UnitHelper.GetUnitOrderIdIndex(unit));
            // Units with no troops payload report TroopsOrderId.None.
            TroopsOrder.Set((int)(unit.TroopsPayload != null ? unit.TroopsPayload.Order : TroopsOrderId.None));
            IncomingTroopsCount.Set(user.Units.GetIncomingTroopsCount());
        }

        /// <summary>
        /// Nothing happens once the unit is gone. Before an instant return, gold is checked and any
        /// shortfall is shown in the missing crystals popup.
        /// </summary>
        public override void OnBoostPressed()
        {
            var unit = ObjectFinder.GetCorrespondingObject();
            if (unit == null)
                return;
            var boostKind = (BoostKindId)BoostKind.Value;
            switch (boostKind)
            {
                case BoostKindId.PaidBoost:
                    // Reads a fresh user context, scoped by the using block, just for the price
                    // and resource check.
                    using (var userContext = AppModel.ReadUser())
                    {
                        var price = userContext.Shop.GetInstantUnitReturnPrice(unit);
                        if (!userContext.Resources.IsEnough(price))
                        {
                            // The amount shown as missing is the price minus the user's raw
                            // resources; the return command is not sent.
                            AppViewModel.Dialogs.ShowMissingCrystalsPopup(Resources.Substract(price, userContext.Resources.Raw));
                            return;
                        }
                    }

                    new UnitReturnInstantlyCmd(unit).Execute();
                    break;
                default:
                    AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(unit));
                    break;
            }
        }

        /// <summary>
        /// Own units open the moving troops form with the state built below. Other players' units
        /// open the command center on the foreign troops sub-tab, and that state is not used. A
        /// unit with no payload is given the order TroopsOrderId.All.
        /// </summary>
        public sealed override void OnActionPanelItemClicked()
        {
            var unit = ObjectFinder.GetCorrespondingObject();
            if (unit == null)
                return;

            var state = new MovingTroopsContext.State()
            {
                OwnerId = unit.OwnerUserId,
                TargetId = unit.TargetUserId,
                UnitId = unit.UnitId,
                OrderId = unit.TroopsPayload != null ? unit.TroopsPayload.Order : TroopsOrderId.All,
                MapObjectType = unit.TargetTypeId,
                IsShadow = unit.TroopsPayload != null && unit.TroopsPayload.IsShadow,
                OwnerMapPos = MapPos.Clone(unit.OwnerMapPos),
            };

            if (unit.OwnerUserId == AppModel.UserId)
                AppViewModel.Forms.Open(FormType.MovingTroopsForm, state);
            else
                AppViewModel.Forms.Open(FormType.CommandCenterForm,
                    new CommandCenterContext.State()
                    {
                        TabToOpen = CommandCenterContext.Tab.MovingUnits,
                        SubTabIdx = CommandCenterContext.SubTab.ForeignTroops
                    });
        }

        /// <summary>
        /// Nothing happens once the unit is gone. With the item path, the panel is reset and
        /// the command is sent only after the player confirms. Without it, both happen at once.
        /// </summary>
        public sealed override void OnCancelPressed()
        {
            using (var user = AppModel.ReadUser())
            {
                var unit = ObjectFinder.GetCorrespondingObject(user);
                if (unit == null)
                    return;

                // The army callback item id is looked up before the dialog opens, and the lambda
                // captures it together with the unit.
                if (unit.IsCancelableByItem(user))
                {
                    var itemId = user.Items.GetAnyItemIdOfKind(ItemKindId.AnyTimeArmyCallback);

                    AppViewModel.Dialogs.OpenMessageBox(
                        Localizer.Instance.Localize("forms-alert_troopsOrderCancel"),
                        DialogResult.Yes | DialogResult.No,
                        true,
                        result =>
                        {
                            if (result == DialogResult.Yes)
                            {
                                // base here means ActionProgressContextBase.OnCancelPressed, which
                                // only calls StopProgress.
                                base.OnCancelPressed();
                                new UnitCancelCmd(unit, itemId).Execute();
                            }
                        },
                        null,
                        true
                    );
                }
                else
                {
                    base.OnCancelPressed();
                    new UnitCancelCmd(unit).Execute();
                }
            }
        }
    }

    /// <summary>
    /// Always follows the moving troops unit that arrives soonest, and refreshes on unit state
    /// changes and removals.
    /// </summary>
    public sealed class ActionProgressTrackingUpdatableContext : ActionProgressTrackingContext
    {
        public ActionProgressTrackingUpdatableContext()
            : base()
        {
        }

        protected sealed override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable<Unit>(user.Units.OnUnitStateChanged);
            Subscriber.Enable<Unit>(user.Units.OnUnitRemoved);
        }

        protected sealed override bool TryRefreshData(UserReadContext user)
        {
            ObjectFinder.Reset();
            
            // The list is sorted by arrival time, so First() is the soonest arrival.
            var troopsUnits = user.Units.GetMovingUnitsSortedByArrivalTime(UnitFilterTypeId.Troops);

            if (troopsUnits.Count > 0)
            {
                SetRef(troopsUnits.First(), user);
                return true;
            }
            return false;
        }
	}

	public class ActionProgressTroopsOrderContext : ActionProgressContextBase<TroopsOrder>
	{
	    /// <summary>
	    /// Set only by the constructor that takes an order; the parameterless constructor leaves it
	    /// at 0.
	    /// </summary>
	    private readonly int _orderTypeId;

        public ActionProgressTroopsOrderContext()
        {
            ObjectFinder = new TroopsOrderFinder();
        }

        public ActionProgressTroopsOrderContext([NotNull] TroopsOrder refToModel, UserReadContext user) 
            : base(user)
        {
            ObjectFinder = new TroopsOrderFinder();
            ObjectFinder.SetObject(refToModel);
            _orderTypeId = refToModel.TypeId;
        }

        /// <summary>
        /// An order that has left the in-progress state stops the row, even if it can still be
        /// found.
        /// </summary>
        protected sealed override void RefreshOnNormalized(UserReadContext user)
        {
            base.RefreshOnNormalized(user);

            var refToModel = ObjectFinder.GetCorrespondingObject(user);
            if (refToModel == null)
            {
                return;
            }

            if (!refToModel.IsInProgress)
            {
                StopProgress();
                return;
            }

            if (refToModel.ConstructionInfo != null)
            {
                SetDurationText(refToModel.ConstructionInfo.LeftTime);
            }
        }

        /// <summary>
        /// The troops and order subscriptions are made unconditionally. The boost subscription,
        /// filtered to this order's id, is added only when the order can be found.
        /// </summary>
        protected sealed override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable<Troops>(user.Troops.OnTroopsChanged);
            Subscriber.Enable<TroopsOrder>(user.Troops.Factory.OnTroopsOrderChanged);

            var so = ObjectFinder.GetCorrespondingObject(user);
            if (so == null)
            {
                return;
            }

            Subscriber.Enable<long>(
                user.Buying.OnBoostApplied,
                id => id == so.Id);
        }

        /// <summary>
        /// Only the first order in its queue type's queue shows boost, duration and foreground.
        /// Example: TotalCount 10 and PendingCount 4 give 10 - 4 + 1 = 7, so the text reads "Name
        /// (7/10)".
        /// </summary>
        protected sealed override void RefreshStaticInfo(UserReadContext user)
        {
            var order = ObjectFinder.GetCorrespondingObject(user);
            if (order == null)
            {
                return;
            }

            var orderType = StaticData.GetObjectType(order.TypeId);

            if (order.ConstructionInfo != null)
            {
                SetProgressProperties(order.ConstructionInfo.Progress, order.ConstructionInfo.LeftTime);
            }

            if (orderType != null && orderType.TroopsInfo != null)
            {
                var firstOrder = user.Troops.Factory.GetFirstOrder(order.TroopsQueueType);
                BoostVisibility.Set(firstOrder != null && firstOrder.Id == order.Id);

                DurationTextVisibility.Set(BoostVisibility);
                ForegroundVisibility.Set(BoostVisibility);

                ProgressText.Set(
                    string.Format("{0} ({1}/{2})", orderType.Name,
                        order.TotalCount - order.PendingCount + 1, order.TotalCount));
            }
        }

        /// <summary>
        /// Troops orders have no free or paid path here; the boost popup always opens.
        /// </summary>
        public sealed override void OnBoostPressed()
		{
			var to = ObjectFinder.GetCorrespondingObject();
			if (to == null)
				return;

			AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(to));
		}

		/// <summary>
		/// Opens the unit shop on its queue tab, whichever order is tracked.
		/// </summary>
		public sealed override void OnActionPanelItemClicked()
		{
            var order = ObjectFinder.GetCorrespondingObject();
            if (order == null)
            {
                return;
            }

			AppViewModel.Forms.Open(
			    FormType.UnitShopForm,
			    new UnitShopContext.State
			    {
			        TabToOpen = UnitShopContext.Tab.Queue
			    });
		}
	}

	/// <summary>
	/// Follows the first order returned by GetOrdersInProgress.
	/// </summary>
	public sealed class ActionProgressTroopsOrderUpdatableContext : ActionProgressTroopsOrderContext
	{
		public ActionProgressTroopsOrderUpdatableContext()
		{
		}

		protected override sealed bool TryRefreshData(UserReadContext user)
		{
		    ObjectFinder.Reset();
			var ordersInProgress = user.Troops.Factory.GetOrdersInProgress();
			if (ordersInProgress.Length > 0)
			{
			    SetRef(ordersInProgress.First(), user);
			    return true;
			}
            return false;
		}
	}
}
