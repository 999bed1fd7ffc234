/*
 * Switches the hero to the skin in State2.SkinId, paid for with an item type fixed in Set.
 * Initialize wires the item row to UseItem and BuyAndUseItem. Refresh, which re-runs on hero skin
 * changes, shows the skin's name and small icon. UseItem sends the skin change command and on
 * success closes the popup and calls SkinApplied; BuyAndUseItem checks the price, buys the item
 * and then calls UseItem.
 */
namespace Assets.ViewModel.Base.Popups
{
	using System;
	using System.Linq;
	using Assets.Model.Base.Common.Misc;
	using Assets.Model.Base.Gameplay;
	using Assets.Model.Base.Gameplay.Common;
	using Assets.Model.Base.Gameplay.Hero.Commands;
	using Assets.Model.Base.Gameplay.Items.Commands;
	using Assets.Model.Base.Gameplay.Items.Data;
	using Assets.Model.Base.Gameplay.Static;
	using Assets.Model.Base.Network.GameServer;
	using Assets.ViewModel.Base.Common.Contextes.Core;

	
	public class HeroChangeSkinPopupContext : BuyAndUsePopupContext<HeroChangeSkinPopupContext.State2>
	{
		/// <summary>
		/// Set at the start of BuyAndUseItem and cleared on each early exit, on a failed purchase
		/// and when the change command finishes, so repeated buy presses are ignored in between.
		/// </summary>
		private bool _changeInProgress;

		public readonly StringProperty HeroName = new StringProperty();
		public readonly StringProperty IconUrl = new StringProperty();

		public HeroChangeSkinPopupContext()
		{
		}

		protected override void Set()
		{
			ItemTypeId = 5200;
		}

		protected override void Initialize(UserReadContext user)
		{
			if (ItemTypeId != null)
			{
				Item.Set(user, ItemTypeId.Value, UseItem, BuyAndUseItem);
			}
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Hero.HeroSkinChanged);
		}

		protected override void Refresh(UserReadContext user)
		{
			// Nothing is updated when the hero or the skin lookup is missing, so the previous name
			// and icon stay.
			if (user.Hero == null)
			{
				return;
			}

			var skin = StaticData.Current.HeroData.GetHeroSkinByTypeId(CurrentState.SkinId);
			if (skin == null)
			{
				return;
			}

			HeroName.Set(skin.Name);
			IconUrl.Set(skin.UrlSmall);
		}

		private void UseItem()
		{
			new ChangeHeroSkinCmd(CurrentState.SkinId)
				.IfFinished(cmd => _changeInProgress = false)
				.IfOk(cmd =>
				      {
				      	Close(false);
						CurrentState.SkinApplied.NullSafeInvoke();
				      }).Execute();
		}

		private void BuyAndUseItem()
		{
			if (_changeInProgress)
			{
				return;
			}

			_changeInProgress = true;

			if (ItemTypeId != null)
			{
				using (var user = Assets.Model.Base.AppModel.ReadUser())
				{
					var itemType =
					StaticData.Current.ItemsData.Items.SingleOrDefault(currentItem => currentItem.Id == ItemTypeId);
					if (itemType == null)
					{
						_changeInProgress = false;
						return;
					}

					var buyPrice = itemType.SaleableInfo.Price;
					// When resources fall short, the flag is cleared and the shortfall goes to the
					// missing crystals popup; no purchase is sent.
					if (!user.Resources.IsEnough(buyPrice))
					{
						_changeInProgress = false;
						AppViewModel.Dialogs.ShowMissingCrystalsPopup(Resources.Substract(buyPrice, user.Resources.Raw));
						return;
					}
				}

				new BuyItemCmd(ItemTypeId.Value, false, false)
				.IfOk(cmd =>
				{
					UseItem();
				})
				.IfError(cmd => _changeInProgress = false)
				.Execute();
			}
			else
			{
				_changeInProgress = false;
			}
		}
		#region State
		public new class State2 : BuyAndUsePopupContext<State2>.State
		{
			public int SkinId;
			public Action SkinApplied;
		}
		#endregion
	}
	
}
