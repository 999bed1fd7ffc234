/*
 * Holds black market settings read from JSON: daily purchase limits, minimal user levels per
 * category, troop and item types, boosts and price tables. Cache must run after deserialization
 * and before GetType, because GetType reads a dictionary that Cache builds from Items.
 * GetTroopsType scans TroopTypes linearly instead. IsAvailableForBuying compares a user level with
 * the strategist or plain troop minimum, read from StaticData.Current.
 */
using System;
using Json;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Data;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;

namespace Assets.Model.Base.Gameplay.Static.Data
{
	public class StaticBlackMarketData
	{
		[Json("l")] public Dictionary<Int32, Int32> TotalLimitByDefensiveBuildingTypeId;
		[Json("sc")] public Int32 StrategyTroopsPurchasesDailyLimit;
		[Json("bc")] public Int32 BuildingsPurchasesDailyLimit;
		
		[Json(".ig")] public Dictionary<Int32, Int32> ItemsDailyLimitByGroup;

		[Json("ls")] public Int32 StrategyTroopsMinimalUserLevel;
		[Json("lt")] public Int32 TroopsMinimalUserLevel;
		[Json("ld")] public Int32 DrawingsMinimalUserLevel;
		[Json("lb")] public Int32 BuildingsMinimalUserLevel;
		[Json("lm")] public Int32 MissilesMinimalUserLevel;

		[Json("t")] public Dictionary<Int32, Int32> PriceByTechnologyId;

		/// <summary>
		/// The default of 20 remains whenever the deserializer does not assign this field.
		/// </summary>
		[Json("tc")] public Int32 TroopsPurchasesDailyLimit = 20;
		[Json("dc")] public Int32 DrawingsPurchasesDailyLimit = 20;

		[Json("a")] public BlackMarketTroopsType[] TroopTypes;
		
		[Json("b")] public Int32[][] DefensiveBuildingTypeIdsByLevel;
		[Json("cd")] public List<Int32> ClosedDrawingsTechnologyIds;
		[Json("cc")] public List<CaravansCapacityBoostType> CaravansCapacityBoosts;
		[Json("eu")] public List<ExtraFavoriteUsersBoostType> ExtraFavoriteUsersBoosts;

		[Json("s")] public Int32 SkillPointBlackCrystalPrice;
		[Json(".rp")] public Dictionary<ResourceTypeId, Double> ResourcesPerGoldPrice;
		[Json("i")] public List<BlackMarketItem> Items;

		[Json("il")] public Dictionary<Int32, Int32> ItemsPerLevel;

		[Json("fp")] public Dictionary<Int32, UserPrize> StaticBonusPacks;

		[Json(".s")] public Int32[] ItemsForSale;
		[Json(".as")] public Int32[] AdditionalItemsForSale;
		[Json(".b")] public Int32[] BoostersItems;

		/// <summary>
		/// Not serialized. It is filled by Cache and read by GetType.
		/// </summary>
		[JsonSkip]
		private Dictionary<Int32, BlackMarketItem> _itemById;

		public BlackMarketItem GetType(Int32 typeId)
		{
			BlackMarketItem blackMarketItem;
			// TryGetValue leaves the out variable null for an unknown id, so null is returned. If
			// Cache has not run, _itemById is null and this line throws.
			this._itemById.TryGetValue(typeId, out blackMarketItem);
			
			return blackMarketItem;
		}

		public BlackMarketTroopsType GetTroopsType(Int32 typeId)
		{
			foreach(var blackMarketTroopsType in this.TroopTypes)
			{
				// TroopsTypeId is cast to int to match the caller's integer id. The first match
				// wins.
				if ((Int32)blackMarketTroopsType.TroopsTypeId == typeId)
				{
					return blackMarketTroopsType;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Each call builds a fresh map, so calling it again picks up changes to Items. A duplicate
		/// Id makes Add throw ArgumentException.
		/// </summary>
		public void Cache()
		{
			this._itemById = new Dictionary<Int32, BlackMarketItem>();

			foreach(var item in this.Items)
			{
				this._itemById.Add(item.Id, item);
			}
		}

		public Boolean IsAvailableForBuying(SceneObjectType type, Int32 userLvl)
		{
			// Levels come from StaticData.Current, not from this instance. The result therefore
			// follows the current static data even when called on another StaticBlackMarketData.
			var minimalLevel = type.IsStrategist ? StaticData.Current.BlackMarketData.StrategyTroopsMinimalUserLevel
				: StaticData.Current.BlackMarketData.TroopsMinimalUserLevel;

			return minimalLevel <= userLvl;
		}
	}
}
