/*
 * Tracks the current user's units, which carry troops or trade goods between users and locations,
 * and moves their contents in and out of the user's own stocks. CreateUnit hands out ids from a
 * counter in WorldData, and Add and Remove change the unit list and queue change events. Load
 * takes troops, items, resources or drawing parts from the user when a unit leaves, and Unload or
 * UnloadToBunker give them back when it returns. Arrive picks one handler from the payload, the
 * direction of travel and the user's role, while Sent trims in-sector units and keeps per-user
 * resource flow and daily caravan counts within limits. Robbery and missile strike counters ration
 * those actions with refill timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Network.GameServer.Dto;

namespace Assets.Model.Base.Gameplay.Units
{
	/// <summary>
	/// Every property below reads and writes straight through to WorldData, so other users of that
	/// data see changes at once.
	/// </summary>
	public class UnitWrapper : UnitWrapperReadOnly
	{
		public UnitWrapper(User user, UserWrapper wrapper)
			: base(user, wrapper)
		{
		}

		/// <summary>
		/// The setter applies no bounds; the limits are enforced only by IncRobberyCounter and
		/// DecRobberyCounter.
		/// </summary>
		public int RobberyCounter
		{
			get { return WorldData.RobberyCounter; }
			set { WorldData.RobberyCounter = value; }
		}

		public int MissileStrikesCounter
		{
			get { return WorldData.MissileStrikesCounter; }
			set { WorldData.MissileStrikesCounter = value; }
		}

		public DateTime LastDateVipRobCounterAdded
		{
			get { return WorldData.LastDateVipRobCounterAdded; }
			set { WorldData.LastDateVipRobCounterAdded = value; }
		}

		public DateTime AddRaidItemsTodayTime
		{
			get { return WorldData.AddRaidItemsTodayTime; }
			set { WorldData.AddRaidItemsTodayTime = value; }
		}

		public int TodayAddRaidItemsUsed
		{
			get { return WorldData.TodayAddRaidItemsUsed; }
			set { WorldData.TodayAddRaidItemsUsed = value; }
		}

		/// <summary>
		/// Null means no refill is pending, which RefreshTimer and DecRobberyCounter arrange once
		/// the counter is at or above UserRobberyLimit.
		/// </summary>
		public DateTime? NextAvailableRobberyDate
		{
			get { return WorldData.NextAvailableRobberyDate; }
			set { WorldData.NextAvailableRobberyDate = value; }
		}

		public DateTime? NextAvailableMissileStrikeDate
		{
			get { return WorldData.NextAvailableMissileStrikeDate; }
			set { WorldData.NextAvailableMissileStrikeDate = value; }
		}

		/// <summary>
		/// When no bunker unit exists, a new one is created with the current user as both owner and
		/// target, so CreateUnit gives it a negative id. It gets an empty Bunker payload and is set
		/// to stay in the sector, and Add queues OnUnitAdded for it.
		/// </summary>
		public Unit FindOrCreateInBunkerUnit()
		{
			var unit = FindInBunkerUnit();
			if (unit == null)
			{
				unit = CreateUnit(AppModel.UserId, AppModel.UserId);
				unit.SetPayload(new TroopsPayload { Order = TroopsOrderId.Bunker, Troops = new Troops.Troops() });
				unit.StayInSector();
				Add(unit);
			}
			return unit;
		}

		public Unit CreateUnit(long ownerUserId, long targetUserId, MapObjectTypeId targetTypeId = MapObjectTypeId.UserOrLocation)
		{
			// The current user must be the owner or the target; otherwise this throws before the
			// id counter changes.
			if (AppModel.UserId != ownerUserId && AppModel.UserId != targetUserId)
				throw new ArgumentException("userId");

			// The pre-increment moves the counter on every call, even for units that are never
			// added, and DecrementLastUnitId steps it back one. Example: LastUnitId 41 gives id
			// 42, or -42 when the current user is the target.
			var unitId = ++WorldData.LastUnitId;

			if (AppModel.UserId == targetUserId)
			{
				// Protect from cheating if not found in sector
				unitId = -unitId;
			}

			return new Unit
				{
					UnitId = unitId,
					OwnerUserId = ownerUserId,
					TargetUserId = targetUserId,
					TargetTypeId = targetTypeId,
				};
		}

		public void DecrementLastUnitId()
		{
			WorldData.LastUnitId--;
		}

		/// <summary>
		/// The list change and the queued event belong together; adding to WorldData.Units directly
		/// would send no OnUnitAdded.
		/// </summary>
		public void Add(Unit unit)
		{
			WorldData.Units.Add(unit);
			OnUnitAdded.Enqueue(unit);
		}

		public void Remove(Unit unit)
		{
			WorldData.Units.Remove(unit);
			OnUnitRemoved.Enqueue(unit);
		}

		/// <summary>
		/// Throws unless the current user is owner or target. The bunker troop sets are passed
		/// through so those troops are not subtracted from User.Troops.
		/// </summary>
		public void Load(Unit unit, Troops.Troops bunkerTroops = null, Troops.Troops bunkerSquadTroops = null)
		{
			if (AppModel.UserId != unit.OwnerUserId && AppModel.UserId != unit.TargetUserId)
				throw new InvalidOperationException("Unable to load unit");

			if (unit.TroopsPayload != null)
				LoadInfo(unit.TroopsPayload, bunkerTroops, bunkerSquadTroops);

			if (unit.TradingPayload != null)
				LoadInfo(unit.TradingPayload);
		}

		public void Unload(Unit unit)
		{
			if (AppModel.UserId != unit.OwnerUserId && AppModel.UserId != unit.TargetUserId)
				throw new InvalidOperationException("Unable to unload unit");

			if (unit.TroopsPayload != null)
			{
				UnloadInfo(unit.TroopsPayload);

				// Handle resources, they're stored in TroopsPayload, but are actually resources, not troops
				if (unit.TroopsPayload.Resources != null)
					UnloadResources(unit.TroopsPayload.Resources);

				// The hero status is checked only inside the troops branch, so a unit without a
				// troops payload never changes the hero to InSector.
				if (unit.ContainsHero)
					User.Hero.ChangeStatus(HeroState.InSector);
			}

			if (unit.TradingPayload != null)
			{
				UnloadInfo(unit.TradingPayload);

				// Note that there are currently no scenarios where a Trade Unit returns home
				// with only Resources, so handling it is currently not implemented
			}
		}

		public void UnloadToBunker(Unit unit)
		{
			// This runs before the payload check, so even a unit without a troops payload can
			// cause a bunker unit to be created.
			var unitInBunker = FindOrCreateInBunkerUnit();

			if (unit.TroopsPayload != null)
			{
				unitInBunker.MergeTroopsPayload(unit.TroopsPayload);

				if (unit.TroopsPayload.Resources != null)
					UnloadResources(unit.TroopsPayload.Resources);

				// The payloads are reset only after their troops and resources have been moved, so
				// the returning unit no longer holds them.
				unit.ResetPayloads();
			}
		}

		public void UnloadResources(Resources resources)
		{
			// Null input, totals that IsNegative reports as negative, and negative Money are all
			// rejected before anything is added.
			if (resources == null || resources.IsNegative() || (resources.Money < 0))
				throw new ArgumentException("resources");

			User.Resources.Add(resources);
		}

		public void LoadInfo(TradingPayload payload)
		{
			if (payload == null)
				throw new ArgumentNullException("payload");

			if (payload.Resources != null)
				User.Resources.Substract(payload.Resources);

			if (payload.DrawingPart != null)
				User.Drawings.RemoveDrawingPart(payload.DrawingPart);

			// A caravan count of zero means it has not been computed yet, so it is filled in from
			// ConstructionData together with CaravanSpeed. A nonzero count is kept as given.
			if (payload.NumberOfCaravans == 0)
			{
				payload.NumberOfCaravans = ConstructionData.GetCaravanUsage(payload);
				payload.CaravanSpeed = ConstructionData.CaravanSpeed;
			}
		}

		public void LoadInfo(TroopsPayload payload, Troops.Troops bunkerTroops = null, Troops.Troops bunkerSquadTroops = null)
		{
			// Null payloads, empty troops and hero squad, and Return orders all throw.
			if (payload == null || payload.TroopsAndHeroSquadIsEmpty || payload.Order == TroopsOrderId.Return)
				throw new ArgumentNullException("payload");

			// Missile strikes use up items rather than troops. Each troop type's count removes
			// that many of its mapped missile item, types with no mapped item are skipped, and
			// User.Troops is left unchanged.
			if (payload.Order == TroopsOrderId.MissileStrike1)
			{
				foreach (var pair in payload.Troops.CountByType)
				{
					var missileItemType = StaticData.GetMissileItem((TroopsTypeId) pair.Key);
					if (missileItemType == null)
						continue;
					User.Items.RemoveItem((int) missileItemType.Value, (int) pair.Value);
				}
				return;
			}

			// The troops taken are payload troops plus hero squad troops, minus both bunker sets.
			// Example: 10 of one type in Troops, 2 in the squad and 4 passed as bunkerTroops
			// remove 8 from User.Troops.
			var sentTroops = new Troops.Troops();

			// Add extra troops to sent
			if (payload.Troops != null)
				sentTroops.AddTroops(payload.Troops);
			if (!payload.HeroSquadIsNullOrEmpty)
				sentTroops.AddTroops(payload.HeroSquad.Troops);

			if (bunkerSquadTroops != null)
				sentTroops.RemoveTroops(bunkerSquadTroops);
			if (bunkerTroops != null)
				sentTroops.RemoveTroops(bunkerTroops);

			User.Troops.RemoveTroops(sentTroops);
		}

		public void UnloadInfo(TroopsPayload payload)
		{
			// Because && binds tighter than ||, this throws only for null, or when both the troops
			// and the hero squad are empty; Return orders pass.
			if (payload == null || (payload.Troops == null || payload.Troops.IsEmpty) && payload.HeroSquadIsNullOrEmpty)
				throw new ArgumentNullException("payload");

			// This is the reverse of the missile branch in LoadInfo: the mapped items are given
			// back and troops are left unchanged.
			if (payload.Order == TroopsOrderId.MissileStrike1)
			{
				foreach (var pair in payload.Troops.CountByType)
				{
					var missileItemType = StaticData.GetMissileItem((TroopsTypeId) pair.Key);
					if (missileItemType == null)
						continue;
					User.Items.AddItem((int) missileItemType.Value, (int) pair.Value);
				}
				return;
			}

			// Both the troops and the hero squad troops go back to User.Troops; bunker sets play
			// no part on return.
			var returnedTroops = new Troops.Troops(payload.Troops);
			if (!payload.HeroSquadIsNullOrEmpty)
				returnedTroops.AddTroops(payload.HeroSquad.Troops);
			User.Troops.AddTroops(returnedTroops);
		}

		public void UnloadInfo(TradingPayload payload)
		{
			if (payload == null)
				throw new ArgumentNullException("payload");

			// Negative resources are skipped without an error, unlike UnloadResources, which
			// throws on them.
			if (payload.Resources != null && !payload.Resources.IsNegative())
				User.Resources.Add(payload.Resources);

			if (payload.DrawingPart != null)
				User.Drawings.AddDrawingPart(payload.DrawingPart);
		}

		/// <summary>
		/// For the current user's own return units that are pending departure back, the
		/// troops they carry are taken out of the first matching in-sector unit, and that unit is
		/// removed once both troops and hero squad are empty.
		/// </summary>
		public void Sent(Unit unit)
		{
			var isPendingReturn = unit.OwnerUserId == AppModel.UserId &&
				unit.StatePendingDepartureBack != null &&
				unit.TroopsPayload != null &&
				unit.TroopsPayload.Order == TroopsOrderId.Return;

			// Any unit that is not a pending return gets an empty list, so the loop below does
			// nothing for it.
			var sectorUnits = isPendingReturn ? FindInSectorUnits() : new List<Unit>();

			foreach (var sectorUnit in sectorUnits.Where(sectorUnit => sectorUnit.TargetUserId == unit.TargetUserId && sectorUnit.OwnerUserId == unit.OwnerUserId))
			{
				// Remove troops
				if (unit.TroopsPayload.Troops != null && !unit.TroopsPayload.Troops.IsEmpty)
				{
					sectorUnit.TroopsPayload.Troops.RemoveTroops(unit.TroopsPayload.Troops);
					if (sectorUnit.TroopsPayload.Troops.IsEmpty)
						sectorUnit.TroopsPayload.Troops = null;
				}
				// Remove hero squad
				if (!unit.TroopsPayload.HeroSquadIsNullOrEmpty)
				{
					sectorUnit.TroopsPayload.HeroSquad.Troops.RemoveTroops(unit.TroopsPayload.HeroSquad.Troops);
					if (sectorUnit.TroopsPayload.HeroSquad.Troops.IsEmpty)
						sectorUnit.TroopsPayload.HeroSquad = null;
				}
				// Remove unit
				if (sectorUnit.TroopsPayload.Troops == null && sectorUnit.TroopsPayload.HeroSquad == null)
				{
					// This has the same effect as Remove: the unit is taken off the list and the
					// event is queued.
					WorldData.Units.Remove(sectorUnit);
					OnUnitRemoved.Enqueue(sectorUnit);
				}

				// Only the first in-sector unit with the same owner and target is trimmed.
				break;
			}

			// Units aimed at a location skip resource-flow tracking and caravan counting.
			if (unit.TargetIsLocation)
				return;

			var outgoing = (AppModel.UserId == unit.OwnerUserId);
			// The flow record always belongs to the other party: the target when this user sent
			// the unit, the owner otherwise.
			var resultedUserId = outgoing ? unit.TargetUserId : unit.OwnerUserId;

			// Refresh ResourceFlow if this is trading unit
			if (unit.TradingPayload != null && unit.TradingOfferPayload == null && unit.StateMovingForward != null)
			{
				var resFlow = GetOrAddResourcesFlow(resultedUserId);

				// UpdateCaravansCounter counts a drawing or a resource caravan depending on
				// whether Resources is null. Outgoing units with a drawing part are counted here,
				// before the early return.
				if (outgoing && (unit.TradingPayload.DrawingPart != null))
					UpdateCaravansCounter(resFlow, unit.TradingPayload);

				// check resource defined
				if (unit.TradingPayload.Resources == null)
					return;

				// Outgoing amounts count as negative and incoming ones as positive, so the flow
				// holds the net exchange with that user. Incoming calls pass safe=true and never
				// throw. If they go past the limit, the carried resources are cut down instead.
				// Example: limit 1000, flow 900 and an incoming regular total of 300 give
				// limitLeft -200, so the goods are truncated.
				var res = Resources.Scale(unit.TradingPayload.Resources, outgoing ? -1 : 1);
				var limitLeft = ChangeResourcesFlow(resFlow, res.GetRegularTotal(), !outgoing);
				if (limitLeft < 0 && !outgoing)
					TruncateResources(unit.TradingPayload.Resources, limitLeft);

                // This increment comes after ChangeResourcesFlow, so when the flow limit throws,
                // it does not happen.
                if (outgoing && (unit.TradingPayload.Resources != null))
                    UpdateCaravansCounter(resFlow, unit.TradingPayload);
     		}
		}

		#region ResourcesFlow

		/// <summary>
		/// New records go in at the front of the list, then the list is cut back to its limit.
		/// </summary>
		protected UserResourceFlow GetOrAddResourcesFlow(long userId)
		{
			var resFlow = GetResourcesFlow(userId);
			if (resFlow == null)
			{
				resFlow = new UserResourceFlow { UserId = userId };
				WorldData.ResourcesFlow.Insert(0, resFlow);
				ShrinkResourcesFlowIfNeeded();
			}
			return resFlow;
		}

		/// <summary>
		/// Entries from index limit onward are removed, so the records that were inserted first are
		/// dropped. Example: limit 20 with 21 entries removes index 20.
		/// </summary>
		private void ShrinkResourcesFlowIfNeeded()
		{
			int limit = StaticData.Current.KnownUsersData.ResourcesFlowItemsLimit;
			while (WorldData.ResourcesFlow.Count > limit)
				WorldData.ResourcesFlow.RemoveAt(limit);
		}

		/// <summary>
		/// Each limit is checked before any counter changes, so a ClientLogicException leaves
		/// everything as it was. Drawing caravans have only a total daily limit. Resource caravans
		/// are checked against the total and the per-user limits, and both counters are raised
		/// together. Example: a count of 5 with a limit of 5 throws.
		/// </summary>
		public void UpdateCaravansCounter(UserResourceFlow flow, TradingPayload tradingPayload)
		{
			var kud = StaticData.Current.KnownUsersData;

			bool drawing = tradingPayload.Resources == null;
			if (drawing)
			{
				if (WorldData.DrawingCaravansSentToday >= kud.DrawingCaravansTotalDailyLimit)
					throw new ClientLogicException(ErrorCode.UserResourceFlow_DrawingCaravansTotalDailyLimitReached, "Drawing caravans total daily limit reached");

				WorldData.DrawingCaravansSentToday++;
			}
			else
			{
				if (WorldData.ResourceCaravansSentToday >= kud.ResourceCaravansTotalDailyLimit)
					throw new ClientLogicException(ErrorCode.UserResourceFlow_ResourceCaravansTotalDailyLimitReached, "Resource caravans total daily limit reached");
				if (flow.ResourceCaravansSentToday >= kud.ResourceCaravansUserDailyLimit)
					throw new ClientLogicException(ErrorCode.UserResourceFlow_ResourceCaravansUserDailyLimitReached, "Resource caravans user daily limit reached");

				WorldData.ResourceCaravansSentToday++;
				flow.ResourceCaravansSentToday++;
			}
		}

		/// <summary>
		/// The return value is the room left: limit minus the absolute flow after the change. An
		/// unsafe call throws before recording anything if that is negative. Otherwise the change
		/// is recorded, and any excess gets a correcting record that brings the total to exactly
		/// plus or minus the limit. Example: limit 1000, before 900, +300 gives -200, so records of
		/// +300 and -200 leave 1000. Before -900, -300 gives records of -300 and +200, leaving
		/// -1000.
		/// </summary>
		private double ChangeResourcesFlow(UserResourceFlow flow, double resources, bool safe)
		{
			var stoppingTime = User.Normalization.Time;
			var limit = StaticData.Current.KnownUsersData.UserResourcesFlowLimit;

			// Calculate value after
			var valBefore = flow.GetResources(stoppingTime); // original resource flow value
			var valLeft = limit - Math.Abs(valBefore + resources); // resource flow value left to reach flow limit

			if (!safe && (valLeft < 0))
				throw new ClientLogicException(ErrorCode.UserResourceFlow_LimitReached, "User resource flow limit reached");

			// Add new resource flow unit
			flow.AddResources(stoppingTime, resources);

			// Check limit and add rollback record, so that it ends up equal to exactly 100% (either ++ or --), when delivered
			if (valLeft < 0)
				flow.AddResources(stoppingTime, ((valBefore + resources < 0) ? -valLeft : valLeft));

			return valLeft;
		}

		public static double TruncateResources(Resources res, double limitLeft)
		{
			// The ratio keeps capacity+limitLeft out of capacity; scaling clamps it at zero, but
			// the unclamped value is returned. Example: capacity 300 and limitLeft -200 give a
			// ratio of 1/3.
			var capacity = res.Capacity();
			// Calculate truncation ratio
			var ratio = (capacity + limitLeft)/capacity;
			res.Scale(ratio < 0 ? 0 : ratio);
			return ratio;
		}

		#endregion

		#region ResourcesIncomingCounter
		/// <summary>
		/// This counter is a plain add or subtract on IncomingResourcesToday, with no limit check.
		/// </summary>
		public void IncIncomingResourcesCounter(Resources resources)
		{
			WorldData.IncomingResourcesToday.Add(resources);
		}

		public void DecIncomingResourcesCounter(Resources resources)
		{
			WorldData.IncomingResourcesToday.Substract(resources);
		}
		#endregion

		#region Arrive

		/// <summary>
		/// The branches are tried in order and the first match wins. Any other combination throws
		/// ArgumentException. target also requires a UserOrLocation target type. A user who is
		/// neither owner nor target but passes IsSupportedBy is treated like the owner for forward
		/// troop moves. A trade from a user to themselves goes to the third branch, because the
		/// first two require !target.
		/// </summary>
		public void Arrive(Unit unit)
		{
			var hasTrading = unit.TradingPayload != null;
			var hasTroops = unit.TroopsPayload != null;
			var hasForward = unit.StateMovingForward != null;
			var hasBack = unit.StateMovingBack != null;
			var owner = AppModel.UserId == unit.OwnerUserId;
			var target = AppModel.UserId == unit.TargetUserId && unit.TargetTypeId == MapObjectTypeId.UserOrLocation;
			var supportTarget = !owner && !target && hasTroops && unit.TroopsPayload.IsSupportedBy(AppModel.UserId);

			if (hasTrading && hasBack && owner && !target)
				TradingMovingBackOwner(unit);
			else if (hasTrading && hasForward && owner && !target)
				TradingMovingForwardOwner(unit);
			else if (hasTrading && hasForward && target)
				TradingMovingForwardTarget(unit);
			else if (hasTroops && hasBack && owner)
				TroopsMovingBackOwner(unit);
			else if (hasTroops && hasForward && (owner || supportTarget) && !target)
				TroopsMovingForwardOwner(unit);
			else if (hasTroops && hasForward && target)
				TroopsMovingForwardTarget(unit);
			else
				throw new ArgumentException("unit");
		}

		private void TradingMovingBackOwner(Unit unit)
		{
			Unload(unit);
			Remove(unit);
		}

		private void TradingMovingForwardOwner(Unit unit)
		{
			// The message is recorded while the trading payload is still present, because
			// FlushTradingPayload runs next. The unit then turns back, reusing the forward arrival
			// time and original travel time, and stays in the list.
			User.Messages.TradingPayloadArrived(User.Normalization.Time, unit.OwnerUserId, unit.TargetUserId, unit.TradingPayload);

			unit.FlushTradingPayload();

			unit.MoveBack(unit.StateMovingForward.ArrivalTime, unit.StateMovingForward.OriginalTravelTime, false);
		}

		private void TradingMovingForwardTarget(Unit unit)
		{
			User.Messages.TradingPayloadArrived(User.Normalization.Time, unit.OwnerUserId, unit.TargetUserId, unit.TradingPayload);
			Unload(unit);
			Remove(unit);
		}

		private void TroopsMovingBackOwner(Unit unit)
		{
			// The automatic hide comes from an item effect and never applies to Bunker orders. The
			// read context is disposed at the end of the using statement.
			bool vipActive;
			using (var rc = AppModel.ReadUserOrUseCurrent())
			    vipActive = unit.TroopsPayload.Order != TroopsOrderId.Bunker && rc.Items.HasEffect(ItemEffectTypeId.UnitReturnAutoHide);

            var hideInBunker = unit.StateMovingBack.HideInBunker || vipActive;
			if (unit.ContainsHero)
			{
				using (var context = AppModel.EditUser())
				{
					// The hero status is set in its own edit context before any unloading. Unload
					// can then set InSector again for a unit that is not hidden.
					context.Hero.ChangeStatus(hideInBunker ? HeroState.InBunker : HeroState.InSector);
				}
			}

			if (hideInBunker)
				UnloadToBunker(unit);
			else
				Unload(unit);

			// The returning unit is removed whichever way its troops were unloaded.
			Remove(unit);
		}

		private void TroopsMovingForwardOwner(Unit unit)
		{
			unit.WaitArrival();
		}

		private void TroopsMovingForwardTarget(Unit unit)
		{
			var payload = unit.TroopsPayload;

			// Any order other than Bunker only waits at the target.
			if (payload.Order != TroopsOrderId.Bunker)
			{
				unit.WaitArrival();
				return;
			}

			// With no bunker unit yet, this unit becomes the bunker unit: hero squad troops are
			// folded into Troops and the squad is cleared. Otherwise its payload merges into the
			// existing bunker unit and it is removed.
			var unitInBunker = FindInBunkerUnit();
			if (unitInBunker == null)
			{
				if (!unit.TroopsPayload.HeroSquadIsNullOrEmpty)
				{
					var heroSquadTroops = unit.TroopsPayload.HeroSquad.Troops;
					var troops = unit.TroopsPayload.Troops ?? (unit.TroopsPayload.Troops = new Troops.Troops());
					troops.AddTroops(heroSquadTroops);
					unit.TroopsPayload.HeroSquad = null;
				}
				unit.StayInSector();
			}
			else
			{
				unitInBunker.MergeTroopsPayload(unit.TroopsPayload);
				Remove(unit);
			}

			if (unit.ContainsHero)
			{
				using (var context = AppModel.EditUser())
				{
					context.Hero.ChangeStatus(HeroState.InBunker);
				}
			}
		}

		#endregion

		#region RobberyCounter

		public void IncRobberyCounter(int count, DateTime time, bool skipLimits = false, bool skipTimeChange = false)
		{
			// Each step goes through the single increment, so the caps and the timer apply every
			// time.
			for (var i = 0; i < count; i++)
				IncRobberyCounter(time, skipLimits, skipTimeChange);
		}

		/// <summary>
		/// The counter is capped at UserRobberyLimit unless skipLimits is set, and always at
		/// UserExtraRobberyLimit. Example: with limits 3 and 5, a counter of 3 rises to 4 and drops
		/// back to 3; with skipLimits it stays 4, and 5 can never be passed.
		/// </summary>
		public void IncRobberyCounter(DateTime time, bool skipLimits = false, bool skipTimeChange = false)
		{
			var kud = StaticData.Current.KnownUsersData;

			// Add one to counter
			RobberyCounter += 1;

			// Check limit after add
			if (RobberyCounter > kud.UserRobberyLimit && !skipLimits)
				RobberyCounter = kud.UserRobberyLimit;

			if (RobberyCounter >= kud.UserExtraRobberyLimit)
				RobberyCounter = kud.UserExtraRobberyLimit;

			RefreshTimer(time, skipTimeChange);
		}

		/// <summary>
		/// At zero with a refill pending, this returns false. At zero with no timer, the counter is
		/// first reset to UserRobberyLimit. A timer starts when the count drops below the limit and
		/// none is running, and an existing timer is kept. The event is queued only when the call
		/// succeeds.
		/// </summary>
		public bool DecRobberyCounter(DateTime time)
		{
			var kud = StaticData.Current.KnownUsersData;

			if (WorldData.RobberyCounter <= 0)
			{
				if (NextAvailableRobberyDate != null)
					return false;
				WorldData.RobberyCounter = kud.UserRobberyLimit;
			}

			// Remove one from counter
			RobberyCounter--;

			if (RobberyCounter >= kud.UserRobberyLimit)
				NextAvailableRobberyDate = null;
			else if (NextAvailableRobberyDate == null)
				NextAvailableRobberyDate = time.AddHours(kud.RobberyCountUpdateHours);

			OnRobberyCounterChanged.Enqueue();
			return true;
		}

		/// <summary>
		/// At or above the limit the timer is cleared. Otherwise, unless skipTimeChange is set, it
		/// moves on RobberyCountUpdateHours from its current date, or from time if there was none.
		/// Example: 12:00 plus 4 hours gives 16:00.
		/// </summary>
		private void RefreshTimer(DateTime time, bool skipTimeChange = false)
		{
			var kud = StaticData.Current.KnownUsersData;

			if (WorldData.RobberyCounter >= kud.UserRobberyLimit)
			{
				WorldData.NextAvailableRobberyDate = null;
				return;
			}

			if (skipTimeChange)
				return;

			NextAvailableRobberyDate = NextAvailableRobberyDate == null
									   ? time.AddHours(kud.RobberyCountUpdateHours)
									   : NextAvailableRobberyDate.Value.AddHours(kud.RobberyCountUpdateHours);
		}
		#endregion

		#region MissileStrikesCounter

		/// <summary>
		/// Below the limit, the timer moves on from its current date or from DateTime.UtcNow. At or
		/// above the limit, the counter is clamped and the timer cleared.
		/// </summary>
		public void IncMissileStrikeCounter()
		{
			var kud = StaticData.Current.KnownUsersData;

			++MissileStrikesCounter;

			if (MissileStrikesCounter < kud.MissileStrikesLimit)
			{
				NextAvailableMissileStrikeDate = (NextAvailableMissileStrikeDate ?? DateTime.UtcNow).AddHours(kud.MissileCountUpdateHours);
			}
			else
			{
				NextAvailableMissileStrikeDate = null;
				MissileStrikesCounter = kud.MissileStrikesLimit;
			}
		}

		/// <summary>
		/// This follows the same zero rule as DecRobberyCounter. A timer is started only if none is
		/// running, and the timer is not cleared at the limit.
		/// </summary>
		public bool DecMissileStrikeCounter(DateTime time)
		{
			if (MissileStrikesCounter <= 0)
			{
				if (NextAvailableMissileStrikeDate != null)
					return false;
				MissileStrikesCounter = StaticData.Current.KnownUsersData.MissileStrikesLimit;
			}

			--MissileStrikesCounter;

			if (NextAvailableMissileStrikeDate == null)
				NextAvailableMissileStrikeDate = time.AddHours(StaticData.Current.KnownUsersData.MissileCountUpdateHours);

			OnMissileStrikeCounterChanged.Enqueue();
			return true;
		}

		#endregion

		public UnitDisplayType GetUnitDisplayType(Unit unit)
		{
			// A trading payload takes precedence over any troops payload.
			if (unit.TradingPayload != null)
				return UnitDisplayType.Caravan;

			if (unit.TroopsPayload == null)
				throw new ArgumentException("unit id {0} - both payloads are null");

			switch (unit.TroopsPayload.Order)
			{
				case TroopsOrderId.Robbery:
				case TroopsOrderId.Occupation:
					return UnitDisplayType.Robbery;

				case TroopsOrderId.Intelligence:
					return UnitDisplayType.Intelligence;

				case TroopsOrderId.Reinforcement:
					return UnitDisplayType.Reinforcement;

				case TroopsOrderId.Return:
					return UnitDisplayType.Return;

				// An empty Troops gives Unknown. If Missile1 or Missile2 is present the unit shows
				// as Missile, otherwise as BigMissile.
				case TroopsOrderId.MissileStrike1:
					if (unit.TroopsPayload.Troops == null)
						return UnitDisplayType.Unknown;
					var type = unit.TroopsPayload.Troops.CountByType.ContainsKey((int) TroopsTypeId.Missile1) ||
							   unit.TroopsPayload.Troops.CountByType.ContainsKey((int) TroopsTypeId.Missile2)
						? UnitDisplayType.Missile
						: UnitDisplayType.BigMissile;
					return type;

				case TroopsOrderId.MonsterAttack:
					return UnitDisplayType.MonsterSlayer;
			}

			// Orders not listed here, such as Bunker, show as Unknown.
			return UnitDisplayType.Unknown;
		}
	}
}
