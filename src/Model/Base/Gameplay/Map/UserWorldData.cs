/*
 * Holds the player's world-map state from the server: units, robbery and missile-strike counters
 * and cooldowns, caravan and trading tallies. Update merges a newer copy into this one. It copies
 * the plain fields, then compares which locations and users the player's occupation units held
 * before and after. From that it refreshes the location cache, location notes and user occupation,
 * and only then merges the unit list. CalcHash folds the state into one hash, and GetNextEvent
 * picks the timed event that is already due.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Map
{
	public class UserWorldData : INormalizable, IUpdatable<UserWorldData>
	{
		[JsonAttribute("i")]
		public long LastUnitId;
		[JsonAttribute("u")]
		public List<Unit> Units;
		[JsonAttribute("r")]
		public int RobberyCounter;
		[JsonAttribute("z")]
		public bool WasUserCheatGrabFixed;

		[JsonAttribute("c")]
		public DateTime LastDateVipRobCounterAdded;
		[JsonAttribute("d")]
		public DateTime? NextAvailableRobberyDate;

		[JsonAttribute("s")]
		public int MissileStrikesCounter;
		[JsonAttribute("k")]
		public DateTime? NextAvailableMissileStrikeDate;

		[JsonAttribute("x")]
		public int DrawingCaravansSentToday;
		[JsonAttribute("y")]
		public int ResourceCaravansSentToday;
		[JsonAttribute("f")]
		public List<UserResourceFlow> ResourcesFlow;
		[JsonAttribute(".c")]
		public bool ChatModeratorMode;

		[JsonAttribute("g")]
		public Resources IncomingResourcesToday;
		[JsonAttribute("o")]
		public int IncomingDrawingsToday;
		[JsonAttribute("t")]
		public DateTime? LastIncomingCaravansDate;

		[JsonAttribute("a")]
		public int TradingOffersToday;
		[JsonAttribute("n")]
		public double TradingCapacityToday;
		[JsonAttribute("e")]
		public DateTime? TradingOfferDate;

		[JsonAttribute("b")]
		public bool? CanNotBeAttacked;
		[JsonAttribute("j")]
		public DateTime? LastSectorRobberyDate;
		[JsonAttribute(".m")]
		public DateTime? LastSectorMissileStrikeDate;

		[JsonAttribute("q")]
		public double ResourcesRobbed;
		[JsonAttribute("v")]
		public DateTime? LastResourcesRobbedDate;

		[JsonAttribute(".rd")]
		public DateTime AddRaidItemsTodayTime;
		[JsonAttribute(".ra")]
		public int TodayAddRaidItemsUsed;

		/// <summary>
		/// Every field except Units is copied by assignment, so IncomingResourcesToday and
		/// ResourcesFlow end up shared with other.
		/// </summary>
		public void Update(UserEditContext user, UserWorldData other)
		{
			LastUnitId = other.LastUnitId;
			RobberyCounter = other.RobberyCounter;
			WasUserCheatGrabFixed = other.WasUserCheatGrabFixed;
			LastDateVipRobCounterAdded = other.LastDateVipRobCounterAdded;
			NextAvailableRobberyDate = other.NextAvailableRobberyDate;
			DrawingCaravansSentToday = other.DrawingCaravansSentToday;
			ResourceCaravansSentToday = other.ResourceCaravansSentToday;
			ChatModeratorMode = other.ChatModeratorMode;
			IncomingResourcesToday = other.IncomingResourcesToday;
			IncomingDrawingsToday = other.IncomingDrawingsToday;
			LastIncomingCaravansDate = other.LastIncomingCaravansDate;
			TradingOffersToday = other.TradingOffersToday;
			TradingCapacityToday = other.TradingCapacityToday;
			TradingOfferDate = other.TradingOfferDate;
			CanNotBeAttacked = other.CanNotBeAttacked;
			LastSectorRobberyDate = other.LastSectorRobberyDate;
			ResourcesRobbed = other.ResourcesRobbed;
			LastResourcesRobbedDate = other.LastResourcesRobbedDate;
			ResourcesFlow = other.ResourcesFlow;
			MissileStrikesCounter = other.MissileStrikesCounter;
			NextAvailableMissileStrikeDate = other.NextAvailableMissileStrikeDate;
			LastSectorMissileStrikeDate = other.LastSectorMissileStrikeDate;
			AddRaidItemsTodayTime = other.AddRaidItemsTodayTime;
			TodayAddRaidItemsUsed = other.TodayAddRaidItemsUsed;
			
			// This must read Units before the merge at the end of Update replaces it, since this
			// list is the pre-update state.
			var prevOccupatedLocationIds = FindOccupatedLocationIds(Units);
			var curOccupatedLocationIds = FindOccupatedLocationIds(other.Units);
			
			// Locations that are no longer occupied and newly occupied ones are both removed
			// from the cache here.
			var changedLocations = new HashSet<long>(prevOccupatedLocationIds);
			// Keeps ids found in exactly one list: previous {1,2} and current {2,3} give {1,3},
			// while still-occupied location 2 is left alone.
			changedLocations.SymmetricExceptWith(curOccupatedLocationIds);
			
			if (changedLocations.Any())
			{
				// Cached entries for changed locations are dropped, their notes are requested
				// again, and LocationsChanged is raised, but only when some id changed.
				user.Locations.CachedLocations.RemoveAll(cl => changedLocations.Contains(cl.Id));
				UpdateNotes(changedLocations);
				user.Locations.LocationsChanged.Enqueue();
			}

			var oldOccupatedUserIds = FindOccupatedUserIds(Units);
			var newOccupatedUserIds = FindOccupatedUserIds(other.Units);

			// Users occupied before but not now get their occupation cleared: old {5,7} and new
			// {7,9} release only 5.
			var releasedUserIds = new HashSet<long>(oldOccupatedUserIds);
			releasedUserIds.ExceptWith(newOccupatedUserIds);
			foreach (var userId in releasedUserIds)
				AppModel.UserNotes.UpdateOccupation(userId, null);
			
			// Each currently occupied user is set again on every Update, including users already
			// marked.
			foreach (var userId in newOccupatedUserIds)
				AppModel.UserNotes.UpdateOccupation(userId, AppModel.UserId);
			
			// Merges the unit list, pairing old and new units through IsCorrespondingUnit. The
			// callbacks enqueue a unit on OnUnitAdded or OnUnitRemoved.
			UpdatableUtils.Update(user, ref Units, other.Units, (t, o) => t.IsCorrespondingUnit(o), 
				(cx, u) => cx.Units.OnUnitAdded.Enqueue(u),
				(cx, u) => cx.Units.OnUnitRemoved.Enqueue(u));
		}

		/// <summary>
		/// Folds fields in a fixed order with multiply-by-397-then-xor. MissileStrikesCounter, the
		/// missile-strike dates, AddRaidItemsTodayTime and TodayAddRaidItemsUsed are not mixed in,
		/// so a change to only those leaves the hash the same.
		/// </summary>
		public int CalcHash()
		{
			var hash = LastUnitId.GetHashCode();
			hash = hash * 397 ^ RobberyCounter;
			hash = hash * 397 ^ NextAvailableRobberyDate.GetHashCode();
			hash = hash * 397 ^ DrawingCaravansSentToday;
			hash = hash * 397 ^ ResourceCaravansSentToday;
			hash = hash * 397 ^ (IncomingResourcesToday != null ? IncomingResourcesToday.GetHashCode() : 0);
			hash = hash * 397 ^ IncomingDrawingsToday;
			hash = hash * 397 ^ LastIncomingCaravansDate.GetHashCode();
			hash = hash * 397 ^ TradingOffersToday;
			hash = hash * 397 ^ TradingCapacityToday.GetHashCode();
			hash = hash * 397 ^ TradingOfferDate.GetHashCode();
			hash = hash * 397 ^ CanNotBeAttacked.GetHashCode();
			hash = hash * 397 ^ LastSectorRobberyDate.GetHashCode();
			hash = hash * 397 ^ WasUserCheatGrabFixed.GetHashCode();
			hash = hash * 397 ^ LastDateVipRobCounterAdded.GetHashCode();
			hash = hash * 397 ^ ResourcesRobbed.GetHashCode();
			hash = hash * 397 ^ (LastResourcesRobbedDate != null ? LastResourcesRobbedDate.GetHashCode() : 0);
			hash = hash * 397 ^ ChatModeratorMode.GetHashCode();
			hash = hash * 397 ^ (Units != null ? UpdatableUtils.CalcHash(Units, o => o.CalcHash()) : 0);
			hash = hash * 397 ^ (ResourcesFlow != null ? UpdatableUtils.CalcHash(ResourcesFlow, null) : 0);
			return hash;
		}

		/// <summary>
		/// Only events already due at or before time are considered. Robbery wins if its time is
		/// strictly earlier than an arriving unit and a due missile strike. The missile strike wins
		/// under the same rule against the other two. Otherwise the arriving unit wins, and if
		/// nothing qualifies the result is null. timeUnit comes back holding the chosen unit's
		/// arrival time.
		/// </summary>
		public INEvent GetNextEvent(UserEditContext user, DateTime time)
		{
			var timeUnit = time;
			var unitArrived = GetNextArrivedUnit(ref timeUnit);
			var robberyAvailableTime = GetNextRobberyAvailableTime(time);
			var missileStrikeAvailableTime = GetNextMissileStrikeAvailableTime(time);

			if (   robberyAvailableTime.HasValue == true
				&& (unitArrived == null || robberyAvailableTime.Value < timeUnit)
				&& (missileStrikeAvailableTime.HasValue == false || (missileStrikeAvailableTime.HasValue && robberyAvailableTime.Value < missileStrikeAvailableTime.Value)))
			{
				return new NEventRobberyAvailable(robberyAvailableTime.Value);
			}

			if (   missileStrikeAvailableTime.HasValue == true
				&& (unitArrived == null || missileStrikeAvailableTime.Value < timeUnit)
				&& (robberyAvailableTime.HasValue == false || (robberyAvailableTime.HasValue && missileStrikeAvailableTime.Value < robberyAvailableTime.Value)))
			{
				return new NEventMissileStrikeAvailable(missileStrikeAvailableTime.Value);
			}

			if (unitArrived != null)
				return new NEventUnitArrived(unitArrived, timeUnit);

			return null;
		}

		/// <summary>
		/// Each accepted unit lowers time to its own arrival, so later units must arrive no later
		/// than that. Example: with time 12:00 and arrivals 11:00, 10:00, 13:00, the result is the
		/// 10:00 unit and time becomes 10:00. Units must not be null.
		/// </summary>
		Unit GetNextArrivedUnit(ref DateTime time)
		{
			Unit unitArrived = null;
			foreach (var u in Units)
			{
				var unitArrivalTime = GetArrivalTime(u);
				if (unitArrivalTime == null || (unitArrivalTime != null && unitArrivalTime.Value > time))
					continue;
				
				unitArrived = u;
				time = unitArrivalTime.Value;
			}
			return unitArrived;
		}

		/// <summary>
		/// A forward move that is being cancelled does not count; such a unit is checked for a
		/// return trip instead.
		/// </summary>
		static DateTime? GetArrivalTime(Unit u)
		{
			if (u.StateMovingForward != null && u.StateMovingForward.Canceling == false)
				return u.StateMovingForward.ArrivalTime;
			
			if (u.StateMovingBack != null)
				return u.StateMovingBack.ArrivalTime;

			return null;
		}

		/// <summary>
		/// A robbery date still in the future yields null, so only a cooldown that has already run
		/// out becomes an event.
		/// </summary>
		DateTime? GetNextRobberyAvailableTime(DateTime time)
		{
			return NextAvailableRobberyDate != null && NextAvailableRobberyDate.Value <= time ? NextAvailableRobberyDate.Value : new DateTime?();
		}

		DateTime? GetNextMissileStrikeAvailableTime(DateTime time)
		{
			return NextAvailableMissileStrikeDate != null && NextAvailableMissileStrikeDate.Value <= time ? NextAvailableMissileStrikeDate.Value : new DateTime?();
		}
		
		/// <summary>
		/// Picks the player's own units that are in the target sector with an Occupation order
		/// against a location. Each target id is the absolute value of TargetUserId, and duplicates
		/// are removed before sorting ascending.
		/// </summary>
		public List<long> FindOccupatedLocationIds(List<Unit> units)
		{
			var ids = new List<long>();
			foreach (var u in units)
			{
				if (   u.OwnerUserId == AppModel.UserId
				    && u.StateInTargetSector != null
				    && u.TroopsPayload != null
				    && u.TroopsPayload.Order == TroopsOrderId.Occupation
				    && u.TargetIsLocation)
				{
					ids.Add(Math.Abs(u.TargetUserId));
				}
			}
			return ids.Distinct().OrderBy(id => id).ToList();
		}

		/// <summary>
		/// Same filter as FindOccupatedLocationIds, but for occupation targets that are not
		/// locations, giving user ids.
		/// </summary>
		public List<long> FindOccupatedUserIds(List<Unit> units)
		{
			var ids = new List<long>();
			foreach (var u in units)
			{
				if (   u.OwnerUserId == AppModel.UserId
					&& u.StateInTargetSector != null
					&& u.TroopsPayload != null
					&& u.TroopsPayload.Order == TroopsOrderId.Occupation
					&& !u.TargetIsLocation)
				{
					ids.Add(Math.Abs(u.TargetUserId));
				}
			}
			return ids.Distinct().OrderBy(id => id).ToList();
		}

		void UpdateNotes(IEnumerable<long> locationIds)
		{
			new GetLocationNotesCmd(locationIds.ToList()).Execute();
		}
	}
}
