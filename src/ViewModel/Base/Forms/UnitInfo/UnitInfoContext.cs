/*
 * Drives the unit info form for one unit type, whose inputs arrive as a State. Refresh reads
 * CurrentState and works out the strategist flag, tech level and tech type. It then fills the
 * description, parameter and required-object child contexts. Own non-robot units get the full set;
 * everything else is shown as foreign with the required objects hidden. DefaultContext receives
 * the regular counterpart's type for mutated units, plus the emitter and hero-squad data.
 * OpenCalculator opens a popup bounded by DefaultContext's quantity limits, and its OK callback
 * writes the parsed number back into DefaultContext.
 */
using System;

using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;

using Assets.Model.Base.Common.Misc;

using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.TDR.Popups;

namespace Assets.ViewModel.Base.Forms.UnitInfo
{
    public class UnitInfoContext : Assets.ViewModel.Base.Common.Contextes.FormContext<UnitInfoContext.State>
    {
        public class State
        {
            public UnitWrapperReadOnly.UnitSource Source;
            public Controls.TroopsOwnerType OwnerType;

            public long UnitsForResurrectionQuantity;
            public long EmitterId;
            public bool IsHeroSquad;

            public readonly SceneObjectType UnitType;

            /// <summary>
            /// A null lossCount leaves UnitsForResurrectionQuantity at 0.
            /// </summary>
            public State(SceneObjectType sceneObj, UnitWrapperReadOnly.UnitSource unitSource, long? lossCount,
                Controls.TroopsOwnerType troopOwnerType, bool isFormedHeroSquad = false)
            {
                Source = unitSource;
                UnitType = sceneObj;
                OwnerType = troopOwnerType;
                IsHeroSquad = isFormedHeroSquad;

                if (lossCount != null)
                {
                    UnitsForResurrectionQuantity = (long) lossCount;
                }
            }

            /// <summary>
            /// The chained constructor sets IsHeroSquad to false, and the assignment below then
            /// overwrites it with the given value.
            /// </summary>
            public State(SceneObjectType sceneObj, UnitWrapperReadOnly.UnitSource unitSource, long? lossCount, 
            Controls.TroopsOwnerType troopOwnerType, long emitterId, bool isHeroSquad)
                : this(sceneObj, unitSource, lossCount, troopOwnerType)
            {
                EmitterId = emitterId;
                IsHeroSquad = isHeroSquad;
            }

            /// <summary>
            /// Treats the unit as owned, with no losses and not a hero squad.
            /// </summary>
            public State(SceneObjectType sceneObj, UnitWrapperReadOnly.UnitSource unitSource)
                : this(sceneObj, unitSource, null, Controls.TroopsOwnerType.Own)
            {
            }

            /// <summary>
            /// Resolves the type from StaticData by the numeric troop id. For example, the id's int
            /// value is passed to GetObjectType.
            /// </summary>
            public State(TroopsTypeId troopId, UnitWrapperReadOnly.UnitSource unitSource)
            :this(StaticData.GetObjectType((int) troopId), unitSource, null, Controls.TroopsOwnerType.Own)
            {
                
            }

            /// <summary>
            /// Leaves UnitType null, and it cannot be set afterwards because it is readonly.
            /// Refresh needs a non-null UnitType.
            /// </summary>
            public State()
            {
            }
        }

        public enum UnitInfoFormMode
        {
            CanBuy,
            SomeMissing,
            DayPurchaseLimitReached,
            NonBuyUnits
        }

        /// <summary>
        /// Set only when the unit is a troop, so for non-troops it keeps the value from a previous
        /// Refresh.
        /// </summary>
        private bool _isStrategist = false;

        public readonly UnitDescriptionContext DescriptionContext = new UnitDescriptionContext();

        public readonly UnitParametersContext ParametersContext = new UnitParametersContext();

        public readonly UnitRequiredObjectsContext RequiredObjectsContext = new UnitRequiredObjectsContext();
        
        public readonly UnitInfoContextHelper DefaultContext = new UnitInfoContextHelper();

        protected override void Initialize(UserReadContext user)
        {
            CanGoBack.Set(value: true);
        }

        protected override void Refresh(UserReadContext user)
        {
            SceneObjectType troopInfo = CurrentState.UnitType;

            if (CurrentState.UnitType.IsTroop)
            {
                _isStrategist = CurrentState.UnitType.TroopsInfo.SupportParameters != null;
            }

            TitleText.Set(troopInfo.Name);

            int? techLevel = TroopsHelper.GetTroopTechLevel(user, troopInfo);
            SceneObjectType techType = TroopsHelper.GetTroopTechType(troopInfo);
            
            // For own units TroopsInfo must be non-null, because GroupId is read. For other owners
            // the && stops before that read.
            if (CurrentState.OwnerType == Controls.TroopsOwnerType.Own
                && troopInfo.TroopsInfo.GroupId != TroopsGroupId.Robots)
            {
                RequiredObjectsContext.Set(user, troopInfo, CurrentState.Source, _isStrategist);
                ParametersContext.Set(user, troopInfo, CurrentState.Source, CurrentState.OwnerType,
                    CurrentState.IsHeroSquad);
                DescriptionContext.Set(user, troopInfo, techLevel, techType);                
            }
            else
            {
                // Always passes Foreign whatever the real owner, so robots that the player owns
                // are shown as foreign. RequiredObjectsContext is not refreshed here, only hidden.
                ParametersContext.Set(user, CurrentState.UnitType, CurrentState.Source, Controls.TroopsOwnerType.Foreign, CurrentState.IsHeroSquad);
                DescriptionContext.Set(user, troopInfo, techLevel, techType);
                RequiredObjectsContext.ShowRequired.Set(false);
            }

            // A mutated unit is passed on as its regular type. For example, ToRegular maps the
            // mutated troop id back, and StaticData supplies that type along with the emitter and
            // hero-squad flag. Other sources pass the shown type with the owner and source only.
            if (CurrentState.Source == UnitWrapperReadOnly.UnitSource.Mutation)
            {
                DefaultContext.Set(
                    StaticData.GetObjectType(
                        (int) ((TroopsTypeId) CurrentState.UnitType.Id).ToRegular()), CurrentState.OwnerType, CurrentState.Source,
                    CurrentState.EmitterId, CurrentState.IsHeroSquad);
            }
            else
            {
                DefaultContext.Set(CurrentState.UnitType, CurrentState.OwnerType, CurrentState.Source);    
            }
        }

        public void OpenCalculator()
        {
            // The limits are read from DefaultContext when the popup opens, so they reflect its
            // last Set.
            AppViewModel.Popups.Open(PopupType.CalculatorPopup,
                new CalculatorPopupContext.State
                {
                    NeedToUseSignedValues = false,
                    SimpleValue = true,
                    OnOkClickAction = OnCalculatorValueSet,
                    StickToLeft = true,
                    MinValue = DefaultContext.MinUnitQuantity.Value,
                    MaxValue = DefaultContext.MaxUnitQuantity.Value
                });
        }

        public void OnCalculatorValueSet(CalculatorDataFields data)
        {
            // Int32.Parse throws on text that is not a valid int, for example an empty string or a
            // value beyond the int range.
            DefaultContext.InputSelectorValue.Set(Int32.Parse(data.FirstField));
        }
    }
}
