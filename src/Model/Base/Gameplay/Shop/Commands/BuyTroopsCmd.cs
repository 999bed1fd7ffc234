/*
 * Orders a batch of troops. Validate computes each cost for the whole batch and stores it in
 * fields: resources and construction items scaled by the count, plus any troops the type consumes,
 * which may come from the troops store and a bunker unit together. PreEdit charges those costs
 * and, unless the type builds instantly, queues a factory order. Edit finishes the instant case or
 * times the queued order, and Undo returns everything taken.
 */
namespace Assets.Model.Base.Gameplay.Shop.Commands
{
	using System.Collections.Generic;
	using Base.Common.Errors;
	using Base.Gameplay.Common;
	using Base.Gameplay.Common.SceneObjects;
	using Base.Gameplay.Common.SceneObjects.Info;
	using Base.Gameplay.Common.SceneObjectTypes.Info;
	using Base.Gameplay.Items.Data;
	using Base.Gameplay.Troops;

	public class BuyTroopsCmd : BuyCmd
	{
		private Resources _price;
		/// <summary>
		/// Set by AddOrder when this order became the first in its queue; only then does Edit write
		/// the finish time.
		/// </summary>
		private bool _firstOrderAdded;
		private List<ItemObject> _itemsPrice;
		private Base.Gameplay.Troops.Troops _troopsPrice;
		/// <summary>
		/// The part of the consumed troops taken from the bunker unit rather than from the troops
		/// store.
		/// </summary>
		private Base.Gameplay.Troops.Troops _troopsFromBunker;
		private bool _instantBuild;

		public BuyTroopsCmd(SceneObject sceneObject)
		{
			if (!sceneObject.IsTroops)
			{
				throw new System.ArgumentException("!IsTroops");
			}
			Init("Buy", new Input { SceneObject = sceneObject });
		}

		protected override void Validate(UserReadContext user, Input input)
		{
			base.Validate(user, input);

			SceneObject o = input.SceneObject;
			_price = user.Shop.GetPrice(o.Type, o.Level + 1);
			// The per-unit price is multiplied by the count: 10 per unit and a count of 5 charges
			// 50.
			_price.Scale(o.TroopsInfo.Count);
			if (!user.Resources.IsEnough(_price))
			{
				throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "not enought resources");
			}

			// Items are priced at level 1 and multiplied by the count in place, so the stored list
			// holds the batch total.
			_itemsPrice = user.Shop.GetConstructionItemsPrice(o.Type, 1);
			if (_itemsPrice != null) 
			{
				foreach (ItemObject item in _itemsPrice) 
					item.Count *= (int)o.TroopsInfo.Count;

				foreach (ItemObject item in _itemsPrice) 
					if (user.Items.GetItemsCount(item.Id) < item.Count) 
						throw new ClientLogicException(
							ErrorCode.Generic_NotEnoughResources,
							"Not enough construction items"
							);
			}

			SaleableTypeInfo saleableInfo = o.Type.SaleableInfo;
			Base.Gameplay.Troops.Troops troopsRequired = saleableInfo.RequiredTroops(1);
			if (o.Type.SaleableInfo.RequiredTroops(1) != null)
			{
				_troopsPrice = new Base.Gameplay.Troops.Troops();
				foreach (var pair in troopsRequired.CountByType)
				{
					_troopsPrice.CountByType[pair.Key] = pair.Value * o.TroopsInfo.Count;
				}

				foreach (var pair in _troopsPrice.CountByType)
				{
					// Available troops include those held in the bunker unit, if there is one: 7
					// in store plus 3 in the bunker covers a need of 10.
					var count = user.Troops.Get().Get((TroopsTypeId)pair.Key);
					var bunker = user.Units.FindInBunkerUnit();
					if (bunker != null)
					{
						count += bunker.TroopsPayload.Troops.Get((TroopsTypeId)pair.Key);
					}
					if (count < pair.Value)
					{
						throw new ClientLogicException(ErrorCode.Generic_TroopsWrongCount, "Not enough troops");
					}
				}
			}

			input.ObjectPrice = _price;

			// Types whose first level takes under one second skip the factory queue and are added
			// as built troops in Edit.
			_instantBuild = input.SceneObject.Type.SaleableInfo.LevelInfos[ 0 ].ConstructionSeconds < 1;
		}

		protected override void PreEdit(UserEditContext user, Input input)
		{
			SceneObject o = input.SceneObject;
			user.Resources.Substract(_price);
			if (_itemsPrice != null)
				user.Items.RemoveItems(_itemsPrice);

			if (_troopsPrice != null)
			{
				// RemoveAsManyAsPossible takes what it can from the store and returns the rest,
				// which then comes from the bunker; with 7 in store and 10 needed, 3 come from the
				// bunker.
				_troopsFromBunker = user.Troops.Get().RemoveAsManyAsPossible(_troopsPrice);
				if (!_troopsFromBunker.IsEmpty)
				{
					var unit = user.Units.FindInBunkerUnit();
					if (unit == null)
					{
						throw new ClientLogicException(ErrorCode.Generic_TroopsWrongCount, "Not enough troops");
					}
					unit.TroopsPayload.Troops.RemoveTroops(_troopsFromBunker);
				}
			}

			if (!_instantBuild)
			{
				user.Troops.Factory.AddOrder(user, o.Type, o.TroopsInfo.Count, user.Normalization.Time, out _firstOrderAdded);
			}
		}

		protected override void Edit(UserEditContext user, Input input, Output output)
		{
			SceneObject o = input.SceneObject;
			TroopsQueueTypeId tqType = o.Type.TroopsInfo.TroopsQueueType;
			TroopsOrder firstOrder = user.Troops.Factory.GetFirstOrder(tqType);

			// Adds back the local price minus the reported one when they differ.
			if (_price.NotEquals(output.Price))
			{
				user.Resources.Add(_price.Substract(output.Price));
			}

			if ( _instantBuild )
			{
				user.Troops.Factory.AddBuiltTroops( user , input.SceneObject.Type , input.SceneObject.TroopsInfo.Count );
			}
			else
			{
				if ( _firstOrderAdded )
				{
					firstOrder.ConstructionInfo.ConstructionFinishTime = output.FinishTime;
				}
				user.Troops.Factory.RefreshTroopsFinishedNtf( tqType );
			}
		}

		protected override bool Undo(UserEditContext user, Input input)
		{
			SceneObject o = input.SceneObject;
			if (!_instantBuild)
			{
				user.Troops.Factory.RemoveOrder(o.Type, o.TroopsInfo.Count);
			}
			user.Resources.Add(_price);
			if (_itemsPrice != null)
				user.Items.AddItems(_itemsPrice);

			if (_troopsPrice != null)
			{
				if (!_troopsFromBunker.IsEmpty)
				{
					// Returns the store's share, which is the full price minus the bunker part, to
					// the store, and the bunker part to the bunker unit; with 10 and 3, that is 7
					// and 3.
					user.Troops.Get().AddTroops(Base.Gameplay.Troops.Troops.RemoveTroops(_troopsPrice, _troopsFromBunker));
					var unit = user.Units.FindInBunkerUnit();
					if (unit != null)
					{
						unit.TroopsPayload.Troops.AddTroops(_troopsFromBunker);
					}
				}
				else
				{
					user.Troops.Get().AddTroops(_troopsPrice);
				}
			}
			return false;
		}
	}
}
