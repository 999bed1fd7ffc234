using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Common.Misc;

namespace Assets.ViewModel.Base.Forms.Depository
{
	/// <summary>
	/// One depository tab: it filters the user's items by kind, sorts them by weight and builds
	/// rows of two. It is rebuilt whenever the item lists change.
	/// </summary>
	public class DepositoryTabContext : RefreshableContext
	{
		public readonly Collection<DepositoryItemsGroupContext> Collection = new Collection<DepositoryItemsGroupContext>();
		public readonly BoolProperty IsEmptyTab = new BoolProperty();
		private readonly DepositoryContext.Tab _tab;

		public DepositoryTabContext(DepositoryContext.Tab tab)
		{
			this._tab = tab;
		}


		/// <summary>
		/// Maps a tab index to the item kinds shown on it. A kind missing from every list appears
		/// on no tab. The index comes from casting DepositoryContext.Tab, so a tab without an entry
		/// here, other than Active, throws KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<int, int[]> TabsGroups = new Dictionary<int, int[]>()
		{
			{
				0, new int[] { (int)ItemKindId.Troops, (int)ItemKindId.Artifact }
			},
			{ 1, new int[] {
				(int)ItemKindId.Resources, (int)ItemKindId.HeroGift, (int)ItemKindId.SectorSkin, (int)ItemKindId.ResourceBag,
				(int)ItemKindId.EventCard, (int)ItemKindId.UserSkin}
			},
			{ 2, new int[] { (int)ItemKindId.SectorEffect, (int)ItemKindId.ItemEffect } },
			{
				3, new int[] { (int)ItemKindId.HeroExperience, (int)ItemKindId.HeroEnergy, (int)ItemKindId.HeroSkillPoint,
							   (int)ItemKindId.HeroSkillReset, (int)ItemKindId.HeroFavoritePoint, (int)ItemKindId.Lottery,
							   (int)ItemKindId.Booster, (int)ItemKindId.MoneyBag, (int)ItemKindId.QuestAccelerator,
							   25, 26 }
			}
		};

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Items.ItemsChanged);
			Subscriber.Enable(user.Items.ActiveItemsChanged);
		}

		protected override void Refresh(UserReadContext user)
		{
			this.LoadItems(user);
		}

		private void LoadItems(UserReadContext user)
		{
			IEnumerable<ItemObject> itemsSource;
			// The Active tab lists active items of every kind; the other tabs list stored items
			// filtered by kind.
			if (this._tab != DepositoryContext.Tab.Active)
				itemsSource = from i in user.Items.Items
							  where TabsGroups[(int)this._tab].Contains((int)i.Type.KindId)
							  select i;
			else
				itemsSource = user.Items.ActiveItems;

			var items = new Dictionary<int, DepositoryItemContext>();
			foreach (var itemObject in itemsSource)
			{
				// Only the first object with a given Id is kept, so duplicates show as a single
				// entry.
				if (items.ContainsKey(itemObject.Id))
					continue;

				var itemContext = new DepositoryItemContext();
				itemContext.Set(user, itemObject);
				items.Add(itemObject.Id, itemContext);
			}

			// Heavier items come first. OrderByDescending is stable, so items of equal weight keep
			// their source order.
			var sortedItems = items.Values.OrderByDescending(x => x.Weight.Value).ToList();

			List<DepositoryItemsGroupContext> groups = new List<DepositoryItemsGroupContext>();

			for (int i = 0; i < sortedItems.Count(); i++)
			{
				var group = new DepositoryItemsGroupContext();

				var FirstItem = sortedItems[i];

				DepositoryItemContext SecondItem = null;

				// Incrementing i here consumes the second item, so each loop iteration takes two
				// items. For example, 5 items give rows (0,1), (2,3) and (4, empty).
				if (++i < sortedItems.Count())
					SecondItem = sortedItems[i];

				group.Set(FirstItem, SecondItem);

				groups.Add(group);
			}

			IsEmptyTab.Set(!groups.AotAny<DepositoryItemsGroupContext>());
			this.Collection.Set(groups);

			// Only the first row is flagged, so the view can treat it differently.
			if (this.Collection.Count > 0)
				this.Collection[0].IsFirstItem.Set(true);
		}
	}
}
