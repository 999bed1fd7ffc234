using System;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.Model.Base;
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.Forms.ScientificCenter
{
	/// <summary>
	/// Research-centre form with a building info tab and a technology tree tab; the chosen tab and
	/// scroll request live in State.
	/// </summary>
	public class ScientificCenterContext : FormContext<ScientificCenterContext.State>
	{
		private const int ScientificCenterTypeId = 127;

		private IContext _currentTab;
		private UserRef<Model.Base.Gameplay.Common.SceneObjects.SceneObject> _objectRef;

		public readonly Property<int> TabIndex = new Property<int>();
		public readonly BuildingInfoTabContext BuildingInfo = new BuildingInfoTabContext();
		public readonly TechTreeContext TechTree = new TechTreeContext();

		public ScientificCenterContext()
		{
		}

		protected override void OnEnabled()
		{
			TechTree.IsScrollTop.Set(CurrentState == null || CurrentState.ScrollTop);
		}

		protected override void OnDisabled()
		{
			// Scrolling to top happens only on the first show after ScrollTop is requested.
			CurrentState.ScrollTop = false;
		}

		protected override void Initialize(UserReadContext user)
		{
			TabIndex.OnChange += TabIndexOnChange;

			if (!AppModel.IsActive)
				MarkAsDirty();
		}

		protected override void Refresh(UserReadContext user)
		{
			if (AppModel.IsActive && Model.Base.Gameplay.Static.StaticData.Current == null)
				throw new InvalidOperationException("Cannot init ScientificCenter without StaticData");

			// Takes the first centre of its type; the form cannot work without one, so it throws.
			var so = user.Sector.GetBuildingByType(ScientificCenterTypeId, 0);
			if (so == null)
				throw new NullReferenceException("ScientificCenter SceneObject not found");
			_objectRef = new UserRef<Model.Base.Gameplay.Common.SceneObjects.SceneObject>(user, so);

			// A quest aimed at this building forces the info tab and ignores the stored tab.
			var tab = Forms.Questinfo.QuestsUtils.CheckTargetBuilding(user, ScientificCenterTypeId) ? 0 : (int)CurrentState.TabToOpen;
			// Set returns false when the value is unchanged, so the handler is called by hand to
			// still build the tab.
			if (!TabIndex.Set(tab))
				TabIndexOnChange();
		}

		private void TabIndexOnChange()
		{
			if (_currentTab != null)
				_currentTab.Disable();

			var tab = (Tab)TabIndex.Value;
			// Saved so reopening the form returns to the same tab.
			CurrentState.TabToOpen = tab;
			switch (tab)
			{
				case Tab.Info:
					TitleText.SetLocalizedValue("forms-scientificCenter-header");
					BuildingInfo.Set(_objectRef);
					_currentTab = BuildingInfo;
					break;
				case Tab.TechTree:
					TitleText.SetLocalizedValue("forms-scientificCenter-technologies");
					_currentTab = TechTree;

					if (CurrentState.ScrollIndex.HasValue)
						TechTree.Set(CurrentState.ScrollIndex.Value);
					break;
				default:
					throw new InvalidOperationException(string.Format("Tab {0} is not exists", tab));
			}

			if (_currentTab != null)
				_currentTab.Enable();
		}

		protected override void EnableChildren()
		{
			if (_currentTab != null)
				_currentTab.Enable();
		}

		protected override void DisableChildren()
		{
			if (_currentTab != null)
				_currentTab.Disable();
		}

		public enum Tab
		{
			Info,
			TechTree
		}
		public class State
		{
			public Tab TabToOpen;
			public int? ScrollToSceneObjectTypeId;
			public int? ScrollIndex;
			public bool ScrollTop;
		}
	}
}
