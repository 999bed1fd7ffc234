/*
 * Tracks one unit's travel progress, remaining time and cancel and boost buttons for a list row.
 * Set hands the unit to a UnitFinder and does a first fill; Refresh and RefreshOnNormalized look
 * the unit up again through the finder and stop quietly once it is gone. RefreshOnNormalized
 * updates the remaining-time text and buttons, and when no time is left it does one final update
 * and turns off the normalized subscription. Set never calls SetButtonsVisibility, so button
 * properties keep their defaults until the first refresh.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.ViewModel.Base.Forms.Common;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.CommandCenter.MovingUnits
{
	public class UnitMoveProgressContext : RefreshableContext
	{
		private readonly UnitFinder _unitFinder = new UnitFinder();
		private Resources _boostCost;

		public readonly Property<bool> CancelVisibility = new Property<bool>();
		public readonly Property<bool> BoostVisibility = new Property<bool>();

		public readonly Property<bool> ForegroundVisibility = new Property<bool>();
		public readonly FloatProperty ProgressValue = new FloatProperty();
		public readonly StringProperty DurationText = new StringProperty();

		public readonly StringProperty BoostPrice = new StringProperty();
		public readonly StringProperty BoostCost = new StringProperty();

		public readonly BoolProperty IsReturnOrder = new BoolProperty();
		public readonly BoolProperty ProgressIsEmpty = new BoolProperty();
		public readonly BoolProperty IsCancelable = new BoolProperty();
		public readonly FloatProperty LeftSeconds = new FloatProperty();

		public void Set(Unit unit, UserReadContext user)
		{
			_unitFinder.SetObject(unit);
			ForegroundVisibility.Set(true);
			ProgressIsEmpty.Set(false);
			UpdateState(unit);
			SimpleUpdate(unit);
			UpdateReturnState(unit);
		}


		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.EnableOnNormalized(user);
			Subscriber.Enable(user.Buying.OnBuyingUpdated);
		}

		protected override void Refresh(UserReadContext user)
		{
			var unit = _unitFinder.GetCorrespondingObject(user);
			if (unit == null)
			{
				return;
			}

			UpdateState(unit);
			SetButtonsVisibility(user, unit);
			UpdateReturnState(unit);
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			var unit = _unitFinder.GetCorrespondingObject(user);
			if (unit == null)
			{
				return;
			}

			// While arrival or departure back is pending nothing is updated, so the row keeps its
			// last values.
			if (unit.StatePendingArrival != null || unit.StatePendingDepartureBack != null) return;

			// An unknown, zero or negative LeftTime takes the final branch and stops normalized
			// updates; 90 seconds left updates only the text, buttons and return flag.
			if (!unit.LeftTime.HasValue || unit.LeftTime.Value <= TimeSpan.Zero)
			{
				UpdateState(unit);
				SimpleUpdate(unit);
				Subscriber.DisableOnNormalized();
				UpdateReturnState(unit);
			}
			else
			{
				SimpleUpdate(unit);
				SetButtonsVisibility(user, unit);
				UpdateReturnState(unit);
			}
		}

		private void UpdateReturnState(Unit unit)
		{
			// Same expression as MovingUnitItemContext uses for its IsReturnOrder.
			IsReturnOrder.Set( unit.StateMovingBack != null && (unit.TargetUserId == 0 || unit.OwnerUserId == AppModel.UserId) || unit.OwnerUserId != AppModel.UserId);
		}

		private void SimpleUpdate(Unit unit)
		{
			var isMovingState = unit.StateMovingBack != null || unit.StateMovingForward != null;
			// DurationText changes only while moving with a known time; otherwise the previous
			// text stays.
			if (unit.LeftTime != null && isMovingState)
			{
				DurationText.Set(DateFormatHelper.GetDateTimeString(unit.LeftTime.Value, DateFormatModes.Full, false));
			}

			// Anything within one second either side of zero counts as empty: -0.5 s gives true,
			// 1.5 s gives false.
			ProgressIsEmpty.Set((unit.LeftTime != null && (Math.Abs(unit.LeftTime.Value.TotalSeconds) <= 1)));
			ForegroundVisibility.Set(isMovingState);
		}

		private void SetButtonsVisibility(UserReadContext user, Unit unit)
		{
			// The instant return price is fetched only for units moving back from a non-zero
			// target; otherwise _boostCost and BoostPrice keep their last values.
			if (unit.StateMovingBack != null && unit.TargetUserId != 0)
			{
				_boostCost = user.Shop.GetInstantUnitReturnPrice(unit);
				BoostPrice.Set(_boostCost.GoldMoney);
			}
			// MissileStrike1 is never cancelable; other orders are when cancelable outright or
			// through an item.
			IsCancelable.Set(unit.TroopsPayload.Order != TroopsOrderId.MissileStrike1 && (unit.IsCancelableByItem(user) || unit.IsCancelable));
			// Cancel shows only for the current user's own units still moving forward.
			CancelVisibility.Set(unit.StateMovingBack == null && unit.StateMovingForward != null && unit.OwnerUserId == AppModel.UserId);
			// Boost is hidden for trading units and for units whose target id is 0 or the current
			// user.
			BoostVisibility.Set(unit.TargetUserId != 0 && unit.TradingPayload == null && unit.TargetUserId != AppModel.UserId);
		}

		private void UpdateState(Unit unit)
		{
			if (unit.Progress != null)
			{
				// Progress is a percentage, so 75 becomes 0.75.
				ProgressValue.Set(unit.Progress.Value / 100f);
			}

			var timeSpan = unit.LeftTime;
			var state = UnitHelper.GetUnitState(unit);
			// This is true for every state other than the two pending ones. During those,
			// LeftSeconds is not updated.
			var isNotPending = !(state == UnitHelper.UnitState.UnitStatePendingArrival || state == UnitHelper.UnitState.UnitStatePendingDepartureBack);
			if (timeSpan != null && isNotPending)
			{
				LeftSeconds.Set((float)timeSpan.Value.TotalSeconds);
			}
		}

		public void OnCancelClick()
		{
			var unit = _unitFinder.GetCorrespondingObject();
			if (unit == null)
			{
				return;
			}

			bool isCancelableByItem;
			int? itemId;
			// The item check and the callback item id are read in one user scope; the dialog
			// callback later uses these captured values.
			using (var user = AppModel.ReadUserOrUseCurrent())
			{
				isCancelableByItem = unit.IsCancelableByItem(user);
				itemId = user.Items.GetAnyItemIdOfKind(ItemKindId.AnyTimeArmyCallback);
			}

			// When an item could cancel the unit, the user confirms first and the item id goes
			// with the command; otherwise the cancel is sent directly without an item.
			if (isCancelableByItem)
			{
				AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-alert_troopsOrderCancel"), DialogResult.Yes | DialogResult.No, true, result =>
				{
					if (result != DialogResult.Yes)
					{
						return;
					}

					new UnitCancelCmd(unit, itemId).Execute();
				}, skipSingleButton: true);
			}
			else
			{
				new UnitCancelCmd(unit).Execute();
			}
		}

		public void OnBoostClick()
		{
			var unit = _unitFinder.GetCorrespondingObject();
			if (unit == null)
			{
				return;
			}

			AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(unit));
		}
	}
}
