/*
 * Hosts the hero form with two tabs and a hero status block. The tab to open comes from the form
 * state. Changing TabIndex writes the choice back into the state, disables the previous tab and
 * enables the new one. Form enable and disable reach only the tab currently shown, plus the status
 * block.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class HeroContext : FormContext<HeroContext.State>
	{
		public readonly MyHeroTabContext MyHero = new MyHeroTabContext();
		public readonly HeroEffectsTabContext HeroEffects = new HeroEffectsTabContext();

		/// <summary>
		/// Starts at -1, which matches no tab, so the first Set in Initialize is a real change from
		/// the initial value.
		/// </summary>
		public readonly Property<int> TabIndex = new Property<int>(-1);

		public readonly HeroStatusContext HeroStatus = new HeroStatusContext(HeroStatusContext.HeroStatusLocation.Forms);

		public class State
		{
			public Tab TabToOpen;
		}

		public enum Tab
		{
			MyHero = 0,
			Effects = 1
		};

		private IContext _currentTab;

		public HeroContext()
		{
		}

		protected override void Initialize(UserReadContext user)
		{
			CheckEmptyState();
			TitleText.SetLocalizedValue("forms-hero_form-title");
			CanGoBack.Set(false);
			// The handler is attached before the value is set, so the requested tab opens through
			// the same switch path as later tab changes.
			TabIndex.OnChange += TabIndexOnChange;
			TabIndex.Set((int)CurrentState.TabToOpen);
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Hero.OnChanged);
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

		private IContext GetTabContext(Tab tab)
		{
			switch (tab)
			{
				case Tab.MyHero:
					return MyHero;
				case Tab.Effects:
					return HeroEffects;
				default:
					return null;
			}
		}

		private void TabIndexOnChange()
		{
			CurrentState.TabToOpen = (Tab)TabIndex.Value;

			if (_currentTab != null)
				_currentTab.Disable();

			_currentTab = GetTabContext(CurrentState.TabToOpen);

			// An index with no matching tab leaves no tab enabled.
			if (_currentTab == null)
				return;

			_currentTab.Enable();
		}
	}
}
