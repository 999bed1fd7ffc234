/*
 * Base for popups that show one hero energy or experience item to buy or use. The item is filled
 * once, in Initialize, and only if a derived class set ItemTypeId before then. Set, Subscribe and
 * Refresh are empty, so the item is not updated while the popup is open.
 */
using System;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.Popups
{
	public class BuyAndUsePopupContext<TState> : PopupContextRefreshable<TState> where TState : BuyAndUsePopupContext<TState>.State
	{
		protected int? ItemTypeId;

		public readonly HeroBuyOrUseEnergyOrExperienceItemContext Item = new HeroBuyOrUseEnergyOrExperienceItemContext();

		protected override void Set()
		{ }

		protected override void Initialize(UserReadContext user)
		{
			if (ItemTypeId != null)
			{
				Item.Set(user, ItemTypeId.Value);
			}
		}

		protected override void Subscribe(UserReadContext user)
		{ }

		protected override void Refresh(UserReadContext user)
		{ }

		public void OnCloseClick()
		{
			// The state's optional CloseAction runs before the popup closes.
			if (CurrentState != null && CurrentState.CloseAction != null)
			{
				CurrentState.CloseAction();
			}
			Close(false);
		}

		public class State
		{
			public Action CloseAction;
		}
	}
}
