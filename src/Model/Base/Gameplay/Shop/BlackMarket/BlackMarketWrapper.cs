/*
 * Writable layer over the black market counters and bought-item lists. Each counter property hides
 * the read-only one with the same getter and adds a setter that first creates BlackMarketData, so
 * reads give 0 until the first write and a write never meets a null record. Bought items go into
 * one of two id lists in CommonData depending on whether the item carries resources.
 */
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket {
using Common;
using Static;
using Users.Data;

public class BlackMarketWrapper : BlackMarketWrapperReadOnly {
	public BlackMarketWrapper(User user, UserWrapper wrapper) : base(user, wrapper) {
	}

	/// <summary>
	/// Because the property is declared with new, code holding the read-only type sees only the
	/// getter.
	/// </summary>
	public new int StrategyTroopsPurchasesCount {
		get {
			return GameData.BlackMarketData == null ? 0 : GameData.BlackMarketData.StrategyTroopsPurchasesCount;
		}
		set {
			InitializeIfNeeded();
			GameData.BlackMarketData.StrategyTroopsPurchasesCount = value;
		}
	}

	public new int TroopsPurchasesCount {
		get {
			return GameData.BlackMarketData == null ? 0 : GameData.BlackMarketData.TroopsPurchasesCount;
		}
		set {
			InitializeIfNeeded();
			GameData.BlackMarketData.TroopsPurchasesCount = value;
		}
	}

	public new int DrawingsPurchasesCount {
		get {
			return GameData.BlackMarketData == null ? 0 : GameData.BlackMarketData.DrawingsPurchasesCount;
		}
		set {
			InitializeIfNeeded();
			GameData.BlackMarketData.DrawingsPurchasesCount = value;
		}
	}

	public new int BuildingsPurchasesCount {
		get {
			return GameData.BlackMarketData == null ? 0 : GameData.BlackMarketData.BuildingsPurchasesCount;
		}
		set {
			InitializeIfNeeded();
			GameData.BlackMarketData.BuildingsPurchasesCount = value;
		}
	}

	public new int CaravansCapacityPurchasesCount {
		get { return GameData.BlackMarketData == null ? 0 : GameData.BlackMarketData.CaravansCapacityPurchasesCount; }
		set {
			InitializeIfNeeded();
			GameData.BlackMarketData.CaravansCapacityPurchasesCount = value;
		}
	}

	/// <summary>
	/// Items with resources count as resource kits, others as plain items; ids may repeat, so list
	/// length is the number of purchases, read by BoughtResourceItemsCount and BoughtItemsCount.
	/// </summary>
	public void IncrementBoughtItemsCount(ItemType item) {
		if (item.Resources != null) {
			if (CommonData.BoughtResourceKitIds == null) {
				CommonData.BoughtResourceKitIds = new System.Collections.Generic.List<int>();
			}
			CommonData.BoughtResourceKitIds.Add(item.Id);
		} else {
			if (CommonData.BoughtItemIds == null) {
				CommonData.BoughtItemIds = new System.Collections.Generic.List<int>();
			}
			CommonData.BoughtItemIds.Add(item.Id);
		}
	}

	/// <summary>
	/// List.Remove drops only the first matching id and does nothing if it is absent, so one call
	/// undoes one purchase.
	/// </summary>
	public void DecrementBoughtItemsCount(ItemType item) {
		if (item.Resources != null) {
			if (CommonData.BoughtResourceKitIds == null) {
				CommonData.BoughtResourceKitIds = new System.Collections.Generic.List<int>();
			}
			CommonData.BoughtResourceKitIds.Remove(item.Id);
		} else {
			if (CommonData.BoughtItemIds == null) {
				CommonData.BoughtItemIds = new System.Collections.Generic.List<int>();
			}
			CommonData.BoughtItemIds.Remove(item.Id);
		}
	}

	void InitializeIfNeeded() {
		if (GameData.BlackMarketData == null) {
			GameData.BlackMarketData = new UserBlackMarketData();
		}
	}
}
}
