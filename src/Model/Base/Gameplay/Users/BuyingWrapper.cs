/*
 * Works out, for each object the user may buy, whether it can be bought now and what is missing,
 * and keeps the building lists shown in the shop tabs. GetBuyingObject creates and caches one
 * object per type id, and GetBuyable builds one Buyable per object and instant flag on first
 * request. Update later recomputes the Buyables of cached objects whose change event has
 * listeners. A Buyable is only recomputed once the user's normalization time has moved on, and
 * GetBuyStatus picks its status from the missing resources, objects and items gathered just
 * before. The shop tabs are filled once in the constructor, then edited by TryAddToShopTabs and
 * TryRemoveFromShopTabs, which raise OnShopTabChanged.
 */
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Invitation;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Users.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Model.Base.Gameplay.Users
{
	public class BuyingWrapper
	{
		private readonly ConstructionData _constructionData;
		private readonly TechnologyCenter _technologyCenter;
		private readonly UserAccount _accountData;
		private readonly UserInvitationData _invitationData;
		private readonly UserWrapper _user;
		/// <summary>
		/// Maps each shop tab to the building group ids it lists and the ids it leaves out; it
		/// stays null for a resident user, so the tab methods require InitShopTabs to have run.
		/// </summary>
		private List<ShopTabData> _tabsData;

		/// <summary>
		/// Keyed by the int value of ShopTab; each list holds building types still below their sale
		/// limit.
		/// </summary>
		public Dictionary<int, List<SceneObjectType>> ShopTabs {get;private set;}

		/// <summary>
		/// Для ускорения только! Тут те объекты, в одном из комплектов которых есть sceneObjectType
		/// </summary>
		private readonly Dictionary<bool, Dictionary<SceneObject, Buyable>> _buyablesByInstantAndObject = new Dictionary<bool, Dictionary<SceneObject, Buyable>>
		{
			{true, new Dictionary<SceneObject, Buyable>()},
			{false, new Dictionary<SceneObject, Buyable>()},
		};

		/// <summary>
		/// Cache keyed by type id holding one object per type, filled only by AddBuyObj.
		/// </summary>
		private readonly Dictionary<int, SceneObject> _buyingObjects = new Dictionary<int, SceneObject>();

		public readonly UserEvent OnBuyingUpdated = new UserEvent("Buying.OnBuyingUpdated");

		public readonly UserEvent<long> OnBoostApplied = new UserEvent<long>("Buying.OnBoostApplied");

		public EventNoExcept<ShopTab> OnShopTabChanged = new EventNoExcept<ShopTab>("Buying.OnShopTabChanged");

		public BuyingWrapper(User user, UserWrapper wrapper)
		{
			_constructionData = user.GameData.ConstructionData.MustBeUpdatable();
			_technologyCenter = user.GameData.TechnologyCenter.MustBeUpdatable();
			_accountData = user.GameData.Account.MustBeUpdatable();
			_invitationData = user.GameData.InvitationData.MustBeUpdatable();
			_user = wrapper;

			// For a resident user nothing is computed and ShopTabs stays null.
			if (wrapper.IsResident)
				return;

			// On a fresh instance the Buyable caches are still empty, so this refresh finds
			// nothing to recompute.
			UpdateOnFullUserRefresh();
			InitShopTabs();
		}

		public void UpdateOnFullUserRefresh()
		{
			// Update's result depends only on the cached objects and on enqueueUpdateEvent, which
			// defaults to true here.
			Update(true, true);
		}

		public SceneObject GetBuyingObject(SceneObjectType type)
		{
			// Подарок, сундук, 2 волны плохиша, открываем алмазный сундук, выпадает 3б.
			if (type == null)
				return null;

			// On a miss AddBuyObj is called; for a type of none of its kinds it returns null and
			// caches nothing, so the next call tries again.
			SceneObject obj;
			return _buyingObjects.TryGetValue(type.Id, out obj)
				? obj
				: AddBuyObj(type);
		}

		public Buyable GetBuyable(SceneObject so, bool isInstant)
		{
			Buyable buyable;
			// Created once per object and flag pair; later calls return the same instance, which
			// Update and TryUpdateBuyable keep current.
			if (!_buyablesByInstantAndObject[isInstant].TryGetValue(so, out buyable))
				_buyablesByInstantAndObject[isInstant].Add(so, buyable = MakeBuyable(so, isInstant));

			return buyable;
		}

		private SceneObject AddBuyObj(SceneObjectType sot)
		{
			SceneObject so = null;
			// Kinds are tested in this order and the first true flag picks the factory method.
			if (sot.IsBuilding)
				so = SceneObjectFactory.MakeBuyingBuilding(sot);
			else if (sot.IsTroop)
				so = SceneObjectFactory.MakeBuyingTroops(sot);
			else if (sot.IsTechnology)
				so = SceneObjectFactory.MakeBuyingTechnology(sot);
			else if (sot.IsHeroSkill)
				so = SceneObjectFactory.MakeBuyingHeroSkill(sot);

			if (so != null)
			{
				_buyingObjects[sot.Id] = so;
			}
			return so;
		}

		public void Update(bool updateMissingObjects = false, bool updateAll = false, bool enqueueUpdateEvent = true)
		{
			bool isNeedToInvokeEvent = UpdateObjectsStatus(_buyablesByInstantAndObject[true].Keys);
			// The second set is walked even when the first already reported a change, because |=
			// does not short-circuit.
			isNeedToInvokeEvent |= UpdateObjectsStatus(_buyablesByInstantAndObject[false].Keys);
			// OnBuyingUpdated is enqueued at most once per call, and only when some status
			// changed.
			if (isNeedToInvokeEvent && enqueueUpdateEvent)
			{
				OnBuyingUpdated.Enqueue();
			}
		}

		private bool UpdateObjectsStatus(IEnumerable<SceneObject> objects)
		{
			bool invokeEvent = false;

			foreach (var so in objects)
			{
				// Objects without listeners are skipped and keep their old normalization time, so
				// a later Update still refreshes them once someone subscribes.
				if (!so.BuyableOnChanged.HasSubscribers())
					continue;

				bool isChanged = so.BuyableRaw != null && TryUpdateBuyable(so, so.BuyableRaw);
				// The instant Buyable is refreshed even if the normal one changed; a null raw
				// Buyable counts as unchanged.
				isChanged |= so.InstantBuyableRaw != null && TryUpdateBuyable(so, so.InstantBuyableRaw);

				if (isChanged)
				{
					so.BuyableOnChanged.Enqueue();
					invokeEvent = true;
				}
			}

			return invokeEvent;
		}

		/// <summary>
		/// Проверяет, можно ли добавить имущество в магазин.
		/// При успехе добавляет имущество в соответствующий слот.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public bool TryAddToShopTabs(SceneObjectType type)
		{
			// Each group appears in at most one tab of InitShopTabs, so SingleOrDefault finds one
			// tab or none; a group no tab lists gives false.
			var td = _tabsData.SingleOrDefault(d => d.Groups.Contains((int)type.BuildingInfo.GroupId));
			if (td == null)
				return false;

			var shopTypes = ShopTabs[(int)td.Tab];
			// Types are matched by id, so a type is added once and the event fires only on a real
			// add.
			if (shopTypes.SingleOrDefault(sot => sot.Id == type.Id) == null)
			{
				shopTypes.Add(type);
				OnShopTabChanged.Enqueue(td.Tab);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Проверяет, можно ли убрать имущество из магазина.
		/// При успехе убирает имущество из соответствующего слота.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public bool TryRemoveFromShopTabs(SceneObjectType type)
		{
			// Removal is refused while fewer buildings of the type exist than its sale limit; with
			// limit 3, two built gives 3 > 2 and false, three built lets it go.
			if (type.SaleableInfo.Limit > _user.Sector.GetBuildings(type.Id).Count())
				return false;

			var td = _tabsData.SingleOrDefault(d => d.Groups.Contains((int)type.BuildingInfo.GroupId));
			if (td == null)
				return false;

			var shopTypes = ShopTabs[(int)td.Tab];
			// The event fires only when the type was actually in the list.
			if (shopTypes.Remove(type))
			{
				OnShopTabChanged.Enqueue(td.Tab);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Инициализурет слоты магазина. По имуществу, доступному для покупки
		/// </summary>
		private void InitShopTabs()
		{
			// Runs once; a second call keeps the existing tabs.
			if (ShopTabs != null)
				return;

			ShopTabs = new Dictionary<int, List<SceneObjectType>>();
			_tabsData = new List<ShopTabData>
			{
				new ShopTabData
				{
					Tab = ShopTab.ResourceBuildings,
					Groups = new List<int>{(int)BuildingGroupId.Resource}
				},
				new ShopTabData
				{
					Tab = ShopTab.CommandBuildings,
					Groups = new List<int>{(int)BuildingGroupId.Administrative}
				},
				new ShopTabData
				{
					Tab = ShopTab.MilitaryBuildings,
					Groups = new List<int>{(int)BuildingGroupId.Military}
				},
				new ShopTabData
				{
					Tab = ShopTab.ImprovementBuildings,
					// No building group of the static data is an improvement group, so this tab
					// lists nothing.
					Groups = new List<int>(),
				},
				new ShopTabData
				{
					Tab = ShopTab.DefenseBuildings,
					Groups = new List<int>{(int)BuildingGroupId.Defensive},
				},
			};
			// With this feature flag on, two defensive building types are left out of the defence
			// tab.
			if (AppModel.Settings.Features.FilterTopAchievements)
			{
				var tab = _tabsData.Find(d => d.Tab == ShopTab.DefenseBuildings);
				tab.ExcludeIds = new[]
				{
					BuildingType.TRIARIA,
					BuildingType.HELIX_LAUNCHER
				};
			}

			foreach (var data in _tabsData)
			{
				// Candidates are buildings with sale info whose group belongs to the tab and whose
				// id is not excluded.
				var leveled = StaticData.Current.SceneObjectTypes
					.Where(sot => sot.IsBuilding && sot.SaleableInfo != null
						&& data.Groups.Contains((int)sot.BuildingInfo.GroupId)
						&& (data.ExcludeIds == null || data.ExcludeIds.All(id => id != sot.Id)));

				// Only types below their limit are listed; limit 1 with one already built leaves
				// the type out.
				ShopTabs.Add((int)data.Tab, leveled.Where(
						sot => sot.SaleableInfo.Limit > _user.Sector.GetBuildings(sot.Id).Count()).ToList());
			}
		}

		private Buyable MakeBuyable(SceneObject so, bool isInstant)
		{
			// The missing values are filled before the status, because GetBuyStatus reads them;
			// the stamped time lets TryUpdateBuyable skip it until the time changes.
			var buyable = new Buyable
			{
				NormalizationTime = _user.Normalization.Time,
				IsInstant = isInstant,
				MissingResources = GetMissingResources(so, isInstant),
				MissingObjects = GetMissingObjects(so.RequiredObjects),
				MissingItems = GetMissingConstructionItems(so)
			};

			buyable.Status = GetBuyStatus(so, buyable);
			return buyable;
		}

		public bool TryUpdateBuyable(SceneObject so, Buyable buyable)
		{
			// A Buyable computed at the current normalization time is left as is and reported
			// unchanged.
			if (buyable.NormalizationTime == _user.Normalization.Time)
				return false;

			// BK - 4308
			// BK - 4342
			// BK - 4221
			buyable.NormalizationTime = _user.Normalization.Time;
			// Missing values are refreshed even when the status stays the same; only a status
			// change returns true, so events follow status changes only.
			buyable.MissingResources = GetMissingResources(so, buyable.IsInstant);
			buyable.MissingObjects = GetMissingObjects(so.RequiredObjects);
			buyable.MissingItems = GetMissingConstructionItems(so);

			BuyableStatus status = GetBuyStatus(so, buyable);
			if (buyable.Status != status)
			{
				buyable.Status = status;
				return true;
			}

			return false;
		}

		private BuyableStatus GetBuyStatus(SceneObject so, Buyable buyable)
		{
			// An object at level 0 buys level 1, a new object; higher levels are upgrades.
			int levelToBuy = so.Level+1;

			// BK - 4308
			var saleableInfo = so.Type.SaleableInfo;
			// Checks run in order and the first match wins; a zero limit forbids new objects but
			// still allows upgrades of existing ones.
			if (saleableInfo == null || (levelToBuy == 1 && saleableInfo.Limit == 0))
				return BuyableStatus.CannotBeBought;

			// With LevelsCount 5, an object at level 5 gives levelToBuy 6 and MaximumLevelReached.
			if (levelToBuy > saleableInfo.LevelsCount)
				return BuyableStatus.MaximumLevelReached;

			var levelInfo = saleableInfo.GetLevelInfo(levelToBuy);
			// A null required level means no user level is needed.
			if (levelInfo.RequiredUserLevel != null && _accountData.Level < levelInfo.RequiredUserLevel)
				return BuyableStatus.LowUserLevel;

			// Count limits apply only to new buildings and technologies; limit 2 with two of the
			// type in the sector gives ObjectsLimitReached.
			if (levelToBuy <= 1 && (so.IsTechnology || so.IsBuilding))
			{
				if (so.IsTechnology && _user.Technologies.HasActiveTechnology(so.Type.Id))
					return BuyableStatus.ObjectsLimitReached;

				var sameSo = _user.Sector.GetBuildingsByType(so.Type.Id).ToList();
				// A new building is blocked until every existing one of its type is at its max
				// level.
				if (saleableInfo.RequiresAllExistingMaxLevel && sameSo.Any(o => o.Level != o.MaxLevel))
					return BuyableStatus.ExistingObjectsOfSameTypeShouldHaveMaxLevel;

				if (sameSo.Count >= saleableInfo.Limit)
					return BuyableStatus.ObjectsLimitReached;
			}

			if (buyable.MissingObjects != null)
				return BuyableStatus.RequiredObjectsMissing;

			// An instant buy ignores other objects in progress in the same group, but not this
			// object's own progress.
			if (so.InProgress || (!buyable.IsInstant && ObjectOfSameGroupInProgress(so.Type)))
				return BuyableStatus.ObjectBuyAtOneTimeLimitReached;

			// Reached only if nothing above matched, so missing items are reported as
			// NotEnoughResources too.
			if (buyable.MissingResources != null || buyable.MissingObjects != null || buyable.MissingItems != null)
				return BuyableStatus.NotEnoughResources;

			return BuyableStatus.CanBeBought;
		}

		public bool ObjectOfSameGroupInProgress(SceneObjectType sot)
		{
			if (sot.IsTechnology)
				return _user.Technologies.CheckTechnologyInProgress();
			if (sot.IsBuilding)
			{
				// Non-functional buildings and the extractor rig are never blocked by workers;
				// others are blocked once busy workers reach ConstructionWorkersCount, so 2 busy
				// of 2 gives true.
				var isFunctional = sot.BuildingInfo.IsFunctional;
				if (!isFunctional)
				{
					return false;
				}
				if (sot.Id == BuildingTypeId.BuildingIdExtractorRig)
				{
					return false;
				}
				return _user.Workers.Workers.Count(w => w.State == WorkerState.Busy) >= _constructionData.ConstructionWorkersCount;
			}
			return false;
		}

		/// <summary>
		/// Вернёт ресурсов недостаёт для покупки
		/// </summary>
		/// <returns></returns>
		private Resources GetMissingResources(SceneObject so, bool isInstant = false)
		{
			if (so.Type.SaleableInfo == null)
				return null;

			var price = isInstant
				? _user.Shop.GetInstantPrice(so.Type, so.NextLevel)
				: _user.Shop.GetPrice(so.Type, so.NextLevel);
			if (price == null)
				return null;

			// Works on a copy, so the user's resources stay unchanged; each currency the price
			// does not charge, including amounts below 1 that cast to 0, is zeroed in the copy
			// before the comparison.
			var userResources = _user.Resources.Raw.Clone();
			if (((int)price.GoldMoney) == 0)
			{
				userResources.GoldMoney = 0;
			}
			if (((int)price.Uranium) == 0)
			{
				userResources.Uranium = 0;
			}
			if (((int)price.Titanite) == 0)
			{
				userResources.Titanite = 0;
			}
			if (((int)price.Money) == 0)
			{
				userResources.Money = 0;
			}

			if (userResources.GreaterOrEquals(price))
				return null;

			// здесь возвращаем точное количество недостающих, без округления
			// т.к. при округлении в плюс могут возникать критические баги для оффлайн-покупок
			return price.Substract(_user.Resources.Raw);
		}

		private Dictionary<int, int> GetMissingConstructionItems(SceneObject so)
		{
			if (so.Type.SaleableInfo == null)
				return null;

			// Technologies check research items and everything else construction items; only that
			// one item id is checked.
			int id = so.Type.IsTechnology ? (int)ItemTypeId.TechResearchItem : (int)ItemTypeId.ConstractionItem;
			var count = _user.Items.GetItemsCount(id);
			var levelInfo = so.Type.SaleableInfo.GetLevelInfo(so.NextLevel);
			// Returns the shortfall for that item, so 5 required and 3 held gives {id: 2}; null
			// when the level needs none or enough are held.
			if (levelInfo != null && levelInfo.RequiredItemsCountByTypeId != null
				&& levelInfo.RequiredItemsCountByTypeId.ContainsKey(id)
				&& levelInfo.RequiredItemsCountByTypeId[id] > count)
				return new Dictionary<int, int>()
				{
					{id, levelInfo.RequiredItemsCountByTypeId[id] - count}
				};

			return null;
		}

		public ICollection<RequiredObject> GetMissingObjects(IEnumerable<RequiredObject> objects)
		{
			if (objects == null)
				return null;

			// Null rather than an empty list means nothing is missing, which the null tests in
			// GetBuyStatus rely on.
			var missingObj = objects.Where(o => !_user.Shop.HasRequiredObject(o)).ToList();
			return missingObj.Count == 0 ? null : missingObj;
		}

		public SceneObject GetTheFastestResearchingTecnology()
		{
			// Picks the in-progress researched technology with the least time left, or null when
			// none is in progress.
			return _technologyCenter.ReasearchedTechnologies.Where(t => t.InProgress)
				.OrderBy(t => t.ConstructionInfo.LeftTime).FirstOrDefault();
		}
	}
}
