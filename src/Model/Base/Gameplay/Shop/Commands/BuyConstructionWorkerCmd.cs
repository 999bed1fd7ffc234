/*
 * Buys one more construction worker. PreEdit charges the next worker price locally and raises the
 * count, Edit squares the charge with the reported price, and Undo returns the stored price and
 * lowers the count.
 */
namespace Assets.Model.Base.Gameplay.Shop.Commands
{
	using Base.Common.Analytics;
	using Base.Common.Errors;
	using Base.Gameplay.Common;
	using Base.Gameplay.Static;
	using Base.Network.GameServer;
	using Json;

	public class BuyConstructionWorkerCmd : UserEditCmd<BuyConstructionWorkerCmd.Output>
	{
		public class Output
		{
			[Json("r")]
			public Resources Price;
		}

		/// <summary>
		/// Price charged in PreEdit; Edit and Undo both work from this same value.
		/// </summary>
		private Resources _price;

		public BuyConstructionWorkerCmd()
		{
			EventCategory = EventCategory.Shop;
			Init("BuyConstructionWorker");
		}

		protected override void PreEdit(UserEditContext user)
		{
			// The price depends on how many workers are owned now, so it is read before the count
			// is raised.
			_price = StaticData.Current.ConstructionData.GetWorkerNextPrice(user.ConstructionData.ConstructionWorkersCount);
			if (!user.Resources.IsEnough(_price))
			{
				throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "not enought resources");
			}
			user.Resources.Substract(_price);
			user.ConstructionData.ConstructionWorkersCount++;
			user.Workers.Update();
		}

		protected override void Edit(UserEditContext user, Output output)
		{
			// Refunds the difference between the local and the server price. For example, 100
			// charged and 90 reported gives 10 back. The static price itself stays as it is.
			if (_price.NotEquals(output.Price))
			{
				user.Resources.Add(_price.Clone().Substract(output.Price));
			}
		}

		protected override bool Undo(UserEditContext user)
		{
			user.Resources.Add(_price);
			user.ConstructionData.ConstructionWorkersCount--;
			user.Workers.Update();
			return false;
		}
	}
}
