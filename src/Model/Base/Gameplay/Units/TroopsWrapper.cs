/*
 * Adds the write side to the read-only troops view of a user: the loss lists, adding and removing
 * troops, and moving wonder-battle losses into the regular loss list. Each troop change edits
 * TroopsData.Troops in place and then enqueues OnTroopsChanged with that same collection.
 * MoveWonderLossesToLosses runs CalculateResurrectionTroops, then AddLosses, then clears the
 * wonder entry and enqueues OnLossesChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Units
{
	public class TroopsWrapper : TroopsWrapperReadOnly
	{
		public TroopsWrapper(User user, UserWrapper wrapper) : base(user, wrapper)
		{
		}

		public TroopsFactoryWrapper Factory
		{
			get
			{
				// The cast throws InvalidCastException if the base factory is not a
				// TroopsFactoryWrapper.
				return (TroopsFactoryWrapper)base.Factory;
			}
		}

		public List<TroopsLosses> RawLosses
		{
			get { return TroopsData.TroopsLosses; }
			// Setting replaces the whole list and enqueues no change notification.
			set { TroopsData.TroopsLosses = value; }
		}

		public List<TroopsLosses> RawFreeLosses
		{
			get { return TroopsData.FreeTroopsLosses; }
			set { TroopsData.FreeTroopsLosses = value; }
		}

		public WonderTroopsLosses WonderBattleLosses
		{
			get { return TroopsData.WonderBattleLosses; }
			set { TroopsData.WonderBattleLosses = value; }
		}

		public void AddHero()
		{
			// Goes through the count overload, so the hero is added as one HeroUnit1 troop and
			// OnTroopsChanged still fires.
			AddTroops((int)TroopsTypeId.HeroUnit1, 1);
		}

		public void AddTroops(Troops.Troops troops)
		{
			TroopsData.Troops.AddTroops(troops);
			OnTroopsChanged.Enqueue(TroopsData.Troops);
		}

		public void AddTroops(int typeId, long count)
		{
			TroopsData.Troops.AddTroops(typeId, count);
			OnTroopsChanged.Enqueue(TroopsData.Troops);
		}

		public void RemoveTroops(Troops.Troops troops)
		{
			TroopsData.Troops.RemoveTroops(troops);
			OnTroopsChanged.Enqueue(TroopsData.Troops);
		}

		public void MoveWonderLossesToLosses()
		{
			if (WonderBattleLosses.TroopsLosses == null) return;
			var resurrectPaid = CalculateResurrectionTroops(WonderBattleLosses.TroopsLosses.Losses, false);
			// A null result leaves the wonder losses in place and skips the notification.
			if (resurrectPaid == null) return;
			AddLosses(WonderBattleLosses.TroopsLosses.LossesDate, resurrectPaid);
			// Clearing the entry makes a second call return at the first null check, so the same
			// losses are not merged twice.
			WonderBattleLosses.TroopsLosses = null;
			OnLossesChanged.Enqueue();
		}

		void AddLosses(DateTime date, Troops.Troops resurrectPaid)
		{
			if (resurrectPaid != null)
			{
				// Matching is on exact LossesDate equality, and TroopsLosses must be non-null
				// because FirstOrDefault throws on a null source.
				var losses = TroopsData.TroopsLosses.FirstOrDefault(troopsLosses => troopsLosses.LossesDate == date);
				if (losses != null)
				{
					// Losses on the same date are summed into the existing entry instead of adding
					// a second entry for that date.
					losses.Losses.AddTroops(resurrectPaid); 
				}
				else
				{
					losses = new TroopsLosses
					{
						LossesDate = date,
						ExpirationDate = GetExpirationDate(date, false),
						Losses = resurrectPaid
					};
					// A new entry goes in at index 0, ahead of all existing entries, and its
					// expiration comes from GetExpirationDate with the flag false.
					TroopsData.TroopsLosses.Insert(0, losses);
				}
			}
		}
	}
}
