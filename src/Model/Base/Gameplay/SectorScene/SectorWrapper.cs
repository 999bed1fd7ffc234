/*
 * Editable view of the player's sector that tracks resource collection from buildings and keeps
 * the scene, shop tabs and change events in step. Each click moves stored resources from a
 * building into the player's stock and files a record under the building's id with a rising click
 * id. PurgeClickedBuildings hands the records out and clears them, UndoPurgeClickedBuildings puts
 * them back, and ApplyClickedBuildings replays pending ones onto the buildings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.SectorScene {
public class SectorWrapper : SectorWrapperReadOnly {
	public SectorWrapper(User user, UserWrapper wrapper) : base(user, wrapper) {
	}

	//
	// Data
	//

	public string Name {
		get {
			return Sector.Name;
		}
		set {
			Sector.Name = value;
			OnUserInfoChanged.Enqueue();
		}
	}

	public string Avatar {
		get {
			return Sector.Avatar;
		}
		set {
			Sector.Avatar = value;
			OnUserInfoChanged.Enqueue();
		}
	}

	public List<TroopsKindId> TroopsKindIdsNotAutoHide {
		get {
			return Sector.TroopsKindIdsNotAutoHide;
		}
		set {
			Sector.TroopsKindIdsNotAutoHide = value;
			OnUserInfoChanged.Enqueue();
		}
	}

	/// <summary>
	/// Unlike the other setters here, this one enqueues no change event.
	/// </summary>
	public UserCitySkinData SkinData {
		get {
			return GameData.CitySkinsData;
		}
		set {
			GameData.CitySkinsData = value;
		}
	}

	//
	// Other
	//

	public Resources ClickResourceBuilding(SceneObject building) {
		// When nothing can be collected, the click is still recorded with empty resources while
		// the tutorial reward quest exists; otherwise null is returned and nothing is recorded.
		var resources = ChangeLocalStorage(building);
		if (resources == null) {
			// HACK: "Get reward" quest requires at least one click on any building
			var quest = User.Quests.GetByPrototype(QuestPrototypeId.TutorialGetRewardFromChapter1);
			if (quest != null) {
				resources = new Resources();
			} else {
				return null;
			}
		}

		// The pre-increment gives each new click the next id, so ids rise in click order and
		// PurgeClickedBuildings can sort by them.
		AddToRequestDto(building, ++Sector.LastResourceBuildingClickId, resources);
		return resources.Clone();
	}

	void AddToRequestDto(SceneObject building, long clickId, Resources resources) {
		ClickedBuildingInfo info;
		// Repeat clicks on one building before a purge merge into its existing record: the
		// resources add up and the first click id is kept.
		if (ClickedBuildings.TryGetValue(building.Id, out info)) {
			info.CollectedResources.Add(resources);
		} else {
			ClickedBuildings.Add(building.Id, new ClickedBuildingInfo() {
				BuildingId = building.Id, ClickId = clickId, CollectedResources = resources, Building = building
			});
		}
	}

	Resources ChangeLocalStorage(SceneObject so) {
		if (!so.IsBuilding) {
			return null;
		}
		if (so.BuildingInfo.LocalStorage == null) {
			return null;
		}

		// Headroom is the limit minus what the player holds; e.g. with a money limit of 1000 and
		// 900 held, a store of 250 yields 100 and keeps 150.
		var resLimit = User.Resources.ResourcesLimit.Clone();
		resLimit.Substract(User.Resources.Raw);
		var res = so.BuildingInfo.LocalStorage.Clone();
		res.ThresholdMax(resLimit);
		if (res.Capacity() <= 0) {
			return null;
		}
		// Subtracts the clamped amount from the building's storage.
		so.BuildingInfo.LocalStorage.Substract(res);
		User.Resources.Add(res);
		return res;
	}

	/// <summary>
	/// Takes each pending record's amount from the matching building's storage and adds it to the
	/// player again; buildings without a record or storage are skipped.
	/// </summary>
	public void ApplyClickedBuildings() {
		foreach (var so in Sector.SectorScene.SceneObjects) {
			if (!so.IsBuilding) {
				continue;
			}
			ClickedBuildingInfo info;
			if (!ClickedBuildings.TryGetValue(so.Id, out info)) {
				continue;
			}
			var res = so.BuildingInfo.LocalStorage;
			if (res != null) {
				res.Substract(info.CollectedResources);
				User.Resources.Add(info.CollectedResources);
			}
		}
	}

	// Вызывается когда накануне отсылки запроса на сервер возникло исключение и записи нужно перенести в буфер кликов для повторной отсылки
	public void UndoPurgeClickedBuildings(List<ClickedBuildingInfo> clickedBuildings) {
		// Only records whose click id is above the sector's current last click id come back; e.g.
		// with a last id of 5, records 4, 6 and 7 give 6 and 7. Amounts are recomputed from
		// current storage, and the loop stops at the first building with nothing to collect.
		var curList = clickedBuildings.Where(b => b.ClickId > Sector.LastResourceBuildingClickId).ToList();
		if (curList.Count == 0) {
			return;
		}

		foreach (var info in curList) {
			var so = GetBuilding(info.BuildingId);
			var res = ChangeLocalStorage(so);
			if (res == null) {
				return; // unable to change local storage
			}
			if (!info.ClickId.HasValue) {
				throw new ArgumentException("click id must has value");
			}
			AddToRequestDto(so, info.ClickId.Value, res);
		}
	}

	/// <summary>
	/// Returns null and keeps every record when the buffer is empty or any building was collected
	/// within the configured minimum interval; otherwise stamps collection times, clears the buffer
	/// and returns the records in click-id order.
	/// </summary>
	public List<ClickedBuildingInfo> PurgeClickedBuildings() {
		if (ClickedBuildings.Count == 0) {
			return null;
		}

		List<ClickedBuildingInfo> clickedBuildings = null;

		foreach (var pair in ClickedBuildings) {
			var info = pair.Value;
			var building = info.Building;
			if (building.BuildingInfo.LastTimeCollected != null) {
				var minimumCollectionIntervalMinutes = AppModel.Settings.Features.LocalStorage.MinimumCollectionIntervalMinutes;
				var satisfyForLocalStorage = User.Normalization.Time - building.BuildingInfo.LastTimeCollected.Value > TimeSpan.FromMinutes(minimumCollectionIntervalMinutes);
				if (!satisfyForLocalStorage) {
					Log.Error("PurgeClickedBuildings: ClickedBuilding does not added");
					return null;
				}
			}

			(clickedBuildings ?? (clickedBuildings = new List<ClickedBuildingInfo>())).Add(info);
		}

		if (clickedBuildings != null) {
			foreach (var info in clickedBuildings) {
				info.Building.BuildingInfo.LastTimeCollected = User.Normalization.Time;
				ClickedBuildings.Remove(info.BuildingId);
			}
			clickedBuildings.Sort((lhs, rhs) => lhs.ClickId.HasValue && rhs.ClickId.HasValue ? lhs.ClickId.Value.CompareTo(rhs.ClickId.Value) : 0);
		}

		return clickedBuildings;
	}

	public void PlaceObject(SceneObject obj) {
		Scene.SceneObjects.Add(obj);
		User.Buying.TryRemoveFromShopTabs(obj.Type);
		OnObjectAdded(obj);
	}
	public void RemoveSceneObject(SceneObject obj) {
		Scene.SceneObjects.Remove(obj);
		User.Buying.TryAddToShopTabs(obj.Type);
		OnObjectRemoved(obj);
	}

	public void OnObjectAdded(SceneObject obj) {
		OnBuildingsAdded.Enqueue(obj);
	}
	public void OnObjectRemoved(SceneObject obj) {
		OnBuildingsRemoved.Enqueue(obj);
	}

	public void UpdateSector(Scene newScene, List<long> deletedObjectIds) {
		var dict = new Dictionary<long, SceneObject>();
		foreach(var o in newScene.SceneObjects) {
			dict[o.Id] = o;
		}

		// Iterates a copy because RemoveSceneObject changes the list. Deleted ids are removed only
		// if deletable or not functional, and deletable ones are remembered as deleted by the
		// user; every other object must have a match by id in newScene, or the lookup throws.
		foreach (var o in Scene.SceneObjects.ToArray()) {
			if (deletedObjectIds != null && deletedObjectIds.Contains(o.Id)) {
				if (o.Type.BuildingInfo.CanBeDeleted || !o.Type.BuildingInfo.IsFunctional) {
					RemoveSceneObject(o);
					if (o.Type.BuildingInfo.CanBeDeleted) {
						MarkBuildingDeletedByUser(o.TypeId);
					}
				}
			} else {
				o.GraphicsInfo = dict[o.Id].GraphicsInfo;
			}
		}
	}


	public void MarkBuildingDeletedByUser(long buildingTypeId) {
		if (Sector.BuildingsDeletedByUserTypeIds == null) {
			Sector.BuildingsDeletedByUserTypeIds = new List<long>();
		}
		if (!Sector.BuildingsDeletedByUserTypeIds.Contains(buildingTypeId)) {
			Sector.BuildingsDeletedByUserTypeIds.Add(buildingTypeId);
		}
	}
}
}
