using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.DropDown;
using Assets.ViewModel.Base.Forms.CommandCenter.Locations;

namespace Assets.ViewModel.Base.Forms.Radar
{
	/// <summary>
	/// Lists mines within the radar's range, filtered by the drop-down selection and sorted nearest
	/// first.
	/// </summary>
	public class RadarMinesContext : RefreshableContext
	{
		public readonly Collection<LocationItemContext> Collection = new Collection<LocationItemContext>();

		public readonly IntProperty FoundCount = new IntProperty();

		public readonly BoolProperty NoLocations = new BoolProperty();

		public readonly StringProperty SearchRadius = new StringProperty();

		public readonly DropDownMenuContext MineTypes = new DropDownMenuContext();

		private readonly SceneObjectFinder _radarBuildingFinder = new SceneObjectFinder();

		protected override void Subscribe(UserReadContext user)
		{
			MineTypes.OnItemSelected += OnMinesTypeClick;
			Subscriber.Enable(user.Locations.LocationsChanged);
			Subscriber.Enable(user.Locations.RadarLocationLoaded);
			Subscriber.Enable(user.Experience.OnLevelChanged);
		}

		public void Set(SceneObject radarBuildingRef)
		{
			_radarBuildingFinder.SetObject(radarBuildingRef);
			// The order of these keys must match the index cases in CheckResourceType, with index
			// 0 meaning all types.
			string[] resources = new string[7] { "forms-formRadar_grouopRadar_type_all", "forms-formRadar_grouopRadar_type_uranium", "forms-formRadar_grouopRadar_type_titanium", "forms-formRadar_grouopRadar_type_money", "forms-formRadar_grouopRadar_type_crystalls", "forms-formRadar_grouopRadar_type_bioplasm", "forms-formRadar_grouopRadar_type_artifacts" };
			MineTypes.Set(resources.Select((string filter) => new DropDownItemContext.DropdownItemState
			{
				SpriteName = string.Empty,
				Text = filter
			}).ToList(), 0);
			MarkAsDirty();
		}

		protected override void Refresh(UserReadContext user)
		{
			SceneObject correspondingObject = _radarBuildingFinder.GetCorrespondingObject(user);
			if (correspondingObject == null)
			{
				return;
			}
			// The radius depends on the radar's current level; without one, no mine passes the
			// filter.
			int? mineRadarRadius = correspondingObject.GetBuildingLevelInfo().MineRadarRadius;
			if (mineRadarRadius.HasValue)
			{
				SearchRadius.Set(Localizer.Instance.Localize("forms-formRadar_grouopRadar_distance", mineRadarRadius.Value));
			}
			List<LocationNote> availableMines = AppModel.LocationNotes.GetAvailableMines();
			// Mines are kept only if they match the selected type, lie inside the radius and may
			// be raided at the player's level, and are then sorted by the same distance measure.
			List<LocationItemContext> items = availableMines.Where((LocationNote note) => note.IsMine && CheckResourceType(note.MineInfo.TypeId) && mineRadarRadius.HasValue && UnitWrapperReadOnly.GetDistance(user.MapPos, note.MapPos) <= (double)mineRadarRadius && LocationNoteManager.AllowAttackRaidByLevel(user, note)).OrderBy((LocationNote note) => UnitWrapperReadOnly.GetDistance(user.MapPos, note.MapPos)).Select((LocationNote note) => new LocationItemContext(note))
				.ToList();
			FoundCount.Set(items.Count);
			NoLocations.Set(FoundCount == 0);
			Collection.Set(items);
		}

		private void OnMinesTypeClick()
		{
			using (UserReadContext user = AppModel.ReadUser())
			{
				Refresh(user);
			}
		}

		private bool CheckResourceType(int typeId)
		{
			// Mine types with no resource type never appear, even when the filter is set to all.
			ResourceTypeId? resourceType = StaticData.Current.MineData.GetMineType(typeId).ResourceType;
			if (!resourceType.HasValue)
			{
				return false;
			}
			ResourceTypeId value = resourceType.Value;
			switch (MineTypes.Index)
			{
			case 0:
				return true;
			case 1:
				return value == ResourceTypeId.Uranium;
			case 2:
				return value == ResourceTypeId.Titanite;
			case 3:
				return value == ResourceTypeId.Money;
			case 4:
				return value == ResourceTypeId.GoldMoney;
			case 5:
				return value == ResourceTypeId.Biochips;
			case 6:
				return value == ResourceTypeId.Artifacts;
			default:
				return false;
			}
		}
	}
}
