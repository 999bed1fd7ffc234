/*
 * Sends a unit (a troops or trading caravan) from an owner to a target, applying the change
 * locally before the server answers and reconciling it afterwards. The constructor packs its
 * arguments into an Input, and Validate checks that Input against the user's state. PreEdit
 * creates or reuses a local Unit, which is kept in _unit and marked as waiting for arrival. Edit
 * then merges the server's Unit into it and updates bunker, support, counters, stats, shield and
 * hero state. Undo reverses PreEdit, and HandleError turns certain server faults into note
 * updates, notifications or the ConfirmTroopsSending flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.GameServer.Dto;
using Json;

namespace Assets.Model.Base.Gameplay.Units
{
  public class UnitSendCmd : UserEditCmd<UnitSendCmd.Input, Unit>
  {
    /// <summary>
    /// Logger for this command type, resolved through reflection on the declaring type.
    /// </summary>
    private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Local unit built or located in PreEdit and shared with Undo, Edit and HandleError, which all
    /// read it after PreEdit has run.
    /// </summary>
    private Unit _unit;
    /// <summary>
    /// Set by HandleError when the server reports a shielded target whose shield time it supplies.
    /// </summary>
    public bool ConfirmTroopsSending;

    public UnitSendCmd(long ownerUserId, long targetUserId, TradingPayload tradingPayload, TroopsPayload troopsPayload,
      long? requestId = null, MapObjectTypeId targetTypeId = MapObjectTypeId.UserOrLocation, Troops.Troops bunkerTroops = null,
      bool confirmTroopsSending = false, int? monsterAttacksCount = null, Troops.Troops squadBunkerTroops = null)
    {
      EventCategory = EventCategory.Units;
      // Zero ids are only logged and the command is still built, so validation and the server
      // decide what happens next.
      if (ownerUserId == 0 || targetUserId == 0)
      {
        Log.Error("UnitSendCmd: owner or target is demo user");
      }

      // The confirmTroopsSending argument is stored as TargetSectorShield. The troops payload goes
      // through Clone() and bunker troops through the Troops constructor, while the squad bunker
      // troops are passed as given.
      Init("SendUnit",
        new Input
        {
          OwnerUserId = ownerUserId,
          TargetUserId = targetUserId,
          TargetTypeId = targetTypeId,
          TradingPayload = tradingPayload,
          TroopsPayload = troopsPayload?.Clone(),
          BunkerTroops = bunkerTroops != null ? new Troops.Troops(bunkerTroops) : null,
          TargetSectorShield = confirmTroopsSending,
          RequestId = requestId,
          MonsterAttacksCount = monsterAttacksCount,
          BunkerHeroSquadTroops = squadBunkerTroops
        });
    }

    protected override void Validate(UserReadContext user, Input input)
    {
        // Exactly one payload must be set. If both are null, the two tests are both true, the XOR
        // yields false and the negation throws; if both are set the same happens.
        if (!(input.TroopsPayload == null ^ input.TradingPayload == null)) 
        {
        throw new ClientLogicException("Only troops or trading payloads should be set");
      }

        // The current user must be one side of the send, either the owner or the target.
        if (input.OwnerUserId != user.Id && input.TargetUserId != user.Id)
        {
            throw new ClientLogicException("The user is not owner and not target user of the unit.");
        }

        if (input.TradingPayload != null)
        {
        ValidateTrading(input, user);
      }
      else if (input.TroopsPayload != null)
        {
        ValidateTroops(input, user);
      }
    }

    protected override void PreEdit(UserEditContext user, Input input)
    {
        // The first branch covers a self-send or the owner sending. The second covers the target
        // side receiving troops that sit in its sector, where the existing in-sector unit is
        // reused instead of a new one being created.
        if (input.OwnerUserId == input.TargetUserId || input.OwnerUserId == user.Id)
        {
            _unit = user.Units.CreateUnit(input.OwnerUserId, input.TargetUserId, input.TargetTypeId);
            _unit.TroopsPayload = input.TroopsPayload;
            _unit.TradingPayload = input.TradingPayload;
      user.Units.Add(_unit);
        }
        else if (input.TargetUserId == user.Id && input.TargetTypeId == MapObjectTypeId.UserOrLocation)
        {
        _unit = user.Units.FindInSectorUnit(input.OwnerUserId, input.TargetUserId);
      }

      // Whichever branch ran, the unit is shown as waiting for arrival and queued so that
      // state-change listeners see it.
      _unit.DisplayType = user.Units.GetUnitDisplayType(_unit);
      _unit.WaitArrival();
      user.Units.OnUnitStateChanged.Enqueue(_unit);
    }

    protected override bool Undo(UserEditContext user, Input input)
    {
        // Uses the same branch test as PreEdit, so each undo path matches the way _unit was
        // obtained.
        if (input.OwnerUserId == input.TargetUserId || input.OwnerUserId == user.Id)
        {
            // Rolls back the unit id counter together with removing the unit that PreEdit added.
            user.Units.DecrementLastUnitId();
      user.Units.Remove(_unit);
        }
        else if (input.TargetUserId == user.Id && input.TargetTypeId == MapObjectTypeId.UserOrLocation)
        {
        // On the target side the reused unit is put back into its in-sector state instead of being
        // removed.
        _unit.StayInSector();
        user.Units.OnUnitStateChanged.Enqueue(_unit);
      }

      // Undo always reports false.
      return false;
    }

    protected override void Edit(UserEditContext user, Input input, Unit unit)
    {
        // A null server unit means there is nothing to merge, so the optimistic change from
        // PreEdit is reverted, but only if PreEdit produced a unit.
        if (unit == null)
        {
            if (_unit != null)
            {
            Undo(user, input);
        }

            return;
      }

      // The local unit takes the server's data first; the rest of the method then reads the server
      // unit.
      _unit.Update(user, unit);
        if (user.Id == unit.OwnerUserId)
        {
            if (unit.StateMovingForward != null)
            {
            // Units.Load receives the server unit together with the bunker troops named in the
            // input.
            user.Units.Load(unit, input.BunkerTroops, input.BunkerHeroSquadTroops);
            if (unit.TroopsPayload != null && unit.TroopsPayload.HasSupport)
        {
          // For each support contribution carried by this unit, the supporter's unit sitting in
          // this user's sector is reduced. If the contribution matches its troops exactly, the
          // whole unit is removed; for example, a supported unit holding 10 units with 4 sent has
          // 6 left.
          foreach (SupportTroops supportTroops in unit.TroopsPayload.SupportTroops)
                {
                    Unit supportedUnit = user.Units.FindInSectorUnit(supportTroops.OwnerUserId, user.Id);
                    if (supportedUnit?.TroopsPayload == null)
                    {
            continue;
          }

          if (supportedUnit.TroopsPayload.Troops.Equals(supportTroops.Troops))
                    {
                        user.Units.Remove(supportedUnit);
          }
          else
                    {

            supportedUnit.TroopsPayload.Troops.RemoveTroops(supportTroops.Troops);
          }
        }
      }
            }

            // Robbery sends to anything other than a raid location decrement the robbery counter,
            // keyed by the departure time of the forward move.
            if (unit.TroopsPayload != null && unit.TroopsPayload.Order == TroopsOrderId.Robbery && unit.StateMovingForward != null && unit.TargetTypeId != MapObjectTypeId.RaidLocation)
            {
        user.Units.DecRobberyCounter(unit.StateMovingForward.DepartureTime);
      }

            if (unit.TroopsPayload != null && unit.TroopsPayload.Order == TroopsOrderId.MissileStrike1 && unit.StateMovingForward != null)
            {
                user.Units.DecMissileStrikeCounter(unit.StateMovingForward.DepartureTime);
            }

            // Reinforcement stats are counted only for troops moving forward to a user sector, not
            // to a location.
            if (unit.StateMovingForward != null && unit.TroopsPayload != null &&
          unit.TroopsPayload.Order == TroopsOrderId.Reinforcement &&
          unit.TargetTypeId == MapObjectTypeId.UserOrLocation && !unit.TargetIsLocation)
            {
        user.Stats.ReinforcementSent(unit.TroopsPayload.Troops);
      }

            if (unit.TradingPayload != null)
            {
        user.Stats.CaravanSended();
      }

            // A Bunker-order unit that is moving back subtracts its troops from the in-bunker
            // unit, and that unit is removed once it is empty.
            if (unit.TroopsPayload != null && unit.TroopsPayload.Order == TroopsOrderId.Bunker &&
          unit.StateMovingBack != null)
            {
                Unit unitFmb = user.Units.FindInBunkerUnit();
                if (unitFmb != null)
                {
                    unitFmb.TroopsPayload.Troops.RemoveTroops(unit.TroopsPayload.Troops);
                    if (unitFmb.TroopsPayload.Troops.IsEmpty)
                    {
                        user.Units.Remove(unitFmb);
                    }
                }
            }

            // Troops taken from the bunker for this send are summed into one diff before
            // subtraction. For example, 10 bunker troops plus 5 hero-squad troops remove 15 from
            // the bunker unit, which is dropped if nothing remains.
            if (input.BunkerTroops != null || input.BunkerHeroSquadTroops != null)
            {
                Unit unitFmb = user.Units.FindInBunkerUnit();
                if (unitFmb != null)
                {
                    Troops.Troops diffTroops = new Troops.Troops();

                    if (input.BunkerTroops != null)
                    {
            diffTroops.AddTroops(input.BunkerTroops);
          }

          if (input.BunkerHeroSquadTroops != null)
                    {
            diffTroops.AddTroops(input.BunkerHeroSquadTroops);
          }

          unitFmb.TroopsPayload.Troops.RemoveTroops(diffTroops);
                    if (unitFmb.TroopsPayload.Troops.IsEmpty)
                    {
                        user.Units.Remove(unitFmb);
                    }
                }
            }

            if (unit.TroopsPayload != null)
            {
                // The target counts as a raid if it is a raid location or an unoccupied location.
                // The location note is keyed by the negated TargetUserId, so -42 looks up note 42.
                // If the note is not available yet, the target is not treated as a raid.
                bool raid = unit.TargetTypeId == MapObjectTypeId.RaidLocation || (unit.TargetTypeId == MapObjectTypeId.UserOrLocation && unit.TargetIsLocation &&
                            AppModel.LocationNotes.TryGetNoteOrRequest(-unit.TargetUserId, out LocationNote note) && 
                            note.OccupantUserId == null &&
                            note.OccupantAllianceId == null);

                // Sending an intelligence, occupation, robbery, missile strike or liberation order
                // at a non-raid target removes the sender's own sector shield effect.
                if (!raid && (unit.TroopsPayload.Order == TroopsOrderId.Intelligence ||
                    unit.TroopsPayload.Order == TroopsOrderId.Occupation ||
                    unit.TroopsPayload.Order == TroopsOrderId.Robbery ||
                    unit.TroopsPayload.Order == TroopsOrderId.MissileStrike1 ||
                    unit.TroopsPayload.Order == TroopsOrderId.Liberation))
                    {
                        user.Items.RemoveItemEffect(ItemEffectTypeId.SectorShield);
                    }
            }

            // This test guards only the Return block below it.
            if (user.Id == unit.OwnerUserId)
            if (unit.TroopsPayload != null && unit.TroopsPayload.Order == TroopsOrderId.Return && !unit.TargetIsLocation)
            {
                // remove occupation marker only if there are no units in occupation status
                List<Unit> unitsInOccupation = user.Units.GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.InOtherSector, UnitFilterOwnerId.ThisUser, TroopsOrderId.Occupation).OrderBy(troop => troop.UnitId).ToList();
                // Only occupation units aimed at the same sector are considered, and the returning
                // unit's sector is used for the match.
                if (unitsInOccupation.FirstOrDefault(troop => !troop.TargetIsLocation && troop.TargetUserId == unit.TargetUserId) == null)
                    {
                    // no more troops on occupation for that sector
                    AppModel.UserNotes.UpdateOccupation(unit.TargetUserId);
                }
            }
      }
      else
            {
        // Non-owner (target) side: the old in-sector entry is replaced by the server unit. A troops
        // unit is kept only while it still carries troops or a hero squad.
        Unit unitFs = user.Units.FindInSectorUnit(unit.OwnerUserId, unit.TargetUserId);
                // The in-sector entry is removed whether or not the server unit is added back
                // below.
                if (unitFs != null)
                {
                    user.Units.Remove(unitFs);
                }
        // For example, a troops unit whose troops and hero squad are both empty is left out, while
        // a trading unit is always added.
        if (unit.TroopsPayload == null || !unit.TroopsPayload.Troops.IsEmpty || !unit.TroopsPayload.HeroSquadIsNullOrEmpty)
                {
          user.Units.Add(unit);
        }
      }

        // Both the owner and a user listed as supporting this unit move their hero out of the
        // sector when the unit contains the hero.
        if (user.Id == unit.OwnerUserId || (unit.TroopsPayload != null && unit.TroopsPayload.IsSupportedBy(user.Id)))
        {
            if (unit.ContainsHero)
            {
          user.Hero.ChangeStatus(HeroState.OutOfSector);
        }
      }

      // Known users are updated first, then the units collection records the sent unit.
      user.KnownUsers.UpdateOnUnitSent(user, unit);
      user.Units.Sent(unit);
    }

    protected override void HandleError(FaultDto faultDto)
    {
        // A shielded-target fault carries the shield end time as a JSON string in its message
        // parameters. It is parsed into the target's user note and ConfirmTroopsSending is raised;
        // the fault is not passed to the base handler.
        if (faultDto.Code == (int)ErrorCode.Sector_TargetUnderShieldNeedForceSend && faultDto.MessageKeyParams != null && AotFixes.AotAny(faultDto.MessageKeyParams))
        {
            if (faultDto.MessageKeyParams.ContainsKey("target_shield_time"))
            {
        // If the parsed value has no time, nothing is stored and the flag stays unchanged.
        DateTime? targetShieldTime = faultDto.MessageKeyParams["target_shield_time"].FromJsonStr<DateTime?>();
                if (targetShieldTime.HasValue)
                {
                    UserNote userNote = AppModel.UserNotes[_unit.TargetUserId];
          userNote.SectorShieldUntil = targetShieldTime;
          ConfirmTroopsSending = true;
        }
      }
        }
        else if (faultDto.Code == 2114 && AppModel.LocationNotes.Contains(System.Math.Abs(_unit.TargetUserId)) && 
                 AppModel.LocationNotes[System.Math.Abs(_unit.TargetUserId)].IsMonster)
        {
        ShowMonsterGoneNotification();
        AppModel.LocationNotes.MonstersRadarSelectedLevels = AppModel.LocationNotes.MonstersRadarSelectedLevels.Where(id => id != _unit.TargetUserId).ToArray();
      }
        else
        {
        // Any other fault, or a shield fault without parameters, falls through to the base
        // handling.
        base.HandleError(faultDto);
      }
    }

    private void ShowMonsterGoneNotification()
    {
      // The note is looked up by the negated target id, which matches the location convention of
      // negative TargetUserId.
      LocationNote monster = AppModel.LocationNotes[-_unit.TargetUserId];
        if (monster == null)
        {
            return;
        }

        // Chooses between the "gone" and the "dead" notification key according to the monster's
        // IsGone state.
        if (monster.MonsterInfo.IsGone)
        {
      AppModel.Notifications.Push("notification-monsters_monsterIsGone");
    }
        else
        {
      AppModel.Notifications.Push("notification-monsters_monsterIsDead");
    }
    }

    private static void ValidateTrading(Input input, UserReadContext user)
    {
        // At least one free caravan is required, counted for this user.
        if (user.Units.GetFreeCaravansCount(user) <= 0)
        {
            throw new ClientLogicException("Not enough caravans.");
        }

      // Resources are optional. When present, they must pass the checks in InvalidResources.
      if (input.TradingPayload.Resources != null && InvalidResources(input.TradingPayload.Resources))
      {
        throw new ClientLogicException("Invalid trading unit send requested.");
      }

      // Trading units may target only user sectors; both location kinds are rejected.
      if (input.TargetIsLocation || input.TargetTypeId == MapObjectTypeId.RaidLocation)
      {
        throw new ClientLogicException("Could not send trading unit to location or raid location");
      }

      // A drawing part is allowed only if its scene object type exists, has drawing info and is
      // not flagged as blocked for trade.
      if (input.TradingPayload.DrawingPart != null && !IsDrawingsPayloadValid(input.TradingPayload))
      {
        throw new ClientLogicException("Drawing is blocked for trading");
      }
    }

    private static void ValidateTroops(Input input, UserReadContext user)
    {
        if (input.TroopsPayload != null)
        {
            // The send is rejected only when the payload troops, the hero squad and both bunker
            // sources are all empty at once; any one non-empty source is enough to pass.
            if ((input.TroopsPayload.Troops == null || input.TroopsPayload.Troops.IsEmpty) && 
                input.TroopsPayload.HeroSquadIsNullOrEmpty && 
                (input.BunkerTroops == null || input.BunkerTroops.IsEmpty) && 
                (input.BunkerHeroSquadTroops == null || input.BunkerHeroSquadTroops.IsEmpty))
            {
                throw new ClientLogicException("Troops should be set");
            }
        }

        // Every troop type present in any source must have a positive count. For example, a zero
        // or negative entry in the bunker hero squad throws.
        if ((input.TroopsPayload.Troops != null && input.TroopsPayload.Troops.CountByType.Any(t => t.Value <= 0)) || 
            (!input.TroopsPayload.HeroSquadIsNullOrEmpty && input.TroopsPayload.HeroSquad.Troops.CountByType.Any(t => t.Value <= 0)) ||
            (input.BunkerTroops != null &&  input.BunkerTroops.CountByType.Any(t => t.Value <= 0)) ||
            (input.BunkerHeroSquadTroops != null && input.BunkerHeroSquadTroops.CountByType.Any(t => t.Value <= 0)))
        {
            throw new ClientLogicException("Invalid troops payload.");
        }

        // Rejects order values that are outside the TroopsOrderId enum.
        if (!Enum.IsDefined(typeof(TroopsOrderId), input.TroopsPayload.Order))
        {
            throw new ClientLogicException("Invalid troops order");
        }
        
        if (input.BunkerTroops != null || input.BunkerHeroSquadTroops != null)
        {
            // Bunker troops cannot be combined with a Bunker or Return order.
            if (input.TroopsPayload.Order == TroopsOrderId.Bunker ||
                input.TroopsPayload.Order == TroopsOrderId.Return)
            {
              throw new ClientLogicException("Can not send unit with order Bunker to bunker");
            }
        }

        // Checks on the hero squad apply to every order except Return.
        if (input.TroopsPayload != null && !input.TroopsPayload.HeroSquadIsNullOrEmpty && input.TroopsPayload.Order != TroopsOrderId.Return)
        {
            if (user.Hero.State == HeroState.Dead)
            {
                throw new ClientLogicException("Hero is dead");
            }

            // The combined capacity from HeroSquadCapacity is compared with the hero's squad-size
            // characteristic, truncated to an int.
            if (input.HeroSquadCapacity > (int)user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroSquadSize))
            {
                throw new ClientLogicException("Hero squad size exceeded");
            }
        }
    }

    private static bool InvalidResources(Resources res)
    {
        // The total capacity must equal GetAny() within 0.0001. Beyond that, the total must not
        // exceed the caravan capacity limit, no resource may be negative, and Money must not be
        // below zero.
        double resourcesSum = res.Capacity();
      return res.IsNegative() ||
        System.Math.Abs(resourcesSum - res.GetAny()) > 0.0001 ||
        resourcesSum > StaticData.Current.ConstructionData.MaxCaravansCapacity ||
        res.Money < 0;
    }

    private static bool IsDrawingsPayloadValid(TradingPayload payload)
    {
      SceneObjectType type = StaticData.GetObjectType(payload.DrawingPart.TypeId);
      // An unset IsBlockedForTrade counts as not blocked.
      return type != null && type.DrawingInfo != null && (!type.DrawingInfo.IsBlockedForTrade.HasValue ||
                                                          !type.DrawingInfo.IsBlockedForTrade.Value);
    }

    /// <summary>
    /// Serialized request body. The Json attributes give the wire keys, and members marked JsonSkip
    /// are computed from the fields and not sent.
    /// </summary>
    public class Input
    {
      [Json("o")] public long OwnerUserId;
      [Json("t")] public long TargetUserId;
      [Json("u")] public MapObjectTypeId TargetTypeId;
      [Json("di")] public TradingPayload TradingPayload;
      [Json("ti")] public TroopsPayload TroopsPayload;
      [Json("bt")] public Troops.Troops BunkerTroops;
      /// <summary>
      /// Filled from the constructor's confirmTroopsSending argument.
      /// </summary>
      [Json(".s")] public bool? TargetSectorShield;
      [Json(".r")] public long? RequestId;
      [Json(".ma")] public int? MonsterAttacksCount;
      [Json(".bhs")] public Troops.Troops BunkerHeroSquadTroops;

      /// <summary>
      /// A location target is a UserOrLocation whose TargetUserId is negative.
      /// </summary>
      [JsonSkip] public bool TargetIsLocation => TargetTypeId == MapObjectTypeId.UserOrLocation && TargetUserId < 0;

      /// <summary>
      /// Sums the squad capacity and the bunker squad capacity, both computed with false passed to
      /// Capacity, and then subtracts one. For example, 3 + 2 - 1 = 4, which passes against a squad
      /// size of 4 and fails against 3.
      /// </summary>
      [JsonSkip] public long HeroSquadCapacity => (TroopsPayload.HeroSquadIsNullOrEmpty ? 0 : TroopsPayload.HeroSquad.Troops.Capacity(false)) + (BunkerHeroSquadTroops != null ? BunkerHeroSquadTroops.Capacity(false) : 0) - 1;
    }
  }
}
