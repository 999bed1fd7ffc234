/*
 * Drives the form that shows one unit's moving troops. It finds the unit from the form state and
 * fills a header, a move-progress view, troop groups and battle parameters. It closes the form
 * when the unit is gone or its movement is over. Refresh runs on unit add, remove and state
 * changes and on troop changes, so the view follows the unit while it travels. The close check
 * runs at the start of each refresh and whenever this context's own form reaches the Opened
 * condition. Monster attacks show all moving troops as one group, while other orders split
 * ordinary troops from hero-squad troops.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Model.Base.Gameplay.Units.States;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.SendTroops;
using Assets.ViewModel.Base.Forms.TroopsInfo.TroopsClassification;
using Assets.ViewModel.Base.Forms.TroopsSending;
using Assets.Views.Base.Forms;

namespace Assets.ViewModel.Base.Forms.CommandCenter.MovingUnits
{
    public class MovingTroopsContext : FormContext<MovingTroopsContext.State>
    {
        /// <summary>
        /// Looked up again on every refresh; it is null when the state has no UnitId or the lookup
        /// returns null, and either case closes the form.
        /// </summary>
        private Unit _unit;

        public readonly IntProperty OrderIdIndex = new IntProperty();
        public readonly TroopsInfoHeaderContext Header = new TroopsInfoHeaderContext();
        public readonly TroopsBattlePrametersContext BattlesParameters = new TroopsBattlePrametersContext();
        public readonly UnitMoveProgressContext MoveProgress = new UnitMoveProgressContext();
        public readonly TroopsGroupsContext Troops = new TroopsGroupsContext();

        #region Initialization

        /// <summary>
        /// The handler is attached here and detached in OnDisabled. The two must stay paired, or
        /// the context would keep reacting to form changes after being disabled.
        /// </summary>
        protected override void OnEnabled()
        {
            AppViewModel.Forms.OnFormStateChanged += OnFormStateChanged;
        }

        protected override void OnDisabled()
        {
            AppViewModel.Forms.OnFormStateChanged -= OnFormStateChanged;
        }

        protected override void Initialize(UserReadContext user)
        {
            CanGoBack.Set(true);
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Units.OnUnitAdded);
            Subscriber.Enable(user.Units.OnUnitRemoved);
            Subscriber.Enable(user.Units.OnUnitStateChanged);
            Subscriber.Enable(user.Troops.OnTroopsChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            _unit = CurrentState.UnitId.HasValue
                ? user.Units.GetUnit(CurrentState.UnitId.Value,
                    CurrentState.OwnerId, CurrentState.TargetId, CurrentState.IsShadow, CurrentState.OwnerMapPos)
                : null;

            // Nothing else is filled once the form is closing, so the views below never see a
            // missing or finished unit.
            if (CheckIfShouldClose())
            {
                return;
            }

            OrderIdIndex.Set((int)UnitHelper.GetUnitOrderIdIndex(_unit));

            TitleText.SetLocalizedValue(SendTroopsHelper.GetOrderTitle(CurrentState.OrderId, CurrentState.MapObjectType, null));
            
            Header.Set(user, new TroopsInfoHeaderContext.Params
            {
                TargetId = CurrentState.TargetId,
                OwnerId = CurrentState.OwnerId,
                MapObjType = CurrentState.MapObjectType,
                OrderId = CurrentState.OrderId,
                UnitId = CurrentState.UnitId,
                IsShadow = CurrentState.IsShadow,
                OwnerMapPos = MapPos.Clone(CurrentState.OwnerMapPos)
            });

            MoveProgress.Set(_unit, user);
            
            // For a monster attack squadTroops stays null. The troop groups then get no hero-squad
            // split, and the battle payload's hero squad carries a null count map.
            Dictionary<int, long> troops;
            Dictionary<int, long> squadTroops = null;
            if (CurrentState.OrderId == TroopsOrderId.MonsterAttack)
            {
                troops = GetMovingTroops(user, GetMovingTroopsMode.All);
            }
            else
            {
                troops = GetMovingTroops(user, GetMovingTroopsMode.OnlyOrdinary);
                squadTroops = GetMovingTroops(user, GetMovingTroopsMode.OnlyHeroSquad);
            }

            Troops.Set(user, new TroopsGroupsContext.State
            {
                TroopsCountByType = troops,
                Title = "forms-formBlackMarket_troops",
                FilterCategories = TroopsFilterCategories.Moving,
                OwnerId = CurrentState.OwnerId,
                IsMonsterAttack = CurrentState.OrderId == TroopsOrderId.MonsterAttack,
                HeroSquadsTroops = squadTroops
            });
            Troops.SetViewMode();

            BattlesParameters.Set(CurrentState.TargetId, CurrentState.MapObjectType);
            // The battle parameters are computed from the same troop maps shown above, wrapped
            // into a payload with the state's order.
            BattlesParameters.RefreshParameters(user, new TroopsPayload
            {
                Order = CurrentState.OrderId,
                Troops = new Troops
                {
                    CountByType = troops
                },
                HeroSquad = new HeroSquad
                {
                    Troops = new Troops
                    {
                        CountByType = squadTroops
                    }
                }
            }, CurrentState.OwnerId, false);
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Ignores changes from other forms, from other instances of this form and from any
        /// condition other than Opened, so only this form's opening triggers a close check.
        /// </summary>
        private void OnFormStateChanged(IFormState form)
        {
            MovingTroopsForm typedForm = form as MovingTroopsForm;

            if (typedForm == null)
            {
                return;
            }

            if (!ReferenceEquals(typedForm.Context, this))
            {
                return;
            }

            if (form.VisualCondition != FormVisualCondition.Opened)
            {
                return;
            }

            CheckIfShouldClose();
        }

        #endregion

        private enum GetMovingTroopsMode
        {
            All,
            OnlyOrdinary,
            OnlyHeroSquad
        }
        private Dictionary<int, long> GetMovingTroops(UserReadContext user, GetMovingTroopsMode mode)
        {
            // All leaves both filters null; OnlyOrdinary sets WithoutHeroSquad true and
            // OnlyHeroSquad false; OnlyHeroSquad sets the reverse.
            bool? withoutHeroSquad = mode == GetMovingTroopsMode.All ? (bool?)null : (mode == GetMovingTroopsMode.OnlyOrdinary);
            bool? onlyHeroSquad = mode == GetMovingTroopsMode.All ? (bool?)null : (mode == GetMovingTroopsMode.OnlyHeroSquad);

            Dictionary<int, long> filtered = TroopsFilterHelper.GetFilteredTroops(user, TroopsFilterCategories.Moving, new TroopsFilterHelper.FilterSettings
            {
                OwnerId = CurrentState.OwnerId,
                TargetId = CurrentState.TargetId,
                MapObjTypeId = CurrentState.MapObjectType,
                UnitId = CurrentState.UnitId,
                WithoutHeroSquad = withoutHeroSquad,
                OnlyHeroSquad = onlyHeroSquad
            });
            
            return filtered;
        }

        /// <summary>
        /// Triggers the back action and returns true in these cases: there is no unit, the unit is
        /// canceling or already in its target sector, a forward or backward move is being canceled,
        /// or progress has reached 100 with showAttackingResult set. Refresh stops on true.
        /// </summary>
        private bool CheckIfShouldClose()
        {
            bool showAttackingResult = !(CurrentState.OrderId == TroopsOrderId.Robbery && CurrentState.OrderId == TroopsOrderId.Intelligence);
            if (_unit == null ||
                _unit.StateCanceling != null || _unit.StateInTargetSector != null ||
                _unit.StateMovingForward != null && _unit.StateMovingForward.Canceling ||
                _unit.StateMovingBack != null && _unit.StateMovingBack.Canceling ||
                _unit.Progress == 100 && showAttackingResult)
            {
                OnBackClick();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Identifies which unit to show. The fields feed the unit lookup, the header and the troop
        /// filters, and a null UnitId leaves the form with no unit, so it closes.
        /// </summary>
        public class State
        {
            public long OwnerId;
            public long TargetId;
            public long? UnitId;
            public TroopsOrderId OrderId;
            public MapObjectTypeId MapObjectType;
            public bool IsShadow;
            public MapPos OwnerMapPos;
        }
    }
}
