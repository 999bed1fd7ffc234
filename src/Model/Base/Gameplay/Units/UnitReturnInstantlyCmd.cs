using System;
using System.Linq;
using Json;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Units
{
	/// <summary>
	/// Pays resources to bring a unit that is moving back home at once. Validate finds the unit and
	/// prices the return through the shop. PreEdit subtracts that price, saves the old arrival time
	/// and sets arrival to user.Normalization.Time. Edit reconciles with the price and arrival time
	/// in the output, and Undo refunds the price and restores the saved time.
	/// </summary>
	public class UnitReturnInstantlyCmd : UserEditCmd<UnitReturnInstantlyCmd.Input, UnitReturnInstantlyCmd.Output>
	{
		/// <summary>
		/// Local price estimate from Validate; later steps charge, adjust or refund against it.
		/// </summary>
		Resources _price;

		/// <summary>
		/// Saved in PreEdit only when the unit is still moving back; Undo restores it.
		/// </summary>
		DateTime _prevArrivalTime;

		UnitFinder _unitFinder = new UnitFinder();

		public UnitReturnInstantlyCmd(Unit unit)
		{
			EventCategory = EventCategory.Units;
			using (AppModel.ReadUser())
			{
				Init("UnitReturnInstantly", new Input
				{
					UnitId = unit.UnitId,
				});
			}
		}

		protected override void Validate(UserReadContext user, Input input)
		{
			var unit = user.Units.Get().SingleOrDefault(u => u.UnitId == input.UnitId && u.StateMovingBack != null && u.OwnerUserId == user.Id);
			if (unit == null)
			{
				throw new ClientLogicException(ErrorCode.Unit_UnitNotFound, "Unit not found or not moving back");
			}
			_unitFinder.SetObject(unit);
			_price = user.Shop.GetInstantUnitReturnPrice(unit);
			if (!user.Resources.IsEnough(_price))
			{
				throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enough resources to return unit");
			}
		}

		protected override void PreEdit(UserEditContext user, Input input)
		{
			var unit = _unitFinder.GetCorrespondingObject(user);
			if (unit == null) return;
			// The charge is made only when the corresponding unit is found.
			user.Resources.Substract(_price);
			if (unit.StateMovingBack != null)
			{
				_prevArrivalTime = unit.StateMovingBack.ArrivalTime;
				unit.StateMovingBack.ArrivalTime = user.Normalization.Time;
				user.Units.OnUnitStateChanged.Enqueue(unit);
			}
		}

		protected override void Edit(UserEditContext user, Input input, Output output)
		{
			var unit = _unitFinder.GetCorrespondingObject(user);
			if (unit == null) return;
			// The difference is added back when the output price differs from the estimate: an
			// estimate of 100 against an output price of 80 returns 20.
			if (_price.NotEquals(output.Price)) user.Resources.Add(_price.Substract(output.Price));
			if (unit.StateMovingBack != null)
			{
				unit.StateMovingBack.ArrivalTime = output.ArrivalTime;
				user.Units.OnUnitStateChanged.Enqueue(unit);
			}
		}

		protected override bool Undo(UserEditContext user, Input input)
		{
			var unit = _unitFinder.GetCorrespondingObject(user);
			if (unit == null) return false;
			// The full estimated price is refunded, but only when the unit can still be found.
			user.Resources.Add(_price);
			if (unit.StateMovingBack != null)
			{
				unit.StateMovingBack.ArrivalTime = _prevArrivalTime;
				user.Units.OnUnitStateChanged.Enqueue(unit);
			}
			return false;
		}

		public class Input
		{
			[Json.Json("i")]
			public long UnitId;
		}

		public class Output
		{
			[Json.Json("p")]
			public Resources Price;

			[Json.Json("a")]
			public DateTime ArrivalTime;
		}
	}
}
