/*
 * Drives the depository form, which holds five tab contexts and keeps only the one chosen by
 * TabIndex enabled. Refresh checks static data, then applies State.TabToOpen. TabIndexOnChange
 * writes the choice back into the state, disables the old tab and enables the new one, and the
 * child enable/disable overrides act on that tab alone. Closing runs the state's OnCloseAction
 * when given, replacing the default close.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Navigation;

namespace Assets.ViewModel.Base.Forms.Depository
{
	public class DepositoryContext : FormContext<DepositoryContext.State>
	{
		public class State
		{
			/// <summary>
			/// Updated on each tab change, so refreshing with the same state reopens the last tab
			/// chosen.
			/// </summary>
			public Tab TabToOpen;
			public int? ScrollToSceneObjectTypeId;
			public bool NeedToGoBack;
			public Action OnCloseAction;
		}

		/// <summary>
		/// Must be in the same order as IProperty in Depository view prototype
		/// </summary>
		public enum Tab
		{
			Boosters,
			Resources,
			Troops,
			Others,
			Active
		}

		public readonly DepositoryTabContext Boosters = new DepositoryTabContext(Tab.Boosters);

		public readonly DepositoryTabContext Resources = new DepositoryTabContext(Tab.Resources);

		public readonly DepositoryTabContext Troops = new DepositoryTabContext(Tab.Troops);

		public readonly DepositoryTabContext Others = new DepositoryTabContext(Tab.Others);

		public readonly DepositoryTabContext Active = new DepositoryTabContext(Tab.Active);




		public readonly IntProperty TabIndex = new IntProperty();

		IContext _currentTab;

		public DepositoryContext() {}

		protected override void Initialize(UserReadContext user)
		{
			TitleText.SetLocalizedValue("forms-ItemsStorageForm");
			CanGoBack.Set(CurrentState != null && CurrentState.NeedToGoBack);
			if (!AppModel.IsActive)
				MarkAsDirty();
		}

		protected override void Refresh(UserReadContext user)
		{
			if (AppModel.IsActive && StaticData.Current == null)
				throw new InvalidOperationException("Cannot init Depository without StaticData");

			CheckEmptyState();

			// Example: Troops is index 2; if TabIndex already holds 2, the handler is called
			// directly so the tab is still enabled on this refresh.
			var newTabIndex = (int)CurrentState.TabToOpen;
			if (newTabIndex != TabIndex)
				TabIndex.Set(newTabIndex);
			else
				TabIndexOnChange();
		}

		protected override void Subscribe(UserReadContext user)
		{
			TabIndex.OnChange += TabIndexOnChange;
		}

		protected override void EnableChildren() { if (_currentTab != null) _currentTab.Enable(); }
		protected override void DisableChildren() { if (_currentTab != null) _currentTab.Disable(); }

		private void TabIndexOnChange()
		{
			// The cast relies on the enum order matching the tab index; values outside 0 to 4
			// reach the default branch and throw.
			var tab = (Tab)TabIndex.Value;
			CurrentState.TabToOpen = tab;

			if (_currentTab != null)
				_currentTab.Disable();

			switch (tab)
			{
				case Tab.Boosters: _currentTab = Boosters; break;
				case Tab.Resources: _currentTab = Resources; break;
				case Tab.Troops: _currentTab = Troops; break;
				case Tab.Others: _currentTab = Others; break;
				case Tab.Active: _currentTab = Active; break;
				default: throw new InvalidOperationException("Tab doesn't exists");
			}

			if (_currentTab != null)
				_currentTab.Enable();
		}

		public override void OnCloseClick()
		{
			if (CurrentState != null && CurrentState.OnCloseAction != null)
			{
				CurrentState.OnCloseAction();
			}
			else
			{
				base.OnCloseClick();
			}
		}
	}
}
