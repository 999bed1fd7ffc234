/*
 * Routes requests to open UI forms for buildings and object types. OpenBuilding and OpenObjectInfo
 * defer to OpenBuildingSync and OpenObjectInfoSync on the next frame via
 * AppViewModel.CallOnNextFrame. OpenBuildingSync picks a building-specific form and tab from the
 * type id and level. It falls back to the generic building info form for other types, for level-0
 * buildings and after a caught cast error. ValidateFormOpening is a separate gate that lets the
 * radar and bank forms refuse to open and allows every other type.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Artifacts;
using Assets.ViewModel.Base.Forms.BlackMarket;
using Assets.ViewModel.Base.Forms.Bunker;
using Assets.ViewModel.Base.Forms.CommandCenter;
using Assets.ViewModel.Base.Forms.Cyberlab;
using Assets.ViewModel.Base.Forms.Embassy;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.ViewModel.Base.Forms.Radar;
using Assets.ViewModel.Base.Forms.Senate;
using Assets.ViewModel.Base.Forms.UnitInfo;
using Assets.ViewModel.Base.Forms.UnitShop;
using Assets.ViewModel.Base.Forms.Bank;
using Assets.Model.Base.Gameplay.Users;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Forms.Wonder;

namespace Assets.ViewModel.Base
{
    public static class FormManagerExtensions
    {
        /// <summary>
        /// Returns true for every form type except two. RadarForm is decided by
        /// RadarContext.ValidateOpened with the passed state, and BankFormTDR by
        /// BankContext.IsCanBeShown.
        /// </summary>
        public static bool ValidateFormOpening(FormType type, object state)
        {
            switch (type)
            {
                case FormType.RadarForm:
                    return RadarContext.ValidateOpened(state);
                case FormType.BankFormTDR:
                    return BankContext.IsCanBeShown();
                default:
                    return true;
            }
        }

        public static void OpenBuilding(this FormManager forms, SceneObject sceneObject, int? tabNumber = null)
        {
            // Deferred to the next frame; the sync method receives the same forms, scene object
            // and tab.
            AppViewModel.CallOnNextFrame(OpenBuildingSync, forms, sceneObject, tabNumber);
        }

        public static void OpenObjectInfo(this FormManager forms, SceneObjectType type)
        {
            AppViewModel.CallOnNextFrame(OpenObjectInfoSync, forms, type);
        }

        public static void OpenBuildingSync(this FormManager forms, SceneObject sceneObject, int? tabNumber = null)
        {
            // No form opens while the resident user context reports IsResident. A null context
            // continues normally.
            UserReadContext user = AppModel.ResidentUserContext;
            if (user != null && user.IsResident)
                return;

            int typeId = sceneObject.TypeId;
            int level = sceneObject.Level;

            try
            {
                // Each case that opens a form returns immediately. A case whose level check fails
                // breaks out to the BuildingInfoForm call after the try. A given tabNumber is cast
                // straight to that form's tab enum; otherwise a per-building default tab is used.
                switch (typeId)
                {
                    #region Tabbed
                    // Level 0 skips the dedicated form. For example, a level-0 laboratory with tab
                    // 2 still ends in BuildingInfoForm.
                    case BuildingTypeId.BuildingIdCyborgLaboratory:
                        if (level > 0)
                        {
                            var tab = tabNumber.HasValue ? (Assets.ViewModel.Base.Forms.Cyberlab.CyberlabContext.Tab)tabNumber.Value : Assets.ViewModel.Base.Forms.Cyberlab.CyberlabContext.Tab.Upgrade;
                            // This is the only case that sets ForceOpened on its state.
                            forms.OpenSync(FormType.CyberlabForm, new Assets.ViewModel.Base.Forms.Cyberlab.CyberlabContext.State() { TabToOpen = tab, ForceOpened = true });
                            return;
                        }   
                        break;
                    // Bunker, command center, senate and black market open their forms with no
                    // level check.
                    case BuildingTypeId.BuildingIdBunker:
                        var tab1 = tabNumber.HasValue ? (BunkerContext.Tab)tabNumber.Value : BunkerContext.Tab.Research;
                        forms.OpenSync(FormType.BunkerForm, new BunkerContext.State() { TabToOpen = tab1});
                        return;
                    case BuildingTypeId.BuildingIdTradeGate:
                        if (level > 0)
                        {
                            var tab = tabNumber.HasValue ? (Assets.ViewModel.Base.Forms.TradeGateway.TradeGatewayContext.Tab)tabNumber.Value : Assets.ViewModel.Base.Forms.TradeGateway.TradeGatewayContext.Tab.Delivery;
                            forms.OpenSync(FormType.TradeGatewayForm, new Assets.ViewModel.Base.Forms.TradeGateway.TradeGatewayContext.State() { TabToOpen = tab});
                            return;
                        }   
                        break;
                    case BuildingTypeId.BuildingIdCommandCenter:
                        var tab6 = tabNumber.HasValue ? (Assets.ViewModel.Base.Forms.CommandCenter.CommandCenterContext.Tab)tabNumber.Value : Assets.ViewModel.Base.Forms.CommandCenter.CommandCenterContext.Tab.Attack;
                        forms.OpenSync(FormType.CommandCenterForm, new CommandCenterContext.State() { TabToOpen = tab6 });
                        return;
                    case BuildingTypeId.BuildingIdSenate:
                        // Senate passes a new SenateContext rather than a State object.
                        forms.OpenSync(FormType.SenateForm, new SenateContext());
                        return;
                    case BuildingTypeId.BuildingIdIndustrialRadar:
                        if (level > 0)
                        {
                            var tab = tabNumber.HasValue ? (RadarContext.Tab)tabNumber.Value : RadarContext.Tab.Timing;
                            forms.OpenSync(FormType.RadarForm, new RadarContext.State() { TabToOpen = tab});
                            return;
                        }   
                        break;
                    case BuildingTypeId.BuildingIdConsulate:     
                        if (level > 0)
                        {
                            var tab = tabNumber.HasValue ? (Assets.ViewModel.Base.Forms.Embassy.EmbassyContext.Tab)tabNumber.Value : Assets.ViewModel.Base.Forms.Embassy.EmbassyContext.Tab.LevelingUp;
                            forms.OpenSync(FormType.EmbassyForm, new Assets.ViewModel.Base.Forms.Embassy.EmbassyContext.State() { TabToOpen = tab});
                            return;
                        }   
                        break;
                    case BuildingTypeId.BuildingIdBlackMarket:
                        var tab7 = tabNumber.HasValue ? (BlackMarketContext.BMTabs)tabNumber.Value : BlackMarketContext.BMTabs.Conversion;
                        forms.OpenSync(FormType.BlackMarketForm, new BlackMarketContext.State() { TabToOpen = tab7});
                        return;
                    case BuildingTypeId.BuildingIdBioreactor:
                        if (level > 0)
                        {
                            var tab8 = tabNumber.HasValue ? (Assets.ViewModel.Base.Forms.Bioreactor.BioreactorContext.Tab) tabNumber.Value : Assets.ViewModel.Base.Forms.Bioreactor.BioreactorContext.Tab.Making;
                            forms.OpenSync(FormType.BioreactorForm, new Assets.ViewModel.Base.Forms.Bioreactor.BioreactorContext.State() { TabToOpen = tab8});
                            return;
                        }
                        break;
                    // Only barracks takes tabNumber. The defensive, special forces, motorized,
                    // artillery and airbase cases ignore it and open UnitShopForm on a fixed tab.
                    case BuildingTypeId.BuildingIdBarracks:
                        if (level > 0)
                        {
                            var tab = tabNumber.HasValue ? (UnitShopContext.Tab)tabNumber.Value : UnitShopContext.Tab.Infantry;
                            forms.OpenSync(FormType.UnitShopForm, new UnitShopContext.State() { TabToOpen = tab });
                            return;                                
                        }
                        break;
                    // Defensive and special forces buildings share the Infantry tab.
                    case BuildingTypeId.BuildingIdDefensiveUnits:
                    case BuildingTypeId.BuildingIdSpecialForcesUnits:
                        if (level > 0)
                        {
                            forms.OpenSync(FormType.UnitShopForm, new UnitShopContext.State() { TabToOpen = UnitShopContext.Tab.Infantry });
                            return;
                        }
                        break;
                    case BuildingTypeId.BuildingIdMotorizedInfantryFactory:
                        if (level > 0)
                        {
                            forms.OpenSync(FormType.UnitShopForm, new UnitShopContext.State() { TabToOpen = UnitShopContext.Tab.Armoured });
                            return;
                        }
                        break;
                    case BuildingTypeId.BuildingIdArtillerySystemsCenter:
                        if (level > 0)
                        {
                            forms.OpenSync(FormType.UnitShopForm, new UnitShopContext.State() { TabToOpen = UnitShopContext.Tab.Artillery });
                            return;
                        }
                        break;
                    case BuildingTypeId.BuildingIdAirbase:
                        if (level > 0)
                        {
                            forms.OpenSync(FormType.UnitShopForm, new UnitShopContext.State() { TabToOpen = UnitShopContext.Tab.Aerospace });
                            return;
                        }
                        break;
                    // Arsenal opens ArtifactsForm with a default state and ignores tabNumber.
                    case BuildingTypeId.BuildingIdArsenal:
                        if (level > 0)
                        {
                            forms.OpenSync (FormType.ArtifactsForm, new ArtifactsContext.State ());
                            return;
                        }
                        break;
                    case BuildingTypeId.BuildingIdHeroBuilding:
                        if (level > 0)
                        {              
                            // While an active wizard's running step has id PressHeroBuilding, the
                            // customization form opens instead of HeroForm. The RunningStep null
                            // check guards the Id read.
                            if ( Views.Base.Wizard2.WizardManager.HasActiveWizard() && Views.Base.Common.Misc.SingletonBehavior<Views.Base.Wizard2.WizardManager>.Instance.RunningWizard.RunningStep != null && Views.Base.Common.Misc.SingletonBehavior<Views.Base.Wizard2.WizardManager>.Instance.RunningWizard.RunningStep.Id == "PressHeroBuilding")
                            {
                                forms.OpenSync(FormType.HeroCustomizationForm, null);
                                return;
                            }
                            else
                            {
                                forms.OpenSync(FormType.HeroForm, new HeroContext.State ());
                                return;
                            }
                        }
                        break;
                    case BuildingTypeId.BuildingIdHeroCraftWorkshop:
                        if (level > 0)
                        {  
                            // Same wizard test with step PressCraftWorkshopBuilding: during that
                            // step the forge opens on its Recipes tab, otherwise with a default
                            // state.
                            if ( Views.Base.Wizard2.WizardManager.HasActiveWizard() && Views.Base.Common.Misc.SingletonBehavior<Views.Base.Wizard2.WizardManager>.Instance.RunningWizard.RunningStep != null && Views.Base.Common.Misc.SingletonBehavior<Views.Base.Wizard2.WizardManager>.Instance.RunningWizard.RunningStep.Id == "PressCraftWorkshopBuilding")
                            {
                                forms.OpenSync(FormType.ForgeForm, new ForgeFormContext.State() { TabToOpen = ForgeFormContext.Tab.Recipes});
                                return;
                            }
                            else
                            {
                                forms.OpenSync(FormType.ForgeForm, new ForgeFormContext.State () );
                                return;
                            }
                        }
                        break;
                    #endregion
                }
            }
            catch (InvalidCastException e)
            {   
                // The error is only written to the console; control then reaches the generic form
                // call below.
                System.Console.Write("Wrong tab index caused => " + e);
            }
            // Fallback for every building not handled above, including level-0 buildings of the
            // listed types.
            forms.OpenSync(FormType.BuildingInfoForm, new BuildingInfoContext.State(sceneObject));
        }
        
        public static void OpenObjectInfoSync(this FormManager forms, SceneObjectType type)
        {
            // Uses Open rather than OpenSync. Checks building first, then technology, then troop;
            // a type matching none of these opens nothing.
            if(type.IsBuilding)
                forms.Open(FormType.BuildingInfoForm, new BuildingInfoContext.State(type, null));
            else if (type.IsTechnology)
                forms.Open(FormType.TechnologyInfoForm, new Assets.ViewModel.Base.Forms.TechInfo.TechInfoContext.State(type));
            else if (type.IsTroop)
            {
                int id = type.Id;
                // Troop ids 53 to 58 are shown as personally owned and every other troop as
                // global. For example, id 55 gives Personal and id 59 gives Global.
                TroopsOwnerType owner =     id == 53 || 
											id == 54 || 
											id == 55 || 
											id == 56 ||
											id == 57 ||
											id == 58 ? TroopsOwnerType.Personal : TroopsOwnerType.Global;
                forms.Open(FormType.UnitInfoForm, new UnitInfoContext.State(type, UnitWrapperReadOnly.UnitSource.NonBuyingSource, null, owner, false));
            }
        }
    }
}
