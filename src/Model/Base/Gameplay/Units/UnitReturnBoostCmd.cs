/*
 * Spends a boost item to change the arrival time of one of the user's units that is moving back.
 * Validate finds the unit, stores it in a UnitFinder, resolves the item type and checks that it
 * has boost data and that the user owns it. Edit removes the item, finds the matching unit in the
 * edit context, sets its arrival time from the command output and enqueues a state change and a
 * notification. The local arrival time changes only in Edit, from the returned time.
 */
using System.Linq;
using Json;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using System;

namespace Assets.Model.Base.Gameplay.Units
{
	public class UnitReturnBoostCmd : UserEditCmd<UnitReturnBoostCmd.Input, UnitReturnBoostCmd.Output>
	{
		/// <summary>
		/// Set in Validate and read in Edit; it is null until Validate has run.
		/// </summary>
		ItemType _item;

		UnitFinder _unitFinder = new UnitFinder();

		public UnitReturnBoostCmd(Unit unit, int itemId)
		{
			EventCategory = EventCategory.Shop;
			var input = new Input { ItemId = itemId };
			using (AppModel.ReadUserOrUseCurrent())
			{
				input.UnitId = unit.UnitId;
			}
			Init("UnitReturnBoost", input);
		}

		protected override void Validate(UserReadContext user, Input input)
		{
			var unit = user.Units.Get().SingleOrDefault(u => u.UnitId == input.UnitId && u.StateMovingBack != null && u.OwnerUserId == user.Id);
			if (unit == null)
				throw new ClientLogicException(ErrorCode.Unit_UnitNotFound, "Unit not found or not moving back");
			// Stored so that Edit can look up the matching unit in the edit context instead of
			// reusing the instance from the read context.
			_unitFinder.SetObject(unit);

			_item = StaticData.Current.ItemsData.GetItemType(input.ItemId);

			if (_item == null)
				throw new ClientLogicException(ErrorCode.BlackMarket_CannotFindItem, "Invalid item type");

			if (_item.BoostData == null)
				throw new ClientLogicException(ErrorCode.BlackMarket_CannotActivateBoughtItem, "The item is not boost item");

			if (!user.Items.HasItem(input.ItemId))
				throw new ClientLogicException(ErrorCode.BlackMarket_CannotFindBoughtItem, "There is no item with such id");
		}

		protected override void Edit(UserEditContext user, Input input, Output output)
		{
			// The item is removed before the unit lookup, so it is used up even when no matching
			// unit is found.
			user.Items.RemoveItem(_item.Id, 1);

			var unit = _unitFinder.GetCorrespondingObject(user);
			if (unit == null) return;
			// The new arrival time is taken entirely from the output; no local estimate is applied
			// first.
			unit.StateMovingBack.ArrivalTime = output.ArrivalTime;
			user.Units.OnUnitStateChanged.Enqueue(unit);

			if (_item != null)
				AppModel.Notifications.PushLocalizedNotification(_item.GraphicsInfo.ActivationMessage.Value, NotificationGroupId.ItemsUse);
		}

		public class Input
		{
			[Json.Json("i")]
			public long UnitId;
			[Json.Json("b")]
			public int ItemId;
		}

		public class Output
		{
			[Json.Json("a")]
			public DateTime ArrivalTime;
		}
	}
}
