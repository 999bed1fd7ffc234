/*
 * Pairs two depository item contexts into one display row and flags whether a second slot exists.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Items.Commands;
using UnityEngine;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Depository
{
	public class DepositoryItemsGroupContext : SimpleContext
	{
		public readonly BoolProperty HasSecond = new BoolProperty();
		public readonly BoolProperty IsFirstItem = new BoolProperty();
		public DepositoryItemContext dFirstItemContext;
		public DepositoryItemContext dSecondItemContext;

		public DepositoryItemsGroupContext()
        {
		}

		/// <summary>
		/// When SecondItem is null a blank context is created and HasSecond is false, so
		/// dSecondItemContext is never null after Set and bindings can read it.
		/// </summary>
		public void Set(DepositoryItemContext FirstItem, DepositoryItemContext SecondItem)
		{
			this.dFirstItemContext = FirstItem;

			if (SecondItem != null)
			{
				this.dSecondItemContext = SecondItem;
				this.HasSecond.Set(true);
			}
			else
			{
				this.dSecondItemContext = new DepositoryItemContext();
				this.HasSecond.Set(false);
			}
		}
	}
}
