/*
 * Maps a moving unit to a map marker kind, and through that kind to the localization key of its
 * action title. FromUnit checks in a fixed order: trading payload first, then the moving-back
 * state, then the display type. So a caravan on its way back stays a caravan. ActionNameFromUnit
 * calls FromUnit and reads StateMovingBack itself to tell a caravan going out from one coming
 * back.
 */
namespace Assets.ViewModel.Base.Controls.MainScene.Map {
    using Assets.Model.Base;
    using Assets.Model.Base.Gameplay.Units;

    /// <summary>
    /// Picks the map marker kind and the action title of a moving unit.
    /// </summary>
    public static class GlobalMapUnitTypeExt {
        /// <summary>
        /// A unit on its way back shows as a return whatever its order; a unit of another user
        /// takes the Other variant where there is one.
        /// </summary>
        public static GlobalMapUnitType FromUnit(this Unit unit) {
            var own = unit.OwnerUserId == AppModel.UserId;

            // This check comes before the moving-back one, so a returning caravan gives Caravan or
            // CaravanOther, not Return.
            if (unit.TradingPayload != null)
                return own ? GlobalMapUnitType.Caravan : GlobalMapUnitType.CaravanOther;

            if (unit.StateMovingBack != null)
                return own ? GlobalMapUnitType.Return : GlobalMapUnitType.ReturnOther;

            switch (unit.DisplayType) {
                // Intelligence and MonsterSlayer have no Other variant, so they give the same kind
                // for any owner.
                case UnitDisplayType.Intelligence:
                    return GlobalMapUnitType.Intelligence;
                case UnitDisplayType.Reinforcement:
                    return own ? GlobalMapUnitType.Reinforcement : GlobalMapUnitType.ReinforcementOther;
                case UnitDisplayType.Return:
                    return own ? GlobalMapUnitType.Return : GlobalMapUnitType.ReturnOther;
                case UnitDisplayType.Missile:
                    return own ? GlobalMapUnitType.MissileStrikeSmall : GlobalMapUnitType.MissileStrikeSmallOther;
                case UnitDisplayType.BigMissile:
                    return own ? GlobalMapUnitType.MissileStrike : GlobalMapUnitType.MissileStrikeOther;
                case UnitDisplayType.MonsterSlayer:
                    return GlobalMapUnitType.MonsterSlayer;
                // Every display type not listed above shows as Robbery or RobberyOther.
                default:
                    return own ? GlobalMapUnitType.Robbery : GlobalMapUnitType.RobberyOther;
            }
        }

        /// <summary>
        /// The localization key of the unit's action.
        /// </summary>
        public static string ActionNameFromUnit(this Unit unit) {
            switch (unit.FromUnit()) {
                case GlobalMapUnitType.Caravan:
                case GlobalMapUnitType.CaravanOther:
                    // FromUnit has already ranked caravans above the moving-back state, so this
                    // test is the only thing that gives a returning caravan its own title.
                    return unit.StateMovingBack != null
                        ? "forms-commandCenter-movingUnits-caravanReturns"
                        : "forms-commandCenter-movingUnits-caravan";
                case GlobalMapUnitType.Reinforcement:
                case GlobalMapUnitType.ReinforcementOther:
                    return "forms-commandCenter_movingItemTitle_Reinforcement";
                case GlobalMapUnitType.Return:
                case GlobalMapUnitType.ReturnOther:
                    return "forms-commandCenter-movingUnitsRecallFromUser";
                // Every other kind falls here and gets the attack title, including Intelligence,
                // MonsterSlayer and all four missile kinds.
                default:
                    return "forms-commandCenter_movingItemTitle_Attack";
            }
        }
    }
}
