/*
 * Drives the hero skills form: three skill tree tabs, a hero status line and the count of
 * available skill points. OnEnabled gives each tree its type and hooks TabIndex changes.
 * Initialize selects the tab stored in the state, and TabIndexOnChange disables the tree shown
 * before and enables the tree for the new tab, so only the current tree is enabled along with the
 * status. Refresh, triggered by skill and skill point changes, updates the point count and writes
 * the state's tab back into TabIndex when they differ.
 */
using System;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;
using Assets.Model.Base;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class HeroSkillsContext : FormContext<HeroSkillsContext.State>
	{
		/// <summary>
		/// Tab values double as TabIndex integers: Hero 0, HeroSquad 1, Sector 2. Any other value
		/// makes TabIndexOnChange throw.
		/// </summary>
		public enum Tab
		{
			Hero,
			HeroSquad,
			Sector
		}

		public class State
		{
			public Tab TabToOpen;
		}

		public readonly HeroSkillTreeContext SkillTreeHero = new HeroSkillTreeContext();
		public readonly HeroSkillTreeContext SkillTreeHeroSquad = new HeroSkillTreeContext();
		public readonly HeroSkillTreeContext SkillTreeSector = new HeroSkillTreeContext();

		public readonly IntProperty SkillPointsAvailable = new IntProperty();
		public readonly IntProperty TabIndex = new IntProperty();

		public readonly HeroStatusContext HeroStatus = new HeroStatusContext(HeroStatusContext.HeroStatusLocation.Forms);

		/// <summary>
		/// The tree context currently shown; EnableChildren and DisableChildren switch it together
		/// with HeroStatus.
		/// </summary>
		private IContext _currentTab;

		protected override void OnEnabled()
		{
			SkillTreeHero.Set(HeroSkillTreeTypeId.Hero);
			SkillTreeHeroSquad.Set(HeroSkillTreeTypeId.HeroSquad);
			SkillTreeSector.Set(HeroSkillTreeTypeId.Sector);
			TabIndex.OnChange += TabIndexOnChange;
		}

		protected override void OnDisabled()
		{
			TabIndex.OnChange -= TabIndexOnChange;
		}

		protected override void Initialize(UserReadContext user)
		{
			TitleText.SetLocalizedValue("forms-hero_skillsFormTitle");
			CanGoBack.Set(true);
			CheckEmptyState();
			// Calling TabIndexOnChange directly makes sure _currentTab is assigned during
			// initialization; it first disables any tree that is already active.
			TabIndex.Set((int) CurrentState.TabToOpen);
			TabIndexOnChange();
			if (!AppModel.IsActive)
			{
				MarkAsDirty();
			}
		}

		protected override void Refresh(UserReadContext user)
		{
			CheckEmptyState();
			// Static data is only demanded while the app model is active.
			if (AppModel.IsActive && Model.Base.Gameplay.Static.StaticData.Current == null)
			{
				throw new InvalidOperationException("Cannot init ScientificCenter without StaticData");
			}
			SkillPointsAvailable.Set(user.Hero.Skills.SkillPoints);
			var tabIndex = (int) CurrentState.TabToOpen;
			if (tabIndex != TabIndex)
				TabIndex.Set(tabIndex);
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable<Model.Base.Gameplay.Common.SceneObjects.SceneObject>(user.Hero.Skills.OnChanged);
			Subscriber.Enable(user.Hero.Skills.SkillPointsChanged);
		}

		private void TabIndexOnChange()
		{
			var tab = (Tab) TabIndex.Value;
			// Storing the chosen tab in the state keeps Refresh from resetting TabIndex to an
			// older tab.
			CurrentState.TabToOpen = tab;
			if (_currentTab != null)
				_currentTab.Disable();
			switch (tab)
			{
				case Tab.Hero:
					_currentTab = SkillTreeHero;
					break;
				case Tab.HeroSquad:
					_currentTab = SkillTreeHeroSquad;
					break;
				case Tab.Sector:
					_currentTab = SkillTreeSector;
					break;
				default:
					throw new InvalidOperationException("Tab doesn't exist");
			}
			
			if (_currentTab != null)
				_currentTab.Enable();
		}

		protected override void EnableChildren()
		{
			if (_currentTab != null)
				_currentTab.Enable();
			HeroStatus.Enable();
		}

		protected override void DisableChildren()
		{
			if (_currentTab != null)
				_currentTab.Disable();
			HeroStatus.Disable();
		}

		public void OnRestoreSkillsClick()
		{
			using (var user = AppModel.ReadUser())
			{
				// With no points spent a notification is pushed and no popup opens; the read
				// context is disposed before the popup opens.
				if (user.Hero.Skills.SkillPointsSpended <= 0)
				{
					AppModel.Notifications.Push("notification-heroSkills_NothingToReset", Model.Base.Gameplay.Users.Data.NotificationGroupId.None);
					return;
				}
			}
			AppViewModel.Popups.Open(PopupType.HeroRestoreSkillsPopup, new HeroRestoreSkillsPopupContext.State2());
		}
	}
}
