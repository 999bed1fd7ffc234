/*
 * Drives the radar building's form. Its four tabs share one TabIndex, and changing that index
 * disables the previous tab's context and enables the one for the new index, so only the visible
 * tab is active. Initialize needs a radar building in the sector and hands it to the info, raid
 * and mine tabs. The monsters tab is reset to the user's map position and asked for data each time
 * the form is enabled. ValidateOpened runs before opening: it requests radar locations when a
 * radar exists and otherwise offers the building shop.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Radar
{
	public class RadarContext : FormContext<RadarContext.State>
	{
		/// <summary>
		/// Each value doubles as the TabIndex integer and is mapped to a child context in
		/// GetTabContext.
		/// </summary>
		public enum Tab
		{
			RadarInfo,
			RadarLocations,
			RadarMines,
			RadarMonsters,
			/// <summary>
			/// The building's own tab, opened from the sector.
			/// </summary>
			Timing = RadarInfo
		}

		public class State
		{
			public Tab TabToOpen = Tab.RadarLocations;

			/// <summary>
			/// When null, the form keeps its default back behaviour; otherwise the value is copied
			/// into CanGoBack.
			/// </summary>
			public bool? NeedToGoBack;
		}

		public readonly BuildingInfoTabContext BuildingInfoTab = new BuildingInfoTabContext();

		public readonly RadarMinesContext Mines = new RadarMinesContext();

		public readonly RadarRaidLocationsContext RaidLocations = new RadarRaidLocationsContext();

		public readonly RadarMonstersContext Monsters = new RadarMonstersContext();

		public readonly IntProperty TabIndex = new IntProperty();

		/// <summary>
		/// The context of the enabled tab. It is null before the first tab change and for any index
		/// GetTabContext does not map.
		/// </summary>
		private IContext _currentContext;

		protected override void Initialize(UserReadContext user)
		{
			CheckEmptyState();
			SceneObject building = user.Sector.GetBuildingByType(BuildingTypeId.BuildingIdIndustrialRadar, 0);
			if (building == null)
			{
				// The form cannot work without the radar building, so opening it without one fails
				// here.
				throw new NullReferenceException("Radar sceneObject not found");
			}
			// The handler is attached before the initial TabIndex.Set below, so a change raised by
			// that call selects the starting tab's context.
			TabIndex.OnChange += TabIndexOnOnChange;
			BuildingInfoTab.Set(building);
			RaidLocations.Set(building);
			Mines.Set(building);
			TitleText.Set(Localization.Get("forms-formRadar_title"));
			TabIndex.Set((int)CurrentState.TabToOpen);
			if (CurrentState.NeedToGoBack.HasValue)
			{
				CanGoBack.Set(CurrentState.NeedToGoBack.Value);
			}
		}

		protected override void EnableChildren()
		{
			// Only the current tab follows the form's enable state; the other tabs stay disabled.
			if (_currentContext != null)
			{
				_currentContext.Enable();
			}
		}

		protected override void DisableChildren()
		{
			if (_currentContext != null)
			{
				_currentContext.Disable();
			}
		}

		public override void OnCloseClick()
		{
			// Pairs with the subscription made in Initialize.
			TabIndex.OnChange -= TabIndexOnOnChange;
			base.OnCloseClick();
		}

		protected override void OnEnabled()
		{
			base.OnEnabled();
			using (UserReadContext userReadContext = AppModel.ReadUser())
			{
				// The monsters tab is re-centred on the user's current map position each time the
				// form is enabled, before the request is sent.
				Monsters.Reset(userReadContext.MapPos);
			}
			Monsters.RequestRadarMonsters();
		}

		protected override void OnDisabled()
		{
			// Clears the known monsters held by the location notes when the form stops being
			// active.
			AppModel.LocationNotes.ResetKnownMonsters();
			base.OnDisabled();
		}

		private void TabIndexOnOnChange()
		{
			if (_currentContext != null)
			{
				_currentContext.Disable();
			}
			// Casting the index back to Tab means an index outside the enum yields no context, and
			// no tab is enabled.
			_currentContext = GetTabContext((Tab)TabIndex.Value);
			if (_currentContext != null)
			{
				_currentContext.Enable();
			}
		}

		private IContext GetTabContext(Tab tab)
		{
			switch (tab)
			{
			case Tab.RadarInfo:
				return BuildingInfoTab;
			case Tab.RadarLocations:
				return RaidLocations;
			case Tab.RadarMines:
				return Mines;
			case Tab.RadarMonsters:
				return Monsters;
			default:
				return null;
			}
		}

		public static bool ValidateOpened(object state)
		{
			SceneObject sceneObject;
			using (UserReadContext userReadContext = AppModel.ReadUser())
			{
				// Checks for any radar building with GetBuildings, whereas Initialize looks it up
				// with GetBuildingByType and 0.
				sceneObject = userReadContext.Sector.GetBuildings(BuildingTypeId.BuildingIdIndustrialRadar).FirstOrDefault();
			}
			if (sceneObject != null)
			{
				// The radar locations request is sent before the form opens, and the method
				// returns true.
				new GetRadarLocationsCmd().Execute();
				return true;
			}
			// Without a radar, a message box offers the building shop, which opens when the dialog
			// result is Ok; the radar form itself is not opened.
			AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-radar-openRadarMissingError"), DialogResult.GoToBuildingShop, true, delegate(DialogResult result)
			{
				if (result == DialogResult.Ok)
				{
					AppViewModel.Forms.Open(FormType.BuildingShopForm, new BuildingShop.BuildingShopContext.State());
				}
			});
			return false;
		}
	}
}
