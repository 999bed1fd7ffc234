/*
 * Read-only access to a player's black market data plus gold pricing of resources. The constructor
 * takes game, common and construction data once; counter getters return 0 while BlackMarketData is
 * absent, and item counts are the lengths of the bought-id lists, 0 when null. GetResourcesPrice
 * converts each resource amount to whole gold using the static per-gold rates and sums them.
 */
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket {
public abstract class BlackMarketWrapperReadOnly {
	protected readonly UserGameData GameData;
	protected readonly UserCommonData CommonData;
	protected readonly ConstructionData ConstructionData;

	protected readonly UserWrapper User;

	protected BlackMarketWrapperReadOnly(User user, UserWrapper wrapper) {
		GameData = user.GameData.MustBeUpdatable();
		CommonData = user.GameData.CommonData.MustBeUpdatable();
		ConstructionData = user.GameData.ConstructionData.MustBeUpdatable();
		User = wrapper;
	}

	protected static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

	public int StrategyTroopsPurchasesCount {
		get {
			return GameData.BlackMarketData == null ? 0 : GameData.BlackMarketData.StrategyTroopsPurchasesCount;
		}
	}

	public int TroopsPurchasesCount {
		get {
			return GameData.BlackMarketData == null ? 0 : GameData.BlackMarketData.TroopsPurchasesCount;
		}
	}

	public int DrawingsPurchasesCount {
		get {
			return GameData.BlackMarketData == null ? 0 : GameData.BlackMarketData.DrawingsPurchasesCount;
		}
	}

	public int BuildingsPurchasesCount {
		get {
			return GameData.BlackMarketData == null ? 0 : GameData.BlackMarketData.BuildingsPurchasesCount;
		}
	}

	public int CaravansCapacityPurchasesCount { get { return GameData.BlackMarketData == null ? 0 : GameData.BlackMarketData.CaravansCapacityPurchasesCount; } }

	public int BoughtResourceItemsCount {
		get { return CommonData.BoughtResourceKitIds == null ? 0 : CommonData.BoughtResourceKitIds.Count; }
	}

	public int BoughtItemsCount {
		get { return CommonData.BoughtItemIds == null ? 0 : CommonData.BoughtItemIds.Count; }
	}

	/// <summary>
	/// For each of money, uranium, titanite and silver, the gold cost is rounded up separately and
	/// the four costs are added; e.g. 250 money at 100 per gold costs 3 gold, not 2.5.
	/// </summary>
	public Resources GetResourcesPrice(Resources input) {
		Resources price = new Resources();

		var res = StaticData.Current.BlackMarketData.ResourcesPerGoldPrice;
		var goldMoney = 0;
		goldMoney += GetGoldPriceByRes(input.Money, res[ResourceTypeId.Money], ref price.Money);
		goldMoney += GetGoldPriceByRes(input.Uranium, res[ResourceTypeId.Uranium], ref price.Uranium);
		goldMoney += GetGoldPriceByRes(input.Titanite, res[ResourceTypeId.Titanite], ref price.Titanite);
		goldMoney += GetGoldPriceByRes(input.Silver, res[ResourceTypeId.Silver], ref price.Silver);
		return Resources.FromGoldMoney(goldMoney);
	}

	/// <summary>
	/// Non-positive amounts cost nothing. Otherwise the gold count is the amount divided by the
	/// rate, rounded up, and outRes gets the resources that gold buys exactly, 300 in the example
	/// above.
	/// </summary>
	private int GetGoldPriceByRes(double resAmount, double resPerGoldPrice, ref double outRes) {
		if (resAmount <= 0) {
			return 0;
		}
		int goldCount = (int)System.Math.Ceiling(resAmount / resPerGoldPrice);
		outRes = goldCount * resPerGoldPrice;
		return goldCount;
	}
}
}
