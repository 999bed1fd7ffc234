/*
 * Runs the Senate building form with three tabs, of which only the one chosen by TabIndex is
 * enabled at a time. Initialize requires the user's Senate building and throws without it. Each
 * refresh and each TabIndex change calls SetTab, which disables the previous tab context and
 * enables the new one.
 */
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System;
using System.ComponentModel;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Users.Data;


namespace Assets.ViewModel.Base.Forms.Senate
{
	public class SenateContext : FormContext<SenateContext>
	{
		public readonly BuildingInfo.BuildingInfoTabContext BuildingInfoTab = new BuildingInfo.BuildingInfoTabContext();

		public readonly SenateUserStatsTabContext SectorInfoTab = new SenateUserStatsTabContext();

		public readonly SenateWorldSelectTabContext WorldSelect = new SenateWorldSelectTabContext();

		/// <summary>
		/// The default is 1, which is the SectorInfo tab.
		/// </summary>
		public readonly IntProperty TabIndex = new IntProperty(1);

		public readonly BoolProperty IsWorldSelectDisabled = new BoolProperty();

		/// <summary>
		/// The currently active tab. Enabling or disabling the form affects only this child.
		/// </summary>
		private IContext _context;

		private readonly SceneObjectFinder _soFinder = new SceneObjectFinder();

		public enum Tab
		{
			BuildingInfo = 0,
			SectorInfo = 1,
			Worlds = 2
		}

		protected override void Initialize(UserReadContext user)
		{
			WorldSelect.Init();

			SceneObject building = user.Sector.GetBuildingByType(BuildingTypeId.BuildingIdSenate, 0);
			if (building == null)
			{
				throw new Exception("SceneObject not found");
			}
			_soFinder.SetObject(building);
			TitleText.Set(Localization.Get("forms-formSenate_title"));
		}

		protected override void EnableChildren()
		{
			if (_context != null)
				_context.Enable();
		}

		protected override void DisableChildren()
		{
			if (_context != null)
				_context.Disable();
		}

		protected override void OnEnabled()
		{
			// Removed again in OnDisabled, so repeated enabling never stacks handlers.
			TabIndex.OnChange += SetTab;
		}

		protected override void OnDisabled()
		{
			TabIndex.OnChange -= SetTab;
		}

		protected override void Refresh(UserReadContext user)
		{
			IsWorldSelectDisabled.Set(Model.Base.AppModel.Settings.Features.MultiServerIsDisabled);
			SetTab();
		}

		private void SetTab()
		{
			// The previous tab is turned off before the switch so that two tabs are never active
			// together.
			if (_context != null)
				_context.Disable();

			Tab tab = (Tab)TabIndex.Value;
			// When multi-server is disabled, a request for the Worlds tab falls back to
			// SectorInfo.
			if (IsWorldSelectDisabled && tab == Tab.Worlds)
				tab = Tab.SectorInfo;

			switch (tab)
			{
				case Tab.BuildingInfo:
					// The building tab is given the current instance of the Senate object each
					// time it is shown.
					BuildingInfoTab.Set(_soFinder.GetCorrespondingObject());
					_context = BuildingInfoTab;
					break;
				case Tab.SectorInfo:
					_context = SectorInfoTab;
					break;
				case Tab.Worlds:
					_context = WorldSelect;
					break;
				default:
					// Any other index, such as 3, throws.
					throw new InvalidEnumArgumentException("Invalid tab index in Senate form context");
			}
			if (_context != null)
				_context.Enable();
		}
	}
}
