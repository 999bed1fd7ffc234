/*
 * Finders remember the identifying keys of a game object and later look up the instance matching
 * those keys in a user read context. SetObject captures the keys, Reset clears them, and
 * GetCorrespondingObject(user) searches the matching user collection. It returns null when no keys
 * are set or nothing matches. SceneObjectFinder chooses one of three lookup strategies when the
 * object is set and keeps only that strategy.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;

namespace Assets.Model.Base.Common.Misc
{
	public abstract class ObjectFinderBase<T>
	{
		public abstract void SetObject(T obj);

		public abstract void Reset();

		public abstract T GetCorrespondingObject(UserReadContext user);

		/// <summary>
		/// Opens a read context for the current user and disposes it before returning, so only the
		/// found object leaves the using block.
		/// </summary>
		public T GetCorrespondingObject()
		{
			T correspondingObject;
			using (UserReadContext user = AppModel.ReadUserOrUseCurrent())
			{
				correspondingObject = GetCorrespondingObject(user);
			}
			return correspondingObject;
		}
	}
	public class UnitFinder : ObjectFinderBase<Unit>
	{
		/// <summary>
		/// The unit id, owner id and target id are captured by SetObject, and all three must be set
		/// for a lookup to run.
		/// </summary>
		private long? _unitId;

		private long? _ownerId;

		private long? _targetId;

		/// <summary>
		/// This field and _ownerMapPos are overwritten only when the unit passed to SetObject has a
		/// troops payload, and Reset leaves both unchanged.
		/// </summary>
		private bool _isShadow;

		private MapPos _ownerMapPos;

		public override void SetObject(Unit obj)
		{
			if (obj != null)
			{
				_unitId = obj.UnitId;
				_ownerId = obj.OwnerUserId;
				_targetId = obj.TargetUserId;
				if (obj.TroopsPayload != null)
				{
					_isShadow = obj.TroopsPayload.IsShadow;
					_ownerMapPos = MapPos.Clone(obj.OwnerMapPos);
				}
			}
		}

		public override void Reset()
		{
			_unitId = null;
			_ownerId = null;
			_targetId = null;
		}

		/// <summary>
		/// Searches the user's own units first. If nothing matches and the target id is negative,
		/// it searches the units of the location whose id is the negated target id, so target -42
		/// looks in user.Locations[42].
		/// </summary>
		public override Unit GetCorrespondingObject(UserReadContext user)
		{
			if (!_unitId.HasValue || !_ownerId.HasValue || !_targetId.HasValue)
			{
				return null;
			}
			Unit unit = Search(user.Units.Get());
			if (unit != null)
			{
				return unit;
			}
			// The HasValue check already passed above, so only a negative target id goes on to the
			// location lookup.
			if (!_targetId.HasValue || _targetId >= 0)
			{
				return null;
			}
			Location fakeLocation = user.Locations[-_targetId.Value];
			// A missing location, game data, world data or unit list ends the search with null.
			if (fakeLocation == null || fakeLocation.GameData == null || fakeLocation.GameData.WorldData == null || fakeLocation.GameData.WorldData.Units == null)
			{
				return null;
			}
			return Search(fakeLocation.GameData.WorldData.Units);
		}

		/// <summary>
		/// Returns the first unit whose unit, owner and target ids all equal the stored ones. For
		/// shadow units, the owner map position must also be equal.
		/// </summary>
		private Unit Search(IEnumerable<Unit> units)
		{
			if (_isShadow)
			{
				return units.FirstOrDefault((Unit unit) => unit.UnitId == _unitId.GetValueOrDefault() && _unitId.HasValue && unit.OwnerUserId == _ownerId.GetValueOrDefault() && _ownerId.HasValue && unit.TargetUserId == _targetId.GetValueOrDefault() && _targetId.HasValue && _ownerMapPos != null && _ownerMapPos.Equals(unit.OwnerMapPos));
			}
			return units.FirstOrDefault((Unit unit) => unit.UnitId == _unitId.GetValueOrDefault() && _unitId.HasValue && unit.OwnerUserId == _ownerId.GetValueOrDefault() && _ownerId.HasValue && unit.TargetUserId == _targetId.GetValueOrDefault() && _targetId.HasValue);
		}
	}
	public class TroopsOrderFinder : ObjectFinderBase<TroopsOrder>
	{
		private long? _id;

		public override void SetObject(TroopsOrder obj)
		{
			if (obj != null)
			{
				_id = obj.Id;
			}
		}

		public override void Reset()
		{
			_id = null;
		}

		/// <summary>
		/// Linear search of the factory orders, where the first order with the stored id wins.
		/// </summary>
		public override TroopsOrder GetCorrespondingObject(UserReadContext user)
		{
			if (_id.HasValue)
			{
				return user.Troops.Factory.Orders.FirstOrDefault((TroopsOrder order) => order.Id == _id.GetValueOrDefault() && _id.HasValue);
			}
			return null;
		}
	}
	public class QuestStateFinder : ObjectFinderBase<QuestState>
	{
		private int? _questId;

		private int? _questPrototypeId;

		public override void SetObject(QuestState obj)
		{
			if (obj != null)
			{
				_questId = obj.QuestId;
				_questPrototypeId = obj.PrototypeId;
			}
		}

		public void SetQuestPrototypeId(QuestPrototypeId prototypeId)
		{
			SetQuestPrototypeId((int)prototypeId);
		}

		/// <summary>
		/// Both setters clear both keys first, so only the key just given drives the lookup.
		/// </summary>
		public void SetQuestPrototypeId(int prototypeId)
		{
			Reset();
			_questPrototypeId = prototypeId;
		}

		public void SetQuestId(int questId)
		{
			Reset();
			_questId = questId;
		}

		public override void Reset()
		{
			_questId = null;
			_questPrototypeId = null;
		}

		/// <summary>
		/// SetObject stores both keys, and in that case the quest id takes priority over the
		/// prototype id.
		/// </summary>
		public override QuestState GetCorrespondingObject(UserReadContext user)
		{
			if (!_questId.HasValue && !_questPrototypeId.HasValue)
			{
				return null;
			}
			return (!_questId.HasValue) ? user.Quests.GetStateByPrototype(_questPrototypeId.Value) : user.Quests.GetStateById(_questId.Value);
		}
	}
	public class LocationFinder : ObjectFinderBase<Location>
	{
		private long? _locationId;

		public override void SetObject(Location obj)
		{
			if (obj != null)
			{
				_locationId = obj.Id;
			}
		}

		public override void Reset()
		{
			_locationId = null;
		}

		/// <summary>
		/// Looks only in CachedLocations, and a FindIndex result of -1 means no cached location has
		/// the stored id.
		/// </summary>
		public override Location GetCorrespondingObject(UserReadContext user)
		{
			if (!_locationId.HasValue)
			{
				return null;
			}
			int index = user.Locations.CachedLocations.FindIndex((Location location) => _locationId.GetValueOrDefault() == location.Id && _locationId.HasValue);
			if (index == -1)
			{
				return null;
			}
			return user.Locations.CachedLocations[index];
		}
	}
	public class SceneObjectFinder : ObjectFinderBase<SceneObject>
	{
		/// <summary>
		/// Each getter holds just enough to find its object again: a type id for shop purchases and
		/// technologies, or an object id for buildings.
		/// </summary>
		private interface ISceneObjectGetterBase
		{
			SceneObject GetSceneObjectFromUser(UserReadContext user);
		}

		private class ShopBuyingSceneObjectGetter : ISceneObjectGetterBase
		{
			private readonly int _soTypeId;

			public ShopBuyingSceneObjectGetter(SceneObject so)
			{
				_soTypeId = so.TypeId;
			}

			public ShopBuyingSceneObjectGetter(SceneObjectType sot)
			{
				_soTypeId = sot.Id;
			}

			public SceneObject GetSceneObjectFromUser(UserReadContext user)
			{
				SceneObject result = null;
				// A type id that static data does not know gives null instead of a buying object.
				SceneObjectType objectType = StaticData.GetObjectType(_soTypeId);
				if (objectType != null)
				{
					result = user.Buying.GetBuyingObject(objectType);
				}
				return result;
			}
		}

		private class BuildingSceneObjectGetter : ISceneObjectGetterBase
		{
			private readonly long _sceneObjectId;

			public BuildingSceneObjectGetter(SceneObject so)
			{
				_sceneObjectId = so.Id;
			}

			public SceneObject GetSceneObjectFromUser(UserReadContext user)
			{
				return user.Sector.GetBuilding(_sceneObjectId);
			}
		}

		private class TechnologySceneObjectGetter : ISceneObjectGetterBase
		{
			private readonly int _soTypeId;

			public TechnologySceneObjectGetter(SceneObject so)
			{
				_soTypeId = so.TypeId;
			}

			public SceneObject GetSceneObjectFromUser(UserReadContext user)
			{
				return user.Technologies[_soTypeId];
			}
		}

		private ISceneObjectGetterBase _soGetter;

		/// <summary>
		/// Technologies are checked first, so a technology with a negative id still uses the
		/// technology getter. Other objects with a negative id are treated as shop purchases looked
		/// up by type, and the rest as sector buildings looked up by id.
		/// </summary>
		public override void SetObject(SceneObject so)
		{
			if (so != null)
			{
				Reset();
				if (so.IsTechnology)
				{
					_soGetter = new TechnologySceneObjectGetter(so);
				}
				else if (so.Id < 0)
				{
					_soGetter = new ShopBuyingSceneObjectGetter(so);
				}
				else
				{
					_soGetter = new BuildingSceneObjectGetter(so);
				}
			}
		}

		/// <summary>
		/// Targets a shop purchase by its type alone, without needing a scene object instance.
		/// </summary>
		public void SetShopSceneObjectByType(SceneObjectType sot)
		{
			if (sot != null)
			{
				Reset();
				_soGetter = new ShopBuyingSceneObjectGetter(sot);
			}
		}

		public override void Reset()
		{
			_soGetter = null;
		}

		/// <summary>
		/// With no getter set, as after Reset, the result is null.
		/// </summary>
		public override SceneObject GetCorrespondingObject(UserReadContext user)
		{
			return (_soGetter != null) ? _soGetter.GetSceneObjectFromUser(user) : null;
		}
	}
}
