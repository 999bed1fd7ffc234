/*
 * Turns a moving unit's state fields and payloads into enum values and localization keys for the
 * moving-units screens. A unit exposes one nullable object per state, and the first non-null
 * object in a fixed priority order decides the result. GetUnitOrderIdIndex first checks a few
 * special return cases and then hands the troops order to GetOrderIdIndex. IsHostileAction marks
 * the orders that count as attacks.
 */
namespace Assets.Model.Base.Common.Misc
{
  using Assets.Model.Base.Gameplay.Troops;
  using Assets.Model.Base.Gameplay.Units;
  using Assets.ViewModel.Base.Forms;
  using SendTroops = Assets.ViewModel.Base.Forms.SendTroops;
  using System;
  

  /// <summary>
  /// Содержит вспомогательные методы для работы с юнитами.
  /// </summary>
  public static class UnitHelper
  {
    public enum OrderIdIndex
    {
      Robbery,
      Occupation,
      Reinforcement,
      Intelligence,
      Return,
      Bunker,
      Caravan,
      TroopsReview,
      MissileStrike,
      MonsterAttack,
      BattleReportHeroSquadReview,
      HeroSquadReview
    }

    public enum UnitState
    {
      StateMovingForward,
      StateMovingBack,
      UnitStateInSector,
      UnitStatePendingArrival,
      UnitStatePendingDepartureBack,
      UnitStateCanceling,
      UnitStateCancelationFailed
    }

    #region Public Methods

    public static UnitState GetUnitState(Unit unit)
    {

      // The checks run in priority order, so a unit with both a forward and a back state reports
      // StateMovingForward. When no state object is set, the result is UnitStateCanceling.
      if (unit.StateMovingForward != null)
        return UnitState.StateMovingForward;
      
      if (unit.StateMovingBack != null)
        return UnitState.StateMovingBack;

      if (unit.StateInTargetSector != null)
        return UnitState.UnitStateInSector;

      if (unit.StatePendingArrival != null)
        return UnitState.UnitStatePendingArrival;

      if (unit.StatePendingDepartureBack != null)
        return UnitState.UnitStatePendingDepartureBack;

      if (unit.StateCanceling != null)
        return UnitState.UnitStateCanceling;

      return unit.StateCancelationFailed != null ? UnitState.UnitStateCancelationFailed : UnitState.UnitStateCanceling;
    }

    public static string GetMovingUnitPendingStateTitle(Unit unit)
    {
      // Returns a localization key. Pending arrival takes precedence over pending departure back,
      // and a unit in neither state gets an empty string.
      if (unit.StatePendingArrival != null)
        return "forms-commandCenter-movingUnits-pendingArrival";

      return unit.StatePendingDepartureBack != null ? "forms-commandCenter-movingUnits-pendingDepartureBack" : string.Empty;
    }

    /// <summary>
    /// Получает индекс для определения действия с юнитом.
    /// </summary>
    /// <param name="unit">The unit.</param>
    /// <returns>Индекс для определения действия с юнитом.</returns>
    /// <exception cref="System.Exception">MovingUnit: OrderId wasn't defined</exception>
    public static OrderIdIndex GetUnitOrderIdIndex(Unit unit)
    {
      // Both special cases apply only to a unit moving back. On the way home, a trading payload
      // means Caravan, and a TargetUserId of 0 means Reinforcement. Any other unit is classified
      // by its troops order first and its trading payload second, and a unit with neither payload
      // throws.
      if (unit.StateMovingBack != null)
      {
        if (unit.TradingPayload != null)
          return OrderIdIndex.Caravan;
        
        if (unit.TargetUserId == 0)
          return OrderIdIndex.Reinforcement;
      }

      if (unit.TroopsPayload != null)
        return GetOrderIdIndex(unit.TroopsPayload.Order);

      if (unit.TradingPayload != null)
        return OrderIdIndex.Caravan;

      throw new Exception("MovingUnit: OrderId wasn't defined");
    }

    public static OrderIdIndex GetOrderIdIndex(TroopsOrderId orderId, SendTroops.BaseSTModeConfigurator.ModeType? modeType = null)
    {
      // The SquadCreation mode overrides the order entirely. Otherwise Liberation shares the
      // Robbery index, and any order without a case falls back to Reinforcement.
      if (modeType != null && modeType == SendTroops.BaseSTModeConfigurator.ModeType.SquadCreation && modeType != null)
        return OrderIdIndex.BattleReportHeroSquadReview;

      switch (orderId)
      {
        case TroopsOrderId.Robbery:
        case TroopsOrderId.Liberation:
          return OrderIdIndex.Robbery;
        case TroopsOrderId.MissileStrike1:
          return OrderIdIndex.MissileStrike;
        case TroopsOrderId.Occupation:
          return OrderIdIndex.Occupation;
        case TroopsOrderId.Reinforcement:
          return OrderIdIndex.Reinforcement;
        case TroopsOrderId.Intelligence:
          return OrderIdIndex.Intelligence;
        case TroopsOrderId.Return:
          return OrderIdIndex.Return;
        case TroopsOrderId.Bunker:
          return OrderIdIndex.Bunker;
        case TroopsOrderId.TroopsReview:
          return OrderIdIndex.TroopsReview;
        case TroopsOrderId.MonsterAttack:
          return OrderIdIndex.MonsterAttack;
        case TroopsOrderId.BattleReportHeroSquadReview:
          return OrderIdIndex.BattleReportHeroSquadReview;
        case TroopsOrderId.HeroSquadReview:
          return OrderIdIndex.HeroSquadReview;
      }

      return OrderIdIndex.Reinforcement;
    }

    public static bool IsHostileAction(TroopsOrderId orderId)
    {
      // Only Robbery, Occupation and MissileStrike1 count as hostile. Liberation, although it maps
      // to the Robbery index, does not.
      return orderId == TroopsOrderId.Robbery || orderId == TroopsOrderId.Occupation || orderId == TroopsOrderId.MissileStrike1;
    }

    #endregion Public Methods
  }
}
