/*
 * Sends "CancelUnit" for one of the user's units, with an optional item that allows canceling
 * outside the normal window. Validate checks the unit in the read context, PreEdit sets Canceling
 * on its forward movement and enqueues a state change, Edit records stats, spends the item and
 * unloads and removes troop units, and Undo clears the flag again. PreEdit, Edit and Undo act on
 * the unit instance passed to the constructor.
 */
using System.Linq;
using Json;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Units
{
	public class UnitCancelCmd : UserEditCmd<UnitCancelCmd.Input, Void>
	{
		readonly Unit _unit;

		public UnitCancelCmd(Unit unit, int? itemId = null)
		{
			EventCategory = EventCategory.Units;
			_unit = unit;

			Init("CancelUnit", new Input
			{
				UnitId = unit.UnitId,
				ItemId = itemId
			});
		}

		protected override void Validate(UserReadContext user, Input input)
		{
			
			// SingleOrDefault throws if more than one unit matches the id and owner.
			var unit = user.Units.Get().SingleOrDefault(u => u.UnitId == input.UnitId && u.OwnerUserId == user.Id);
			if (unit == null) throw new ClientLogicException(ErrorCode.Generic_ObjectNotFound, "Unit not found");
			// Rejects the unit only when it carries both a trading payload and a trading offer
			// payload.
			if (unit.TradingPayload != null && unit.TradingOfferPayload != null) throw new ClientLogicException(ErrorCode.Cancel_CouldNotCancelTradingOfferUnit, "Could not cancel trading offer unit");
			if (unit.StateMovingForward == null) throw new ClientLogicException(ErrorCode.Cancel_CouldCancelMovingForwardUnitOnly, "Could cancel moving forward unit only");
			if (unit.StateMovingForward.Canceling) throw new ClientLogicException(ErrorCode.Cancel_CancelAlreadyInProgress, "Cancelation is already in progress");
			// With an item, the one-minute and ten-second time checks of IsCancelable are skipped.
			if (input.ItemId == null && !unit.IsCancelable) throw new ClientLogicException(ErrorCode.Cancel_CancellationPeriodIsOver, "Cancelation period is over");
		}

		protected override void PreEdit(UserEditContext user, Input input)
		{
			_unit.StateMovingForward.Canceling = true;
			user.Units.OnUnitStateChanged.Enqueue(_unit);
		}

		protected override void Edit(UserEditContext user, Input input, Void output)
		{
			// Reinforcement cancel stats are recorded only for reinforcements aimed at a village
			// whose target id is not negative.
			if (_unit.TargetTypeId != MapObjectTypeId.RaidLocation && _unit.TroopsPayload != null 
				&& _unit.TroopsPayload.Order == TroopsOrderId.Reinforcement 
				&& _unit.TargetTypeId == MapObjectTypeId.Village && !_unit.TargetIsLocation)
			{
				user.Stats.ReinforcementCanceled(_unit.TroopsPayload.Troops);
			}
			if (_unit.TradingPayload != null)
				user.Stats.CaravanCanceled();

			if (input.ItemId != null)
				user.Items.RemoveItem(input.ItemId.Value, 1);

			if (_unit.StateMovingForward != null && _unit.StateMovingForward.Canceling && _unit.TroopsPayload != null)
			{
				// Troops go to the bunker when the user has the UnitReturnAutoHide effect, unless
				// the order already was Bunker.
				bool reinforcementCancelByGeneral = 
						_unit.TroopsPayload.Order != TroopsOrderId.Bunker &&
						user.Items.HasEffect(Items.Data.ItemEffectTypeId.UnitReturnAutoHide);
				if (reinforcementCancelByGeneral)
					user.Units.UnloadToBunker(_unit);
				else
					user.Units.Unload(_unit);
				// Only units with a troops payload are unloaded and removed here; trading units
				// stay in the list.
				user.Units.Remove(_unit);
			}

			EditOnFullUserRefresh(user, input, output);
		}

		protected override void EditOnFullUserRefresh(UserEditContext user, Input input, Void output)
		{
		}

		protected override bool Undo(UserEditContext user, Input input)
		{
			// Requires StateMovingForward to be non-null and resets the flag that PreEdit set.
			_unit.StateMovingForward.Canceling = false;
			user.Units.OnUnitStateChanged.Enqueue(_unit);
			return false;
		}

		public class Input
		{
			[Json.Json("i")]
			public long UnitId;

			/// <summary>
			/// Null means a normal cancel within the time window.
			/// </summary>
			[Json.Json(".t")]
			public int? ItemId;
		}
	}
}
