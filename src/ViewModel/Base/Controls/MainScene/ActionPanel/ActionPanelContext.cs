using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.GlobalEventsNotification;

namespace Assets.ViewModel.Base.Controls.MainScene.ActionPanel
{
	/// <summary>
	/// Minimisable panel with five tabs. The list is rebuilt only while the panel is expanded.
	/// </summary>
	public class ActionPanelContext : RefreshableContext
	{
		/// <summary>
		/// The values are used as tab indices, so they must match the 0..4 range checked in
		/// IsCorrectTabIndex.
		/// </summary>
		public enum ActionPanelType
		{
			Construction = 0,
			Technologies = 1,
			Tracking = 2,
			Troops = 3,
			Caravans = 4
		}

		/// <summary>
		/// Localised once, when the instance is created. It is a format string whose {0} is filled
		/// with each tab's postfix.
		/// </summary>
		private readonly string _emptyLabelPrefix = Model.Base.Common.Localization.Localizer.Instance.Localize("controls-actionBrief_hint-text_empty_template");

		public readonly BoolProperty IsMinimized = new BoolProperty(true);

		public readonly BoolProperty IsEmptyTable = new BoolProperty(true);

		public readonly IntProperty TabIndex = new IntProperty(UnselectedIndex);

		public readonly Collection<ActionProgressContextBase> ActionItems = new Collection<ActionProgressContextBase>();

		public readonly StringProperty ConstructionTabEmptyLabel = new StringProperty();
		public readonly StringProperty TechnologiesTabEmptyLabel = new StringProperty();
		public readonly StringProperty TrackingTabEmptyLabel = new StringProperty();
		public readonly StringProperty TroopsTabEmptyLabel = new StringProperty();
		public readonly StringProperty CaravansTabEmptyLabel = new StringProperty();

		public readonly ActionProgressBuildingUpdatableContext ConstructionAction = new ActionProgressBuildingUpdatableContext();
		public readonly ActionProgressTechnologyUpdatableContext TechnologyAction = new ActionProgressTechnologyUpdatableContext();
		public readonly ActionProgressTrackingUpdatableContext TrackingAction = new ActionProgressTrackingUpdatableContext();
		public readonly ActionProgressTroopsOrderUpdatableContext TroopsOrderAction = new ActionProgressTroopsOrderUpdatableContext();
		public readonly ActionProgressCaravanUpdatableContext CaravanAction = new ActionProgressCaravanUpdatableContext();

		public readonly GlobalEventsNotificationContext ConstructionGlobalEventsNotification = new GlobalEventsNotificationContext(Quest.GlobalEventNotificationKey.BuildingShop);
		public readonly GlobalEventsNotificationContext TechnologyGlobalEventsNotification = new GlobalEventsNotificationContext(Quest.GlobalEventNotificationKey.Technology);
		public readonly GlobalEventsNotificationContext TrackingGlobalEventsNotification = new GlobalEventsNotificationContext(Quest.GlobalEventNotificationKey.Movement);
		public readonly GlobalEventsNotificationContext TroopsGlobalEventsNotification = new GlobalEventsNotificationContext(Quest.GlobalEventNotificationKey.UnitShop);
		public readonly GlobalEventsNotificationContext CaravanGlobalEventsNotification = new GlobalEventsNotificationContext(Quest.GlobalEventNotificationKey.Caravans);

		/// <summary>
		/// Marks that no tab is selected. Its value must stay outside 0..4.
		/// </summary>
		private const int UnselectedIndex = -1;

		private ActionPanelType _selectedPanel;

		protected override void OnEnabled()
		{
			AppViewModel.OpenActionPanelRequested += OpenPanel;
			AppViewModel.CloseActionPanelRequested += ClosePanel;
		}

		/// <summary>
		/// Subscribes only while enabled. Disabling also collapses the panel and clears the tab, so
		/// re-enabling starts minimised.
		/// </summary>
		protected override void OnDisabled()
		{
			AppViewModel.OpenActionPanelRequested -= OpenPanel;
			AppViewModel.CloseActionPanelRequested -= ClosePanel;

			IsMinimized.Set(true);
			TabIndex.Set(UnselectedIndex);
		}

		/// <summary>
		/// An invalid tab id still expands the panel but keeps the current tab.
		/// </summary>
		private void OpenPanel(int tabId)
		{
			if (IsCorrectTabIndex(tabId))
				TabIndex.Set(tabId);

			IsMinimized.Set(false);
		}

		private void ClosePanel()
		{
			IsMinimized.Set(true);
		}

		protected override void Initialize(UserReadContext user)
		{
			ConstructionTabEmptyLabel.Set(string.Format(_emptyLabelPrefix, Model.Base.Common.Localization.Localizer.Instance.Localize("controls-actionBrief_hint-postfix_empty_construction")));
			TechnologiesTabEmptyLabel.Set(string.Format(_emptyLabelPrefix, Model.Base.Common.Localization.Localizer.Instance.Localize("controls-actionBrief_hint-postfix_empty_tech")));
			TrackingTabEmptyLabel.Set(string.Format(_emptyLabelPrefix, Model.Base.Common.Localization.Localizer.Instance.Localize("controls-actionBrief_hint-postfix_empty_tracking")));
			TroopsTabEmptyLabel.Set(string.Format(_emptyLabelPrefix, Model.Base.Common.Localization.Localizer.Instance.Localize("controls-actionBrief_hint-postfix_empty_troops")));
			CaravansTabEmptyLabel.Set(string.Format(_emptyLabelPrefix, Model.Base.Common.Localization.Localizer.Instance.Localize("controls-actionBrief_hint-postfix_empty_caravans")));
			// Subscribed after the labels are set, because a tab change can trigger a refresh.
			TabIndex.OnChange += OnTabChanged;
		}

		/// <summary>
		/// The table is rebuilt only while expanded, and a hidden panel ignores change events. For
		/// this reason, expanding it has to mark it dirty or show it.
		/// </summary>
		protected override void Refresh(UserReadContext user)
		{
			if (!IsMinimized)
				UpdateTable(user, _selectedPanel);
		}

		/// <summary>
		/// These events mark the panel dirty. The caravan list reads units, so unit events cover
		/// trading moves as well.
		/// </summary>
		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Units.OnUnitStateChanged);
			Subscriber.Enable(user.Units.OnUnitRemoved);
			Subscriber.Enable(user.Troops.OnTroopsChanged);
			Subscriber.Enable(user.Troops.Factory.OnTroopsOrderChanged);
			Subscriber.Enable(user.Sector.OnBuildingFinished);
			Subscriber.Enable(user.Sector.OnBuildingsAdded);
			Subscriber.Enable(user.Sector.OnBuildingsRemoved);
			Subscriber.Enable(user.Sector.OnBuildingStarted);
			Subscriber.Enable(user.Technologies.OnChanged);
		}

		/// <summary>
		/// Minimising clears the selected tab, and OnTabChanged then empties the list.
		/// </summary>
		public void OnShowHidePressed()
		{
			IsMinimized.Set(!IsMinimized.Value);
			if (IsMinimized.Value)
				TabIndex.Set(UnselectedIndex);
		}

		public void ForceUpdate()
		{
			MarkAsDirty();
		}

		/// <summary>
		/// An out-of-range index (-1 when minimised) empties the list, and IsEmptyTable keeps its
		/// last value.
		/// </summary>
		private void OnTabChanged()
		{
			if (!IsCorrectTabIndex(TabIndex.Value))
			{
				ActionItems.Set(null);
				return;
			}

			_selectedPanel = (ActionPanelType)TabIndex.Value;

			// Set(false) reports whether the value changed. If the panel was already expanded,
			// nothing else triggers a refresh, so the panel is marked dirty.
			if (!ShowPanelIfNeeded())
				MarkAsDirty();
		}

		private void UpdateTable(UserReadContext user, ActionPanelType panelType)
		{
			var actionList = new List<ActionProgressContextBase>();
			switch (panelType)
			{
			case ActionPanelType.Construction:
				FillConstruction(user, ref actionList);
				break;

			case ActionPanelType.Technologies:
				FillTechnologies(user, ref actionList);
				break;

			case ActionPanelType.Tracking:
				FillTracking(user, ref actionList);
				break;

			case ActionPanelType.Troops:
				FillTroops(user, ref actionList);
				break;

			case ActionPanelType.Caravans:
				FillCaravans(user, ref actionList);
				break;

			default:
				// Unreachable through OnTabChanged, which only accepts 0..4.
				throw new ArgumentOutOfRangeException("panelType");
			}

			ActionItems.Set(actionList);
			IsEmptyTable.Set(actionList.Count == 0);
		}

		private bool ShowPanelIfNeeded()
		{
			return IsMinimized.Set(false);
		}

		private void FillConstruction(UserReadContext user, ref List<ActionProgressContextBase> container)
		{
			var objectsInConstruction = user.Sector.GetBuildingInConstructionProgress(onlyDone: false, filterDefences: true);

			foreach (var sceneObject in objectsInConstruction)
				container.Add(new ActionProgressSceneObjectContext(sceneObject, user));
		}

		private void FillTechnologies(UserReadContext user, ref List<ActionProgressContextBase> container)
		{
			var technologies = user.Technologies.ResearchingTechnologies;

			if (technologies == null || technologies.Count <= 0)
				return;

			for (var i = 0; i < technologies.Count; i++)
				container.Add(new ActionProgressSceneObjectContext(technologies[i], user));
		}

		private void FillTracking(UserReadContext user, ref List<ActionProgressContextBase> container)
		{
			var movingUnits = user.Units.GetMovingUnitsSortedByArrivalTime(UnitFilterTypeId.Troops);

			foreach (var movingUnit in movingUnits)
				container.Add(new ActionProgressTrackingContext(movingUnit, user));
		}

		/// <summary>
		/// Orders in progress come first and waiting orders after them, each group keeping its
		/// original order.
		/// </summary>
		private void FillTroops(UserReadContext user, ref List<ActionProgressContextBase> container)
		{
			var movingUnits = user.Troops.Factory.Orders
				.Where(troopsOrder => troopsOrder.IsInProgress)
				.ToList();

			movingUnits.AddRange(user.Troops.Factory.Orders
				.Where(troopsOrder => !troopsOrder.IsInProgress));

			foreach (var movingUnit in movingUnits)
				container.Add(new ActionProgressTroopsOrderContext(movingUnit, user));
		}

		private void FillCaravans(UserReadContext user, ref List<ActionProgressContextBase> container)
		{
			var movingUnits = user.Units.GetMovingUnitsSortedByArrivalTime(UnitFilterTypeId.Trading);

			foreach (var movingUnit in movingUnits)
				container.Add(new ActionProgressCaravanContext(movingUnit, user));
		}

		private bool IsCorrectTabIndex(int index)
		{
			return index >= 0 && index <= 4;
		}
	}
}
