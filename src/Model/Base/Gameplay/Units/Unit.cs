/*
 * A unit moving on the map between an owner and a target, serialized with short JSON keys, with
 * several nullable state objects and three nullable payloads. WaitArrival, StayInSector, MoveBack
 * and MoveForward each clear every state field before setting one, and both SetPayload overloads
 * clear all payloads before setting one. Computed properties read AppModel.ServerTime, so their
 * values change as time passes. Update copies a received unit wholesale and enqueues
 * OnUnitStateChanged, while UpdateExternal replaces only ids and movement states. Identity comes
 * in two forms: GetHashCode uses RecordId, while EqualsById, IsCorrespondingUnit and GetCombinedId
 * use unit, owner and target ids.
 */
using System;
using System.Globalization;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Model.Base.Gameplay.Units.States;

namespace Assets.Model.Base.Gameplay.Units
{
	public class Unit : IUpdatable<Unit>
	{
		[Json.Json(".r")]
		public long? RecordId;

		[Json.Json(".e")]
		public long? EntityId;

		[Json.Json("i")]
		public long UnitId;

		[Json.Json("o")]
		public long OwnerUserId;

		[Json.Json("t")]
		public long TargetUserId;

		[Json.Json("u")]
		public MapObjectTypeId TargetTypeId;

		[Json.Json(".d")]
		public UnitDisplayType DisplayType;

		[Json.Json(".op")]
		public MapPos OwnerMapPos;

		[Json.Json(".tp")]
		public MapPos TargetMapPos;

		[Json.Json("sf")]
		public UnitStateMoving StateMovingForward;

		[Json.Json("sb")]
		public UnitStateMoving StateMovingBack;

		[Json.Json("ss")]
		public UnitStateInSector StateInTargetSector;

		[Json.Json("sp")]
		public UnitStatePendingArrival StatePendingArrival;

		[Json.Json("sr")]
		public UnitStatePendingDepartureBack StatePendingDepartureBack;

		[Json.Json("sc")]
		public UnitStateCanceling StateCanceling;

		[Json.Json("sa")]
		public UnitStateCancelationFailed StateCancelationFailed;

		[Json.Json("pd")]
		public TradingPayload TradingPayload;

		[Json.Json("po")]
		public TradingOfferPayload TradingOfferPayload;

		[Json.Json("pt")]
		public TroopsPayload TroopsPayload;

		/// <summary>
		/// Not serialized; while true, IsCancelable returns false.
		/// </summary>
		[Json.JsonSkip]
		public bool MovementBoostApplied;

		[Json.JsonSkip]
		public bool IsExtUnit
		{
			get
			{
				// && binds tighter than ||, so EntityId must be set and then either the current
				// user is neither owner nor target, or is the target of a unit moving back.
				return EntityId != null && 
					(AppModel.UserId != TargetUserId && AppModel.UserId != OwnerUserId ||
					AppModel.UserId == TargetUserId && StateMovingBack != null);
			}
		}

		/// <summary>
		/// A negative TargetUserId is treated as a location target rather than a user.
		/// </summary>
		[Json.JsonSkip]
		public bool TargetIsLocation { get { return TargetUserId < 0; } }

		[Json.JsonSkip]
		public bool IsMine { get { return OwnerUserId == AppModel.UserId; } }

		[Json.JsonSkip]
		public bool IsGoingToMySector
		{
			get
			{
				// True for the user's own units moving back or for other users' units moving
				// forward; the target id is not checked.
				return IsMine && StateMovingBack != null || !IsMine && StateMovingForward != null;
			}
		}

		[Json.JsonSkip]
		public bool IsArrived
		{
			get
			{
				var serverTime = AppModel.ServerTime.UtcNow;
				// The comparison is strict, so a unit whose arrival time equals the current server
				// time does not count as arrived yet.
				return StateMovingBack != null && StateMovingBack.ArrivalTime < serverTime ||
				       StateMovingForward != null && StateMovingForward.ArrivalTime < serverTime;
			}
		}

		[Json.JsonSkip]
		public bool ContainsHero
		{
			get
			{
				var tp = TroopsPayload;
				// Either the hero squad or the main troops can hold the hero; both are
				// null-checked and checked for emptiness first.
				return tp != null && (
					(!tp.HeroSquadIsNullOrEmpty && tp.HeroSquad.Troops.ContainsHeroTroop) ||
					(tp.Troops != null && !tp.Troops.IsEmpty && tp.Troops.ContainsHeroTroop)
				);
			}
		}

		public void Update(UserEditContext user, Unit other)
		{
			// The nullable ids keep their current values when the incoming ones are null. Every
			// other field is overwritten, including with null, and MovementBoostApplied is not
			// copied.
			RecordId = other.RecordId ?? RecordId;
			EntityId = other.EntityId ?? EntityId;
			UnitId = other.UnitId;
			OwnerUserId = other.OwnerUserId;
			TargetUserId = other.TargetUserId;
			TargetTypeId = other.TargetTypeId;
			DisplayType = other.DisplayType;
			OwnerMapPos = other.OwnerMapPos;
			TargetMapPos = other.TargetMapPos;
			StateMovingForward = other.StateMovingForward;
			StateMovingBack = other.StateMovingBack;
			StateInTargetSector = other.StateInTargetSector;
			StatePendingArrival = other.StatePendingArrival;
			StatePendingDepartureBack = other.StatePendingDepartureBack;
			StateCanceling = other.StateCanceling;
			StateCancelationFailed = other.StateCancelationFailed;
			TradingPayload = other.TradingPayload;
			TradingOfferPayload = other.TradingOfferPayload;
			TroopsPayload = other.TroopsPayload;
			user.Units.OnUnitStateChanged.Enqueue(this);
		}

		/// <summary>
		/// Folds ids, type, display type, every state and every payload with multiply-by-397 and
		/// XOR. RecordId, EntityId, map positions and MovementBoostApplied are left out, and
		/// unchecked lets the multiplications wrap on overflow.
		/// </summary>
		public int CalcHash()
		{
			unchecked
			{
				int result = UnitId.GetHashCode();
				result = (result * 397) ^ OwnerUserId.GetHashCode();
				result = (result * 397) ^ TargetUserId.GetHashCode();
				result = (result * 397) ^ (int)TargetTypeId;
				result = (result * 397) ^ (int)DisplayType;
				result = (result * 397) ^ (StateMovingForward != null ? StateMovingForward.GetHashCode() : 0);
				result = (result * 397) ^ (StateMovingBack != null ? StateMovingBack.GetHashCode() : 0);
				result = (result * 397) ^ (StateInTargetSector != null ? StateInTargetSector.GetHashCode() : 0);
				result = (result * 397) ^ (StatePendingArrival != null ? StatePendingArrival.GetHashCode() : 0);
				result = (result * 397) ^ (StatePendingDepartureBack != null ? StatePendingDepartureBack.GetHashCode() : 0);
				result = (result * 397) ^ (StateCanceling != null ? StateCanceling.GetHashCode() : 0);
				result = (result * 397) ^ (StateCancelationFailed != null ? StateCancelationFailed.GetHashCode() : 0);
				result = (result * 397) ^ (TradingPayload != null ? TradingPayload.GetHashCode() : 0);
				result = (result * 397) ^ (TradingOfferPayload != null ? TradingOfferPayload.GetHashCode() : 0);
				result = (result * 397) ^ (TroopsPayload != null ? TroopsPayload.GetHashCode() : 0);
				return result;
			}
		}

		void ResetState()
		{
			StateMovingForward = null;
			StateMovingBack = null;
			StateInTargetSector = null;
			StatePendingArrival = null;
			StatePendingDepartureBack = null;
			StateCanceling = null;
			StateCancelationFailed = null;
		}

		public void WaitArrival()
		{
			ResetState();
			StatePendingArrival = new UnitStatePendingArrival();
		}

		public void StayInSector()
		{
			ResetState();
			StateInTargetSector = new UnitStateInSector();
		}

		/// <summary>
		/// Arrival is departure plus the span: departing at T with a 5-minute span gives arrival at
		/// T+5 minutes, and OriginalTravelTime keeps the 5 minutes for Progress.
		/// </summary>
		public void MoveBack(DateTime departureTime, TimeSpan timespan, bool hideInBunker = false)
		{
			ResetState();
			StateMovingBack = new UnitStateMoving
			{
				DepartureTime = departureTime,
				ArrivalTime = departureTime + timespan,
				HideInBunker = hideInBunker,
				OriginalTravelTime = timespan
			};
		}

		public void MoveForward(DateTime departureTime, TimeSpan timespan)
		{
			ResetState();
			StateMovingForward = new UnitStateMoving
			{
				DepartureTime = departureTime,
				ArrivalTime = departureTime + timespan,
				OriginalTravelTime = timespan
			};
		}

		public void ResetPayloads()
		{
			TradingPayload = null;
			TradingOfferPayload = null;
			TroopsPayload = null;
		}

		/// <summary>
		/// Collapses both hero squads' troops into the main troops and leaves HeroSquad null. The
		/// existing TroopsPayload must be non-null.
		/// </summary>
		public void MergeTroopsPayload(TroopsPayload payload)
		{
			var prev = TroopsPayload;
			// The Order of the incoming payload is ignored. Example: previous troops 10 plus a
			// 1-troop hero squad, merged with a payload of 5 troops and no hero squad, gives 16
			// troops in Troops.
			var troops = Assets.Model.Base.Gameplay.Troops.Troops.AddTroops(prev.Troops, payload.Troops);
			if (!prev.HeroSquadIsNullOrEmpty)
				troops = Assets.Model.Base.Gameplay.Troops.Troops.AddTroops(troops, prev.HeroSquad.Troops);
			// Despite its name, heroSquad holds the full combined troop set; an empty Troops is
			// added in when the incoming payload has no hero squad.
			var heroSquad = Assets.Model.Base.Gameplay.Troops.Troops.AddTroops(troops, payload.HeroSquadIsNullOrEmpty ? new Assets.Model.Base.Gameplay.Troops.Troops() : payload.HeroSquad.Troops);

			TroopsPayload = new TroopsPayload
			{
				Order = prev.Order,
				Troops = heroSquad,
				HeroSquad = null
			};
		}

		public void MergeTroopsPayload(Troops.Troops troops)
		{
			var prev = TroopsPayload;
			// Requires a non-null TroopsPayload. Unlike the other overload, this keeps the
			// previous hero squad and adds only to the main troops.
			var merge = new Assets.Model.Base.Gameplay.Troops.Troops(prev.Troops);
			merge.AddTroops(troops);

			TroopsPayload = new TroopsPayload
			{
				Order = prev.Order,
				Troops = merge,
				HeroSquad = prev.HeroSquad
			};
		}

		public void SetPayload(TradingPayload payload)
		{
			// Clearing first leaves the trading payload as the only payload set.
			ResetPayloads();
			TradingPayload = payload;
		}

		public void SetPayload(TroopsPayload payload)
		{
			ResetPayloads();
			// Clearing first leaves the troops payload as the only payload set.
			TroopsPayload = payload;
		}

		public void FlushTradingPayload()
		{
			// Requires a non-null TradingPayload; caravan count and speed carry over while
			// resources and drawing part are dropped.
			var prev = TradingPayload;
			TradingPayload = new TradingPayload
			{
				NumberOfCaravans = prev.NumberOfCaravans,
				CaravanSpeed = prev.CaravanSpeed,
				Resources = null,
				DrawingPart = null
			};
		}

		#region helpers

		[Json.JsonSkip]
		public DateTime? ArrivalTime
		{
			get
			{
				// Forward movement takes precedence over moving back, and the result is null when
				// neither is set; TravelTime and DepartureTime follow the same order.
				if (StateMovingForward != null)
					return StateMovingForward.ArrivalTime;
				if (StateMovingBack != null)
					return StateMovingBack.ArrivalTime;
				return null;
			}
		}

		[Json.JsonSkip]
		public TimeSpan? TravelTime
		{
			get
			{
				if (StateMovingForward != null)
					return StateMovingForward.OriginalTravelTime;
				if (StateMovingBack != null)
					return StateMovingBack.OriginalTravelTime;
				return null;
			}
		}

		[Json.JsonSkip]
		DateTime? DepartureTime
		{
			get
			{
				if (StateMovingForward != null)
					return StateMovingForward.DepartureTime;
				if (StateMovingBack != null)
					return StateMovingBack.DepartureTime;
				return null;
			}
		}

		[Json.JsonSkip]
		public int? Progress
		{
			get
			{
				// Example: 100 s total travel with 25 s left gives (int)(100 * 0.75) = 75. Past
				// arrival, or with under one whole second left (the truncation gives 0), the
				// result is 100.
				if (!ArrivalTime.HasValue || !TravelTime.HasValue)
					return null;
				var now = AppModel.ServerTime.UtcNow;
				if (now > ArrivalTime.Value)
					return 100;
				double left = (ArrivalTime.Value - now).TotalSeconds;
				if ((int)left == 0)
					return 100;
				double total = TravelTime.Value.TotalSeconds;
				return (int)(100 * (1 - left / total));
			}
		}

		[Json.JsonSkip]
		public TimeSpan? LeftTime
		{
			get
			{
				if (!ArrivalTime.HasValue) return null;
				// The result goes negative once the arrival time has passed.
				return ArrivalTime.Value - AppModel.ServerTime.UtcNow;
			}
		}

		[Json.JsonSkip]
		public bool IsCancelable 
		{ 
			get
			{
				// Example: launched 30 s ago with 2 minutes left, it is cancelable; at 70 s after
				// launch or with 8 s left, it is not.
				if (DepartureTime == null || MovementBoostApplied)
					return false;
				var minuteTimeSpan = TimeSpan.FromMinutes(1);
				var tenSecondsTimeSpan = TimeSpan.FromSeconds(10);
				// unit is cancelable only if there is at least 10 seconds left until arrival
				var untilArrival = ArrivalTime != null ? ArrivalTime.Value - AppModel.ServerTime.UtcNow : (TimeSpan?)null;
				if (untilArrival != null && untilArrival < tenSecondsTimeSpan)
				{
					return false;
				}
				// unit is cancelable only during 1 minute since launch 
				var fromDeparture = DepartureTime != null ? AppModel.ServerTime.UtcNow - DepartureTime.Value : (TimeSpan?)null;
				return fromDeparture != null && fromDeparture < minuteTimeSpan;
			}
		}

		[Json.JsonSkip]
		public bool EnoughTimeForBoost
		{
			get
			{
				if (ArrivalTime == null)
					return false;

				var minuteTimeSpan = TimeSpan.FromMinutes(1);
				var untilArrival = ArrivalTime != null ? ArrivalTime.Value - AppModel.ServerTime.UtcNow : (TimeSpan?)null;
				// The minute boundary is inclusive: exactly 60 s left still counts as enough.
				return untilArrival != null && untilArrival >= minuteTimeSpan;
			}
		}

		public bool IsCancelableByItem(UserReadContext user)
		{
			if (DepartureTime == null)
				return false;

			bool isCancelable = IsCancelable;

			// Requires the normal cancel window to be closed, so this and IsCancelable are never
			// both true. The user must also own the unit and hold an AnyTimeArmyCallback item.
			return user.Id == OwnerUserId && !isCancelable && user.Items != null &&
					user.Items.HasItem(Items.Data.ItemKindId.AnyTimeArmyCallback);
		}
		
		#endregion

		public override string ToString()
		{
			// Uses invariant culture for the coordinates and prints "??" when OwnerMapPos is null.
			return string.Format("u:{0} t:{1} o:{2} from:({3}:{4})",
				 UnitId, TargetUserId, OwnerUserId, OwnerMapPos == null ? "??" : OwnerMapPos.X.ToString(CultureInfo.InvariantCulture), OwnerMapPos == null ? "??" : OwnerMapPos.Y.ToString(CultureInfo.InvariantCulture));
		}

		public override int GetHashCode()
		{
			// Switches from the reference-based hash to the RecordId hash once RecordId becomes
			// non-null, for example through Update or UpdateExternal.
			return RecordId != null ? RecordId.Value.GetHashCode() : base.GetHashCode();
		}

		 public bool EqualsById(Unit other)
		{
			return other != null && UnitId == other.UnitId && TargetUserId == other.TargetUserId && OwnerUserId == other.OwnerUserId;
		}

		 public bool IsCorrespondingUnit(Unit unit2)
		 {
		 	return IsCorrespondingUnit(unit2.UnitId, unit2.OwnerUserId, unit2.TargetUserId, unit2.TroopsPayload != null && unit2.TroopsPayload.IsShadow, unit2.OwnerMapPos);
		 }

		 public bool IsCorrespondingUnit(long id, long ownerId, long targetId, bool isShadow, MapPos ownerMapPos)
		 {
		 	// For shadow troop payloads the owner map position must also match, and a null
		 	// ownerMapPos never matches; otherwise the three ids are enough.
		 	return isShadow
		 		? (UnitId == id && OwnerUserId == ownerId && TargetUserId == targetId && ownerMapPos != null && ownerMapPos.Equals(OwnerMapPos))
		 		: (UnitId == id && OwnerUserId == ownerId && TargetUserId == targetId);
		 }

		public int GetCombinedId()
		{
			unchecked
			{
				int result = UnitId.GetHashCode();
				result = (result * 397) ^ OwnerUserId.GetHashCode();
				result = (result * 397) ^ TargetUserId.GetHashCode();
				// Uses the same key as IsCorrespondingUnit: owner X and Y are folded in only for
				// shadow troop payloads with a known owner position.
				if (TroopsPayload != null && TroopsPayload.IsShadow && OwnerMapPos != null)
				{
					result = (result * 397) ^ OwnerMapPos.X;
					result = (result * 397) ^ OwnerMapPos.Y;
				}
				return result;
			}
		}

		//  External units should be updated only if received RecordId
		// 	differs from already existing one
		public bool UpdateExternal(Unit other)
		{
			// Two null RecordIds compare equal, so a unit with no record id is never refreshed
			// this way. Only ids and the two moving states are replaced, and no change
			// notification is enqueued.
			if (RecordId == other.RecordId)
				return false;

			RecordId = other.RecordId;
			EntityId = other.EntityId;

			StateMovingForward = other.StateMovingForward;
			StateMovingBack = other.StateMovingBack;
			return true;
		}

		
	}
}
