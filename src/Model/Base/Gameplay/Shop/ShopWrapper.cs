/*
 * Works out what the user pays in the shop and grants or takes back prizes. Build and technology
 * prices come from static level data, with artifact and daily-event discounts applied.
 * Instant-finish prices are charged in gold and follow from remaining time: a per-hour rate is
 * interpolated from static tables, multiplied by hours, clamped and rounded up. Black market and
 * resurrection prices are also computed here. Resurrection prices must be supplied through
 * SetRessurectionPrices before any resurrection price is asked for. GivePrize returns a
 * RewardUndoState, which UndoGivePrize needs in order to revert the same prize.
 */
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Artifacts;
using Assets.Model.Base.Gameplay.Artifacts.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Quests.DailyEvents.Data;
using Assets.Model.Base.Gameplay.ResourcesConversion.Data;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Model.Base.Gameplay.Shop
{
	/// <summary>
	/// Price queries over the user's current state, read through the UserWrapper; changes to that
	/// state live in the ShopWrapper subclass.
	/// </summary>
	public class ShopWrapperReadOnly
	{
		/// <summary>
		/// Boosts whose remaining time is at or below this many minutes cost zero gold in
		/// GetInstantObjectBoostPrice.
		/// </summary>
		public const double FreeBoostMinutes = 5.0;

		protected ConstructionData ConstructionData;
		protected UserArtifactData ArtifactData;
		protected UserTroopsData TroopsData;
		protected UserGameData GameData;
		/// <summary>
		/// Every query reads sector, technologies, black market, troops and the normalized clock
		/// through this wrapper.
		/// </summary>
		protected UserWrapper User;

		/// <summary>
		/// Gold price per unit, keyed by regular troops type id; it stays null until
		/// SetRessurectionPrices is called.
		/// </summary>
		protected Dictionary<int, double> ResurrectionPrices;

		/// <summary>
		/// Protected, so instances are made through ShopWrapper; the raw user only supplies the
		/// data parts kept in the fields.
		/// </summary>
		protected ShopWrapperReadOnly(User user, UserWrapper wrapper)
		{
			User = wrapper;
			ConstructionData = user.GameData.ConstructionData.MustBeUpdatable();
			ArtifactData = user.GameData.ArtifactData.MustBeUpdatable();
			TroopsData = user.GameData.TroopsData.MustBeUpdatable();
			GameData = user.GameData.MustBeUpdatable();
		}

		/// <summary>
		/// Returns null for non-saleable types or missing level prices. Troops are priced from the
		/// TroopsShopCost entity stat and skip the level data and discounts below.
		/// </summary>
		public Resources GetPrice(SceneObjectType sot, int level)
		{
			if (sot.SaleableInfo == null)
			{
				return null;
			}
			if (sot.TroopsInfo != null)
			{
				return User.EntityEffects.GetTroopStat(sot.Id, EntityStatKindId.TroopsShopCost).GetValueResources(true);
			}
			SaleableLevelInfo info = sot.SaleableInfo.GetLevelInfo(level);
			if (info == null || info.Price == null)
			{
				return null;
			}
			// Cloned because the discount below multiplies in place and must not change the static
			// level price.
			Resources result = info.Price.Clone();
			if (User.Artifact != null)
			{
				Dictionary<int, ArtifactTypeInfo> bonuses = User.Artifact.GetBonusesByAffectedTypes(new[] { sot.Id });
				ArtifactTypeInfo bonus;
				if (bonuses.TryGetValue(sot.Id, out bonus) && bonus.PriceBonus != null)
				{
					// PriceBonus is a percentage, so a bonus of 20 gives 0.8, and Money 1000
					// becomes 800; GoldMoney is not scaled.
					double discount = (1.0 - bonus.PriceBonus.Value / 100.0);
					result.Money *= discount;
					result.Uranium *= discount;
					result.Titanite *= discount;
					result.Biochips *= discount;
				}
			}
			// Only buildings and technologies get an event discount; any other saleable type keeps
			// the artifact-adjusted price.
			if (sot.BuildingInfo != null)
			{
				result = AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.ShopBuildingDiscount, result);
			}
			else if (sot.TechnologyInfo != null)
			{
				result = AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.ShopTechnologyDiscount, result);
			}

			return result;
		}

		/// <summary>
		/// Troops and users without a black market get null. The result is the black-market form of
		/// the normal price plus the boost price for the full construction time of that level.
		/// </summary>
		public Resources GetInstantPrice(SceneObjectType sot, int level)
		{
			if (sot.SaleableInfo == null || User.BlackMarket == null || sot.TroopsInfo != null)
			{
				return null;
			}
			SaleableLevelInfo info = sot.SaleableInfo.GetLevelInfo(level);
			if (info == null)
			{
				return null;
			}
			Resources price = GetPrice(sot, level);
			Resources result = User.BlackMarket.GetResourcesPrice(price);

			Resources instantPrice = GetInstantObjectBoostPrice(sot, level);
			result.Add(instantPrice);

			return result;
		}

		public Resources GetPrice(Recipe recipe)
		{
			return recipe.CraftPrice;
		}

		/// <summary>
		/// The boost part disables the max price cap, so long crafts are not held at
		/// InstantObjectMaxPrice.
		/// </summary>
		public Resources GetInstantPrice(Recipe recipe)
		{
			if (recipe.CraftPrice == null || User.BlackMarket == null)
			{
				return null;
			}
			Resources price = recipe.CraftPrice;
			Resources result = User.BlackMarket.GetResourcesPrice(price);

			Resources instantPrice = GetInstantObjectBoostPrice(recipe.CraftTime, FreeBoostMinutes, true);
			result.Add(instantPrice);
			return result;
		}

		/// <summary>
		/// One ItemObject per required item type with its count; sot must have SaleableInfo, since
		/// it is read without a check.
		/// </summary>
		public List<ItemObject> GetConstructionItemsPrice(SceneObjectType sot, int level)
		{
			SaleableLevelInfo info = sot.SaleableInfo.GetLevelInfo(level);
			if (info == null)
			{
				return null;
			}
			Dictionary<int, int> itemTypes = info.RequiredItemsCountByTypeId;
			if (itemTypes == null)
			{
				return null;
			}
			var result = new List<ItemObject>();

			foreach (int key in itemTypes.Keys)
			{
				result.Add(new ItemObject(key, itemTypes[key]));
			}
			return result;
		}

		/// <summary>
		/// Discount precedence: an item named by a custom consumables event wins, then the
		/// consumables discount group, then the item kind. Anything else pays the plain sale price.
		/// </summary>
		public Resources GetItemPrice(ItemType item)
		{
			if (item.SaleableInfo == null)
			{
				throw new ClientLogicException(ErrorCode.BlackMarket_ItemCannotBeBought, "Item is not for sale");
			}

			int coef;

			// Only whether the item is affected decides this branch; the coefficient is applied
			// inside ScaleForEvent.
			if (AppModel.DailyEvents.TryGetCoefForAffectedId(item.Id, out coef))
			{
				return AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.BlackMarketCustomConsumablesDiscount, item.SaleableInfo.Price);
			}
			if (item.SaleableInfo.DiscountGroups != null && item.SaleableInfo.DiscountGroups.Contains(ItemDiscountGroup.BlackMarketConsumables))
			{
				return AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.BlackMarketConsumables, item.SaleableInfo.Price);
			}

			switch (item.KindId)
			{
				case ItemKindId.TimeBoost:
					{
						return AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.TimeBoostDiscount, item.SaleableInfo.Price);
					}
				case ItemKindId.ItemEffect:
					{
						if (item.IsResourceBoost)
						{
							return AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.ResourceBoostDiscount, item.SaleableInfo.Price);
						}

						return item.SaleableInfo.Price;
					}
				default:
					{
						return item.SaleableInfo.Price;
					}
			}
		}

		/// <summary>
		/// Skins are priced in gold alone, after the skin event discount.
		/// </summary>
		public double GetSkinPrice(SectorSkinType skin)
		{
			return AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.SectorSkinDiscount, skin.Price).GoldMoney;
		}

		/// <summary>
		/// Dispatches on boost type to the matching priced object. A missing id or an unlisted
		/// boost type gives null, and the id is narrowed to int for technologies and quests.
		/// </summary>
		public Resources GetInstantObjectPrice(BoostTypeId boostTypeId, long? objectId = null)
		{
			if (objectId == null)
			{
				return null;
			}

			switch (boostTypeId)
			{
				case BoostTypeId.InstantBuilding:
					{
						return GetInstantObjectBoostPrice(User.Sector.GetBuilding((long)objectId));
					}
				case BoostTypeId.InstantTechnology:
					{
						return GetInstantObjectBoostPrice(User.Technologies[(int)objectId.Value]);
					}
				case BoostTypeId.InstantTroopsOrder:
					{
						return GetInstantTroopsOrderPrice(User.Troops.Factory.GetOrder((long)objectId));
					}
				case BoostTypeId.DailyQuest:
					{
						return GetInstantDailyQuestPrice(User.Quests.GetStateById((int)objectId.Value));
					}
				case BoostTypeId.InstantCraftOrder:
					{
						return GetInstantCraftOrderPrice(User.Hero.CurrentCraftOrder);
					}
				case BoostTypeId.InstantBiochips:
					{
						ResourcesConversionJob job = User.ResourcesConversion.CurrentJob;
						if (job == null || job.ConversionFinishTime == null || job.ConversionStartTime == null)
						{
							return null;
						}
						// Biochips use their own pricing, which charges a fixed static price
						// inside the free window.
						return GetInstantBiochipsConversionBoostPrice(job.ConversionFinishTime.Value - User.Normalization.Time);
					}
			}

			return null;
		}

		/// <summary>
		/// Charged for the hours left until the deadline; without a deadline there is nothing to
		/// price, so it throws.
		/// </summary>
		public Resources GetInstantDailyQuestPrice(QuestState state)
		{
			if (state.TimeDeadline == null)
			{
				throw new ArgumentException("can't calculate price without deadline time");
			}
			TimeSpan timeSpan = state.TimeDeadline.Value - User.Normalization.Time;

			return Resources.FromGoldMoney(CalcSquare(timeSpan.TotalHours));
		}

		/// <summary>
		/// Per-unit minutes come from level 0 construction seconds with integer division, so 150 s
		/// gives 2 minutes. An order not started with 10 units is priced as 20 minutes. A running
		/// order uses start plus per-unit minutes times PendingCount, measured against server time.
		/// </summary>
		public Resources GetInstantTroopsOrderPrice(TroopsOrder order)
		{
			if (order == null)
			{
				return null;
			}

			long constructionTime = StaticData.GetObjectType(order.TypeId).SaleableInfo.LevelInfos[0].ConstructionSeconds / 60;
			double minutes;
			if (order.IsInProgress)
			{
				minutes = (order.ConstructionInfo.ConstructionStartTime.Value.AddMinutes(constructionTime * order.PendingCount) - AppModel.ServerTime.UtcNow).TotalMinutes;
			}
			else
			{
				minutes = constructionTime * order.TotalCount;
			}

			return GetInstantTroopsPrice(minutes);
		}

		/// <summary>
		/// Rounds the boost price and lifts it to InstantTroopsOrderMinPrice, so even orders inside
		/// the free window cost at least that minimum.
		/// </summary>
		private Resources GetInstantTroopsPrice(double minutes)
		{
			Resources result = GetInstantObjectBoostPrice(TimeSpan.FromMinutes(minutes));
			int minPrice = StaticData.Current.InstantTroopsOrderMinPrice;

			result.Round();
			if (result.GoldMoney < minPrice)
			{
				result.GoldMoney = minPrice;
			}

			return result;
		}

		/// <summary>
		/// While a construction has a finish time, the remaining time is priced; otherwise the
		/// price is for building the next level in full.
		/// </summary>
		public Resources GetInstantObjectBoostPrice(SceneObject sceneObject)
		{
			if (sceneObject == null)
			{
				return null;
			}

			return sceneObject.ConstructionInfo != null && sceneObject.ConstructionInfo.ConstructionFinishTime != null ? GetInstantObjectBoostPrice(sceneObject.ConstructionInfo.ConstructionFinishTime.Value - User.Normalization.Time) : GetInstantObjectBoostPrice(sceneObject.Type, sceneObject.Level + 1);
		}

		public Resources GetInstantObjectBoostPrice(SceneObjectType sot, int level)
		{
			if (sot == null)
			{
				return null;
			}
			// Construction ticks for that level come from the user's construction rules, so any
			// speed-ups they apply feed into the price.
			TimeSpan constructionTime = TimeSpan.FromTicks(User.Construction.GetConstructionTicks(sot, level));

			return GetInstantObjectBoostPrice(constructionTime);
		}

		public Resources GetInstantObjectBoostPrice(TimeSpan boostTime)
		{
			return GetInstantObjectBoostPrice(boostTime, FreeBoostMinutes);
		}

		/// <summary>
		/// At or under freeBoostMinutes the price is zero gold; otherwise it is CalcSquare of the
		/// hours, so 3 minutes costs 0 and 2 hours costs CalcSquare(2).
		/// </summary>
		public Resources GetInstantObjectBoostPrice(TimeSpan boostTime, double freeBoostMinutes, bool disableMaxPriceLimit = false)
		{
			return boostTime.TotalMinutes <= freeBoostMinutes ? Resources.FromGoldMoney(0.0) : Resources.FromGoldMoney(CalcSquare(boostTime.TotalHours, disableMaxPriceLimit));
		}

		public Resources GetInstantBiochipsConversionBoostPrice(TimeSpan boostTime)
		{
			// Inside the free window biochips still cost the static InstantObjectPrice15Minutes
			// amount instead of zero.
			return boostTime.TotalMinutes <= FreeBoostMinutes ? StaticData.Current.InstantObjectPrice15Minutes : Resources.FromGoldMoney(CalcSquare(boostTime.TotalHours));
		}

		/// <summary>
		/// True when the finish is strictly under 5 minutes away, including finishes already past.
		/// Objects not under construction give false.
		/// </summary>
		public bool IsFreeBoosAvailable(SceneObject sceneObject)
		{
			if (sceneObject == null || sceneObject.ConstructionInfo == null || sceneObject.ConstructionInfo.ConstructionFinishTime == null)
			{
				return false;
			}
			return (sceneObject.ConstructionInfo.ConstructionFinishTime.Value - User.Normalization.Time).TotalMinutes < FreeBoostMinutes;
		}

		/// <summary>
		/// Remaining hours are rounded up, so 1.2 hours is charged as 2 times the per-hour price;
		/// the unit must be moving back.
		/// </summary>
		public Resources GetInstantUnitReturnPrice(Unit unit)
		{
			DateTime arrivalTime = unit.StateMovingBack.ArrivalTime;
			double remainingHours = (arrivalTime - User.Normalization.Time).TotalHours;
			return Resources.Scale(StaticData.Current.InstantUnitReturnPricePerHour, Math.Ceiling(remainingHours));
		}

		public Resources GetInstantCraftOrderPrice(CraftOrder order)
		{
			if (order == null || order.ConstructionFinishTime == null)
			{
				return null;
			}

			return GetInstantObjectBoostPrice(order.ConstructionFinishTime.Value - User.Normalization.Time);
		}

		/// <summary>
		/// Total gold is the per-hour rate times the hours, then clamped and rounded by
		/// NormalizePrice.
		/// </summary>
		public double CalcSquare(double timeInHours, bool disableMaxPriceLimit = false)
		{
			return NormalizePrice(CalcPricePerHourSquare(timeInHours) * timeInHours, disableMaxPriceLimit);
		}

		/// <summary>
		/// Interpolates the per-hour rate from the static hours and prices tables, which must be
		/// ascending and of equal length. Times outside the table take the end prices. With hours
		/// {1,2,4} and prices {10,8,6}, 1.5 h uses the parabola through all three points and gives
		/// about 8.92. 3 h falls in the last segment and is linear, giving 7.
		/// </summary>
		public double CalcPricePerHourSquare(double timeInHours)
		{
			double[] hours = StaticData.Current.InstantObjectHours;
			double[] prices = StaticData.Current.InstantObjectPricePerHour;

			double startHour = hours[0];
			double startPrice = prices[0];
			double endHour = hours[hours.Length - 1];
			double endPrice = prices[prices.Length - 1];

			if (timeInHours <= startHour)
			{
				return startPrice;
			}
			if (timeInHours >= endHour)
			{
				return endPrice;
			}

			for (int i = 1; i < prices.Length; ++i)
			{
				// The first hour at or above the time picks the segment: the parabola uses that
				// point, its predecessor and its successor. The last segment has no successor, so
				// it falls back to a straight line.
				if (timeInHours <= hours[i])
				{
					if (i == prices.Length - 1)
					{
						return CalcYByTwoPoints(hours[i - 1], prices[i - 1], hours[i], prices[i], timeInHours);
					}
					return CalcYByThreePoints(hours[i - 1], prices[i - 1], hours[i], prices[i], hours[i + 1], prices[i + 1], timeInHours);

				}
			}

			// Reached only if the loop finds no bounding hour, which the end-hour check rules out
			// when both tables have the same length.
			throw new Exception();
		}

		/// <summary>
		/// Straight line through (x1,y1) and (x2,y2), evaluated at x.
		/// </summary>
		private double CalcYByTwoPoints(double x1, double y1, double x2, double y2, double x)
		{
			return (x - x1) * (y2 - y1) / (x2 - x1) + y1;
		}

		/// <summary>
		/// Finds a, b and c of y = ax² + bx + c through the three points. It eliminates c to get a,
		/// then b, then c, and evaluates at x. The x values must be distinct, or the divisions are
		/// by zero.
		/// </summary>
		private double CalcYByThreePoints(double x1, double y1, double x2, double y2, double x3, double y3, double x)
		{
			double w = (y3 - y1) * (x2 - x1) - (y2 - y1) * (x3 - x1);
			double wa = (x3 * x3 - x1 * x1) * (x2 - x1) - (x2 * x2 - x1 * x1) * (x3 - x1);
			double a = w / wa;

			double wb = y2 - y1 - a * (x2 * x2 - x1 * x1);
			double b = wb / (x2 - x1);

			double c = y1 - a * x1 * x1 - b * x1;

			return a * x * x + b * x + c;
		}

		/// <summary>
		/// Below the minimum returns the minimum, and above the maximum returns the maximum unless
		/// the cap is disabled; both are returned unrounded. Anything else rounds up to a multiple
		/// of 5, so 42.1 becomes 45.
		/// </summary>
		public double NormalizePrice(double price, bool disableMaxPriceLimit = false)
		{
			double maxPrice = StaticData.Current.InstantObjectMaxPrice;
			double minPrice = StaticData.Current.InstantObjectMinPrice;

			if (price < minPrice)
			{
				return minPrice;
			}
			if (price > maxPrice && !disableMaxPriceLimit)
			{
				return maxPrice;
			}

			double result = Math.Ceiling(price / 5.0);
			result = result * 5.0;

			return result;
		}

		public int GetResurrectionDiscount()
		{
			int staticDiscount = StaticData.Current.ResurrectionData.StaticDiscount;
			// The event takes its percentage out of what the static discount leaves, with integer
			// division. A static discount of 20 and a coefficient of 50 add 40, for 60 in total.
			int dynamicDiscount = (100 - staticDiscount) * AppModel.DailyEvents.GetEventCoef(DailyEventContentId.ResurrectionDiscount) / 100;

			return staticDiscount + dynamicDiscount;
		}

		/// <summary>
		/// Special troop types are mapped to their regular type before lookup; a type without a
		/// price throws. Price times count is rounded half away from zero.
		/// </summary>
		public Resources GetResurrectionPrice(int typeId, long count = 1)
		{
			var result = new Resources();
			int correctTypeId = (int)((TroopsTypeId)typeId).ToRegular();
			result.GoldMoney = ResurrectionPrices[correctTypeId] * count;
			result.GoldMoney = Math.Round(result.GoldMoney, MidpointRounding.AwayFromZero);
			return result;
		}

		/// <summary>
		/// The discount is a percentage, so 30 multiplies by 0.7 before rounding.
		/// </summary>
		public Resources GetResurrectionPriceWithDiscount(int typeId, long count, int discount)
		{
			var result = new Resources();
			int correctTypeId = (int)((TroopsTypeId)typeId).ToRegular();
			result.GoldMoney = ResurrectionPrices[correctTypeId] * count * (1 - discount / 100.0);
			result.GoldMoney = Math.Round(result.GoldMoney, MidpointRounding.AwayFromZero);
			return result;
		}

		/// <summary>
		/// Each troop type is rounded on its own before the amounts are summed.
		/// </summary>
		public Resources GetResurrectionPriceWithDiscount(Troops.Troops troops, int discount)
		{
			var result = new Resources();
			foreach (var kvp in troops.CountByType)
			{
				result.GoldMoney += GetResurrectionPriceWithDiscount(kvp.Key, kvp.Value, discount).GoldMoney;
			}
			return result;
		}

		/// <summary>
		/// Single throws unless the black market lists exactly one entry for the type; the result
		/// is cloned so callers can change it.
		/// </summary>
		public Resources GetBlackMarketTroopsOriginalPrice(int typeId)
		{
			SceneObjectType sot = StaticData.GetObjectType(typeId);
			if (sot == null || sot.TroopsInfo == null)
			{
				return null;
			}

			StaticBlackMarketData blackMarketData = StaticData.Current.BlackMarketData;

			BlackMarketTroopsType recipe = blackMarketData.TroopTypes.Single(type => (int)type.TroopsTypeId == typeId);
			return recipe.OriginalPrice.Clone();
		}

		/// <summary>
		/// Troops pay the event-scaled recipe price. Drawings pay their per-part price, else a gold
		/// price by technology id, else an empty Resources. Any other type throws.
		/// </summary>
		public Resources GetBlackMarketPrice(int typeId, SceneObjectType sot = null)
		{
			sot = sot ?? StaticData.GetObjectType(typeId);
			if (sot == null)
			{
				return null;
			}

			if (sot.TroopsInfo != null)
			{
				StaticBlackMarketData blackMarketData = StaticData.Current.BlackMarketData;

				BlackMarketTroopsType recipe = blackMarketData.TroopTypes.Single(type => (int)type.TroopsTypeId == sot.Id);

				Resources price = recipe.Price;
				return AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.BlackMarketToopsDiscount, price).Clone();
			}

			if (sot.DrawingInfo != null)
			{
				Resources price;
				int techPrice;
				if (sot.DrawingInfo.PricePerPart != null)
				{
					price = sot.DrawingInfo.PricePerPart.Clone();
				}
				else if (StaticData.Current.BlackMarketData.PriceByTechnologyId.TryGetValue(sot.Id, out techPrice))
				{
					price = Resources.FromGoldMoney(techPrice);
				}
				else
				{
					return new Resources();
				}
				return AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.BlackMarketDrawingDiscount, price);
			}

			throw new ArgumentException("typeId");
		}

		/// <summary>
		/// For buildings the requirements are looked up at the level of the user's highest building
		/// of that type, which must exist; other types use level 0. The first required type that is
		/// a drawing is returned.
		/// </summary>
		public SceneObjectType GetRequiredDrawingType(SceneObjectType sot)
		{
			SaleableTypeInfo saleableInfo = sot.SaleableInfo;
			if (saleableInfo == null)
			{
				return null;
			}

			int requiredObjectLevel = 0;
			if (sot.IsBuilding)
			{
				requiredObjectLevel = User.Sector.GetBuildingWithMaxLevel(sot.Id).Level;
			}

			RequiredObject[] requiredObjects = saleableInfo.GetRequiredObjectses(requiredObjectLevel);
			if (requiredObjects == null)
			{
				return null;
			}

			foreach (RequiredObject requiredObject in requiredObjects)
			{
				SceneObjectType type = StaticData.GetObjectType(requiredObject.TypeId);
				if (type.DrawingInfo != null)
				{
					return type;
				}
			}

			return null;
		}

		/// <summary>
		/// The same type id and level are checked against buildings, technologies, completed
		/// drawings and hero skills; any match satisfies the requirement.
		/// </summary>
		public bool HasRequiredObject(RequiredObject ro)
		{
			return User.Sector.HasActiveBuilding(ro.TypeId, ro.Level) || User.Technologies.HasActiveTechnology(ro.TypeId, ro.Level) || User.Drawings.HasCompleteDrawing(ro.TypeId) || User.Hero.Skills.HasActiveSkill(ro.TypeId, ro.Level);
		}

		/// <summary>
		/// Counts seconds elapsed since the construction started and returns them only within the
		/// first 60 seconds. A start 25 s ago gives 25, while 75 s or idle or non-building,
		/// non-technology objects give null.
		/// </summary>
		public int? GetCancelTimeLeftSeconds(SceneObject obj)
		{
			if (obj == null)
				return null;
			if ((obj.BuildingInfo == null && obj.TechnologyInfo == null) || obj.InProgress == false)
				return null;

			int timeLeftSeconds;

			if (obj.ConstructionInfo.ConstructionStartTime == null)
				throw new ArgumentNullException("obj", "obj.ConstructionInfo.ConstructionStartTime == null");
			timeLeftSeconds = (int)(AppModel.ServerTime.UtcNow - obj.ConstructionInfo.ConstructionStartTime.Value).TotalSeconds;

			if (timeLeftSeconds >= 60)
				return null;

			return timeLeftSeconds;
		}

	}

	/// <summary>
	/// Adds the operations that change the user's state, plus storage for resurrection prices.
	/// </summary>
	public class ShopWrapper : ShopWrapperReadOnly
	{

		public ShopWrapper(User user, UserWrapper wrapper) : base(user, wrapper)
		{
		}

		public void SetRessurectionPrices(Dictionary<int, double> prices)
		{
			// Keeps the caller's dictionary itself, so later changes to it affect resurrection
			// prices.
			this.ResurrectionPrices = prices;
		}

		public Dictionary<int, double> GetResurrectionPrices()
		{
			return ResurrectionPrices;
		}

		/// <summary>
		/// Applies each part of the prize. Experience and items are recorded in the returned state
		/// for UndoGivePrize. Troops go either to the user's troops or into the bunker unit, which
		/// is created if absent.
		/// </summary>
		public RewardUndoState GivePrize(UserPrize prize)
		{
			var rewardState = new RewardUndoState();

			if (prize.Resources != null)
			{
				User.Resources.Add(prize.Resources);
			}

			if (prize.DrawingParts != null && prize.DrawingParts.Count > 0)
			{
				foreach (DrawingPart part in prize.DrawingParts)
				{
					User.Drawings.AddDrawingPart(part);
				}
			}

			if (prize.Troops != null)
			{
				if (!prize.MoveTroopsBonusToBunker)
				{
					User.Troops.AddTroops(prize.Troops);
				}
				else
				{
					Unit unit = User.Units.FindOrCreateInBunkerUnit();
					unit.MergeTroopsPayload(prize.Troops);
				}
			}

			if (prize.Experience > 0)
			{
				User.Experience.AddPoints(rewardState, prize.Experience);
			}

			if (prize.Items != null && prize.Items.Count > 0)
			{
				var items = new List<ItemObject>();
				foreach (var pair in prize.Items)
				{
					items.Add(new ItemObject(pair.Key, pair.Value));
				}

				// Recorded before adding so that undo removes exactly these items.
				rewardState.AddedItems.AddRange(items);
				User.Items.AddItems(items);
			}

			return rewardState;
		}

		/// <summary>
		/// Reverts the same prize using the state GivePrize returned. Items come from that state
		/// rather than from the prize.
		/// </summary>
		public void UndoGivePrize(RewardUndoState rewardState, UserPrize prize)
		{
			if (prize.Resources != null)
			{
				User.Resources.Substract(prize.Resources);
			}
			if (prize.DrawingParts != null && prize.DrawingParts.Count > 0)
			{
				foreach (DrawingPart part in prize.DrawingParts)
				{
					User.Drawings.RemoveDrawingPart(part);
				}
			}
			if (prize.Troops != null)
			{
				if (!prize.MoveTroopsBonusToBunker)
				{
					User.Troops.RemoveTroops(prize.Troops);
				}
				else
				{
					// Only looks the unit up, relying on GivePrize having created it. The unit is
					// removed once its troops are gone.
					Unit unit = User.Units.FindInBunkerUnit();
					unit.TroopsPayload.Troops.RemoveTroops(prize.Troops);
					if (unit.TroopsPayload.Troops.IsEmpty)
					{
						User.Units.Remove(unit);
					}
				}
			}
			if (prize.Experience > 0)
			{
				User.Experience.RemovePoints(rewardState, prize.Experience);
			}
			if (rewardState.AddedItems != null && rewardState.AddedItems.Count > 0)
			{
				User.Items.RemoveItems(rewardState.AddedItems);
			}
		}
	}

}
