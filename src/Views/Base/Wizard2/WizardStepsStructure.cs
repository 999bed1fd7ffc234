/*
 * Defines the step tables for the in-game tutorials. Each tutorial is a dictionary that maps a
 * step name to the action, if any, that puts the UI into the state that step needs. IdToSteps maps
 * each UserTutorialId to its table. A step's value is null, a single action (open a form, popup,
 * overlay, the map, a building, the action panel or sector edit mode), or a ComplexAction holding
 * a list of these. When a form or popup needs data, the action carries a StateFunc lambda whose
 * body runs only when it is invoked, not while the tables are built, so its reads of AppModel
 * happen at that later time. All tables come from static field initializers, which run in
 * declaration order, so IdToSteps must stay below the tables it refers to.
 */
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Controls.MainScene.ActionPanel;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Forms.BuildingShop;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.ViewModel.Base.Forms.Quests;
using Assets.ViewModel.Base.Forms.SendTroops;
using Assets.ViewModel.Base.Forms.Advisers;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.ViewModel.Base.Forms.Depository;
using Assets.ViewModel.Base.Forms.TechInfo;
using Assets.ViewModel.Base.Forms.UnitInfo;
using Assets.ViewModel.Base.Forms.UnitShop;
using Assets.ViewModel.Base.Popups.Hero;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    /// The class has only static members and is used through its name. Its static initializers run
    /// once, on first access to any field. If one of them throws, for example on a duplicate key in
    /// a collection initializer, the type fails to initialize and every later access to its fields
    /// throws too.
    /// </summary>
    public class WizardStepsStructure
    {
        /// <summary>
        /// The Main table covers two building flows. The vault uses id 106 and the titanite mine
        /// uses id 104, and each follows the pattern quest, shop, building info, sector edit mode,
        /// boost, then claim reward. The id appears in BuildingInfoContext.State, in SotId and, for
        /// the vault, in OpenBuildingAction, so change all of them together. The vault boost opens
        /// the building directly, while the titanite boost opens the action panel on its
        /// Construction tab. Keys must be unique within one dictionary, because the initializer
        /// calls Add, which throws on a duplicate key.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> MainSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "WizardIntro", null },
                    { "LetsBuildVault", null },
                    { "VaultBuildingShop", new OpenFormAction { Form = Assets.ViewModel.Base.FormType.BuildingShopForm } }, 
                    { "VaultBuildingDetailsBuild", new OpenFormAction { Form = Assets.ViewModel.Base.FormType.BuildingInfoForm, StateFunc = () => new BuildingInfoContext.State(106) } }, 
                    { 
                        "VaultSectorEditMode", new SectorEditModeAction
                            {
                                SotId = 106,
                                InstantBuild = false   
                            }
                    },
                    { "VaultBuildingInfoBoostUp", new OpenBuildingAction { BuildingId = 106 } }, 
                    { "VaultSectorOpenQuests", null }, 
                    { "VaultQuestsClaimReward", new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } }, 
                    { "LetsBuildTitanite", new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } }, 
                    { "TitaniteQuestDetails", new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestDetailsForm, StateFunc = () => new QuestDetailsContext.State(QuestPrototypeId.BuildTitaniumMine) } }, 
                    { "TitaniteBuildingShop", new OpenFormAction { Form = Assets.ViewModel.Base.FormType.BuildingShopForm } }, 
                    { "TitaniteBuildingDetailsBuild", new OpenFormAction { Form = Assets.ViewModel.Base.FormType.BuildingInfoForm, StateFunc = () => new BuildingInfoContext.State(104) } }, 
                    { 
                        "TitaniteSectorEditMode", new SectorEditModeAction
                            {
                                SotId = 104,
                                InstantBuild = false   
                            }
                    },
                    { "TitaniteActionPanelBoostUp", new OpenActionPanelAction { TabId = ActionPanelContext.ActionPanelType.Construction } }, 
                    { "TitaniteSectorOpenQuests", null }, 
                    { "TitaniteQuestsClaimReward", new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } }    
                };

        /// <summary>
        /// Every value here is null, so looking up any of these three steps yields a present key
        /// with no action attached.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> GlobalMapSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "WastelandIntro", null },
                    { "TapInfestation", null },
                    { "TapAttack", null }
                };

        /// <summary>
        /// The first step has no action. ItemsIntro and ChooseTroopsTab both open the depository on
        /// its Boosters tab, and ActivatePack opens it on its Troops tab. Each StateFunc call
        /// builds a new State object, so steps never share one state instance.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> ItemsSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "SectorOpenItems", null },
                    { "ItemsIntro", new OpenFormAction { Form = Assets.ViewModel.Base.FormType.DepositoryForm, StateFunc = () => new DepositoryContext.State { TabToOpen = DepositoryContext.Tab.Boosters} } },
                    { "ChooseTroopsTab", new OpenFormAction { Form = Assets.ViewModel.Base.FormType.DepositoryForm, StateFunc = () => new DepositoryContext.State { TabToOpen = DepositoryContext.Tab.Boosters} } },
                    { "ActivatePack", new OpenFormAction { Form = Assets.ViewModel.Base.FormType.DepositoryForm, StateFunc = () => new DepositoryContext.State { TabToOpen = DepositoryContext.Tab.Troops} } }
                };

        /// <summary>
        /// All nine values are null. The keys differ only by suffixes such as Att, Def and Int.
        /// Lookup uses the default string comparer, which matches exactly and is case-sensitive, so
        /// a key typed with different case or spacing is not found.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> SendTroopsSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "DetermineCheckType",     null },
                    { "CheckTroopsAtt",         null },
                    { "CheckTroopsDef",         null },
                    { "CheckTroopsInt",         null },
                    { "CloseAtt",               null },
                    { "CloseDef",               null },
                    { "CloseInt",               null },
                    { "PickUpTroops",           null },
                    { "TapRaid",                null }
                };

        /// <summary>
        /// All three values are null, so this table only names the steps and attaches no UI action
        /// to them.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> CCFirstLocationSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "CommandCenterAwaiting",      null },
                    { "CommandCenterBoostUp",       null },
                    { "BoostPopup",                 null }
                };

        /// <summary>
        /// This flow follows the Main building pattern with id 102 in both the BuildingInfoContext
        /// state and SotId. Unlike ids 104, 106 and 112, it sets InstantBuild to true. It has no
        /// boost step; after edit mode it goes straight to the quests steps. The quest details open
        /// for BuildUraniumMine.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> BuildUraniumSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "LetsBuildUranium",     new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } }, 
                    { "UraniumQuestDetails",        new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestDetailsForm, StateFunc = () => new QuestDetailsContext.State(QuestPrototypeId.BuildUraniumMine) } }, 
                    { "UraniumBuildingShop",      new OpenFormAction { Form = Assets.ViewModel.Base.FormType.BuildingShopForm } }, 
                    { "UraniumBuildingDetailsBuild",      new OpenFormAction { Form = Assets.ViewModel.Base.FormType.BuildingInfoForm, StateFunc = () => new BuildingInfoContext.State(102) } },
                    { 
                        "UraniumSectorEditMode", new SectorEditModeAction
                            {
                                SotId = 102,
                                InstantBuild = true   
                            }
                    },
                    { "UraniumSectorOpenQuests",      null },
                    { "UraniumQuestsClaimReward",     new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } }  
                };

        /// <summary>
        /// The sector taps carry null actions. TechInfoResearch and TechInfoBoostUp both open the
        /// technology info form for id 1058, so that id must change in both places together. The
        /// second quests step uses the key "SectorOpenQuests2" because a key cannot repeat within
        /// one dictionary. The plain "SectorOpenQuests" key also appears in the Outro and ChoseHero
        /// tables, which is allowed because those are separate dictionaries.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> ResearchImplantsSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "SectorOpenQuests",             null },
                    { "LetshResearchImplants",       new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } }, 
                    { "SectorOpenTechnologies",            null },
                    { "TechnologiesChooseImplants",         new OpenFormAction { Form = Assets.ViewModel.Base.FormType.TechnologyFormTdr } },          
                    { "TechInfoResearch",          new OpenFormAction { Form = Assets.ViewModel.Base.FormType.TechnologyInfoForm, StateFunc = () => new TechInfoContext.State(1058)} },
                    { "TechInfoBoostUp",          new OpenFormAction { Form = Assets.ViewModel.Base.FormType.TechnologyInfoForm, StateFunc = () => new TechInfoContext.State(1058) } },
                    { "SectorOpenQuests2",             null },
                    { "ImplantsClaimReward",       new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } }  
                };

        /// <summary>
        /// The barracks flow opens the building shop on its Military tab, where the Main flows use
        /// the default shop state. Id 112 appears in the info state, in SotId and in
        /// OpenBuildingAction, so change all three together. The boost step opens the building
        /// itself, as the vault step in Main does.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> BuildBarracksSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "LetsBuildBarracks",        new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } },         
                    { "BarracksQuestDetais",           new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestDetailsForm, StateFunc = () => new QuestDetailsContext.State(QuestPrototypeId.BuildBarracks) } }, 
                    { "BarracksBuildingShop",         new OpenFormAction { Form = Assets.ViewModel.Base.FormType.BuildingShopForm, StateFunc = () => new BuildingShopContext.State { TabToOpen = BuildingShopContext.Tabs.Military } } }, 
                    { "BarracksBuildingDetailsBuild",         new OpenFormAction { Form = Assets.ViewModel.Base.FormType.BuildingInfoForm, StateFunc = () => new BuildingInfoContext.State(112) } }, 
                    { 
                        "BarracksSectorEditMode", new SectorEditModeAction
                            {
                                SotId = 112,
                                InstantBuild = false   
                            }
                    },
                    { "BarracksBuildingInfoBoostUp",   new OpenBuildingAction { BuildingId = 112 } }, 
                    { "BarracksSectorOpenQuests",           null }, 
                    { "BarracksQuestsClaimReward",      new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } }   
                };

        /// <summary>
        /// The trooper flow uses TroopsTypeId.InfantryUnit1 twice: in the unit info state (with the
        /// Default unit source) and in the boost overlay state. The boost should refer to the unit
        /// that was trained, so keep the two in step. Three steps open the unit shop on its Queue
        /// tab. BoostPopupBoost is composite: its list puts that same shop form first and the
        /// BoostPopup overlay second, so the overlay has the queue form under it.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> TrainTrooperSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "LetsTrainTrooper",         new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } },
                    { "SectorOpenUnitShop",                null },
                    { "UnitShopChooseTrooper",          new OpenFormAction { Form = Assets.ViewModel.Base.FormType.UnitShopForm, StateFunc = () => new UnitShopContext.State
                        {
                            TabToOpen = UnitShopContext.Tab.Infantry
                        } } },
                    { "TrooperInfoTrain",               new OpenFormAction { Form = Assets.ViewModel.Base.FormType.UnitBuyingForm, StateFunc = () => new UnitInfoContext.State(TroopsTypeId.InfantryUnit1, UnitWrapperReadOnly.UnitSource.Default) } },
                    { "UnitShopBoostUp ",              new OpenFormAction { Form = Assets.ViewModel.Base.FormType.UnitShopForm, StateFunc = () => new UnitShopContext.State
                        {
                            TabToOpen = UnitShopContext.Tab.Queue
                        } } },
                    { "BoostPopupBoost", new ComplexAction
                        {
                            Actions = new List<IWizardAction>
                                {
                                    new OpenFormAction { Form = Assets.ViewModel.Base.FormType.UnitShopForm, StateFunc = () => new UnitShopContext.State
                                        {
                                            TabToOpen = UnitShopContext.Tab.Queue
                                        } },
                                    new OpenOverlayAction { Popup = Assets.ViewModel.Base.PopupType.BoostPopup, StateFunc = () => new BoostContext.State(TroopsTypeId.InfantryUnit1) }  
                                }    
                        } },  
                    { "UnitShopCongrats",               new OpenFormAction { Form = Assets.ViewModel.Base.FormType.UnitShopForm, StateFunc = () => new UnitShopContext.State
                        {
                            TabToOpen = UnitShopContext.Tab.Queue
                        } } },  
                    { "TrooperSectorOpenQuests",            null },
                    { "TrooperQuestsClaimReward",       new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } }
                };

        /// <summary>
        /// Most map steps only open the map. MapTapAttack, SendTroopsSelectAll and SendTroopsRaid
        /// each list OpenMapAction before their popup or form. The raid target 1L is used both as
        /// the Raids key and as TargetId, so change it in all three places. The two send-troops
        /// states are identical except that SendTroopsRaid also sets SelectTroops to Attacking.
        /// OwnerId reads AppModel.UserId each time the lambda runs, not when the table is built.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> AttackLocationSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "LetsAttackLocation",               new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } },
                    {  "SectorOpenMap",                 null },
                    { "MapInfo",                        new OpenMapAction() },
                    { "MapTapLocation",                 new OpenMapAction() },
                    { "MapTapAttack",               new ComplexAction
                        {
                            Actions = new List<IWizardAction>
                                {
                                    new OpenMapAction {},
                                    new OpenPopupAction
                                        {
                                            Popup = Assets.ViewModel.Base.PopupType.GlobalMapRaidLocationMenuPopup,
                                            StateFunc = () =>
                                                {
                                                    // The user is disposed when control leaves the using
                                                    // statement, including through this return; the raid
                                                    // entry is read before that happens. The popup state
                                                    // is the raid entry from the user's Raids, keyed by
                                                    // 1L, rather than a context State object.
                                                    using (var user = AppModel.ReadUser())
                                                        return user.Raids[1L];
                                                }    
                                        }
                                }
                        }     
                    },
                    { "SendTroopsSelectAll",              new ComplexAction
                        {
                            Actions = new List<IWizardAction>
                                {
                                    new OpenMapAction {},
                                    new OpenFormAction { 
                                        Form = Assets.ViewModel.Base.FormType.SendTroopsForm, 
                                        StateFunc = () => new SendTroopsContext.State {
                                            OwnerId = AppModel.UserId,
                                            TargetId = 1L,
                                            OrderId = TroopsOrderId.Robbery,
                                            FilterCategory = TroopsFilterCategories.ThisUserAll,
                                            RefreshState = false,
                                            MapObjectType = MapObjectTypeId.RaidLocation
                                        }
                                    }     
                                }
                        }     
                    },
                    {  "SendTroopsRaid",               new ComplexAction
                        {
                            Actions = new List<IWizardAction>
                                {
                                    new OpenMapAction {},
                                    new OpenFormAction { 
                                        Form = Assets.ViewModel.Base.FormType.SendTroopsForm, 
                                        StateFunc = () => new SendTroopsContext.State {
                                            OwnerId = AppModel.UserId,
                                            TargetId = 1L,
                                            OrderId = TroopsOrderId.Robbery,
                                            FilterCategory = TroopsFilterCategories.ThisUserAll,
                                            RefreshState = false,
                                            MapObjectType = MapObjectTypeId.RaidLocation,
                                            SelectTroops = Model.Base.Gameplay.Common.SceneObjectTypes.Info.TroopsKindId.Attacking
                                        }
                                    }     
                                }
                        }     
                    },
                    {  "MapMoveForward",                   new OpenMapAction() },
                    {  "MapMoveBack",                      new OpenMapAction() },  
                    {  "MapGoHome",                        new OpenMapAction() }  
                    
                };

        /// <summary>
        /// OpenBattleReport opens the advisers form on its MilitaryReports tab. BattleReport and
        /// CloseReports both open the battle result form with a state built from
        /// RaidLocationTypeId.RaidersCamp, so the report shown stays the same across both steps.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> ReadBattleReportSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "SectorOpenReports",                 null },   
                    { "OpenBattleReport",                 new OpenFormAction { Form = Assets.ViewModel.Base.FormType.AdvisersForm, StateFunc = () => new AdvisersContext.State { Tab = AdvisersContext.Tabs.MilitaryReports } } },   
                    { "BattleReport",                new OpenFormAction { Form = Assets.ViewModel.Base.FormType.BattleResultReportForm, StateFunc = () => new BattleResultContext.State(RaidLocationTypeId.RaidersCamp) }  },        
                    { "CloseReports",                new OpenFormAction { Form = Assets.ViewModel.Base.FormType.BattleResultReportForm, StateFunc = () => new BattleResultContext.State(RaidLocationTypeId.RaidersCamp) 
                    }  }     
                };

        /// <summary>
        /// Both values are null. The "SectorOpenQuests" key repeats a key from other tables, which
        /// is fine because each table is its own dictionary.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> OutroSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "SectorOutro",                 null }, 
                    { "SectorOpenQuests",                 null }
                };

        /// <summary>
        /// The only step opens the quest form with its default state, because no StateFunc is set.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> PostscriptSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "QuestsRecommended",                 new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } }
                };

        /// <summary>
        /// The first two steps have no action. SelectSkin opens hero customization with no state.
        /// CloseHeroForm opens the hero form with a fresh default HeroContext.State. The flow ends
        /// with the quests steps, as the building tutorials do.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> ChoseHeroSteps =
            new Dictionary<string, IWizardAction>
                {
                    { "HeroIntro",                 null }, 
                    { "PressHeroBuilding",                 null },   
                    { "SelectSkin",                 new OpenFormAction { Form = Assets.ViewModel.Base.FormType.HeroCustomizationForm } }, 
                    { "CloseHeroForm",                 new OpenFormAction { Form = Assets.ViewModel.Base.FormType.HeroForm,
                        StateFunc = () => new HeroContext.State() } }, 
                    { "SectorOpenQuests",                 null }, 
                    { "ClaimReward",                 new OpenFormAction { Form = Assets.ViewModel.Base.FormType.QuestForm } }
                };

        /// <summary>
        /// This table plays the same role as the *Steps tables even though its name lacks that
        /// suffix. Several lambdas look up the CreateFirstHeroItem quest when they run. When the
        /// quest or its item is missing, each one falls back to a default state instead of
        /// throwing. The weapon choice is set in three places: the Weapon kind for the recipes
        /// form, IsWeapon in the popup and the Weapon tab in the clothes form.
        /// </summary>
        public static readonly Dictionary<string, IWizardAction> CreateHeroItem =
            new Dictionary<string, IWizardAction>
                {
                    { "GoToRecomendedQuest",            new OpenFormAction{ Form = Assets.ViewModel.Base.FormType.QuestForm} },
                    { "PressGoToButton",                new OpenFormAction{ Form = Assets.ViewModel.Base.FormType.QuestDetailsForm, StateFunc =
                        () => 
                            {
                                // The user is disposed when control leaves this block, on either
                                // return path.
                                using (var user = AppModel.ReadUser())
                                {
                                    // GetStateByPrototype takes an int, so the enum is cast. The
                                    // lambdas below use GetByPrototype with the enum instead.
                                    var quest = user.Quests.GetStateByPrototype((int)QuestPrototypeId.CreateFirstHeroItem);
                                    // A found quest state lets the form open on that specific
                                    // quest instance.
                                    if (quest != null)
                                    {
                                        // The state gets both the quest object and its QuestId.
                                        return new QuestDetailsContext.State(quest, quest.QuestId);
                                    }
                                    // With no quest state, the form is opened from the prototype
                                    // id alone.
                                    return new QuestDetailsContext.State(QuestPrototypeId.CreateFirstHeroItem);
                                }
                            }
                    }},
                    { "PressCraftWorkshopBuilding",     null },
                    { "PressWeaponRecipies",            new OpenFormAction{ Form = Assets.ViewModel.Base.FormType.ForgeForm, StateFunc =
                        () => new ForgeFormContext.State{ TabToOpen = ForgeFormContext.Tab.Recipes}
                    }},
                    { "OpenFirstRecipe",                new OpenFormAction{ Form = Assets.ViewModel.Base.FormType.RecipesForm, StateFunc =
                        () => new RecipesFormContext.State{ KindId = Model.Base.Gameplay.Hero.Data.HeroItemKindId.Weapon}
                    }},
                    { "PressCreateButton",              new OpenFormAction{ Form = Assets.ViewModel.Base.FormType.RecipeCraftingForm, StateFunc =
                        () => 
                            {
                                // The user is held only while the recipe is resolved, and disposed
                                // on either return.
                                using (var user = AppModel.ReadUser())
                                {
                                    // The quest is read fresh each time the step runs, so a quest
                                    // created after the tables were built is still found.
                                    var quest = user.Quests.GetByPrototype(QuestPrototypeId.CreateFirstHeroItem);
                                    // The && short-circuits, so .Value is reached only when the
                                    // quest exists and has an item id. For example, an existing
                                    // quest with a null QuestHeroItemId takes the else branch.
                                    if (quest != null && quest.QuestHeroItemId.HasValue)
                                    {
                                        // The recipe comes from static hero data, keyed by the
                                        // quest's hero item id.
                                        return new RecipeCraftingFormContext.State()
                                            {
                                                RecipeForCrafting = Model.Base.Gameplay.Static.StaticData.Current.HeroData.GetRecipe(quest.QuestHeroItemId.Value)
                                            };
                                    }
                                    else return new RecipeCraftingFormContext.State();
                                }
                            }
                    }},
                    { "BoostItemCrafting",         new OpenFormAction{ Form = Assets.ViewModel.Base.FormType.ForgeForm, StateFunc =
                        () => new ForgeFormContext.State{ TabToOpen = ForgeFormContext.Tab.CraftingOrder}
                    }},
                    { "UseBoostItem",              new ComplexAction
                        {
                            Actions = new List<IWizardAction> 
                            {
                                new OpenFormAction{ Form = Assets.ViewModel.Base.FormType.ForgeForm, StateFunc =
                                    () => new ForgeFormContext.State{ TabToOpen = ForgeFormContext.Tab.CraftingOrder}
                                },
                                new OpenPopupAction { Popup = Assets.ViewModel.Base.PopupType.BoostPopup, StateFunc = () => new BoostContext.State() }
                            }
                        }      
                    },
                    { "TakeCraftedItem",        new OpenFormAction{ Form = Assets.ViewModel.Base.FormType.ForgeForm, StateFunc =
                        () => new ForgeFormContext.State{ TabToOpen = ForgeFormContext.Tab.CraftingOrder}
                    }},
                    { "GotoClothesForm",       new ComplexAction
                        {
                            Actions = new List<IWizardAction> 
                            {
                                new OpenFormAction{ Form = Assets.ViewModel.Base.FormType.ForgeForm, StateFunc =
                                    () => new ForgeFormContext.State{ TabToOpen = ForgeFormContext.Tab.CraftingOrder}
                                },
                                new OpenPopupAction { Popup = Assets.ViewModel.Base.PopupType.ReceiveCraftedHeroItemPopup, StateFunc = () => 
                                    {
                                        // The user is disposed when the block exits, after the
                                        // popup state has been built.
                                        using (var user = AppModel.ReadUser())
                                        {
                                            // This is the same quest lookup as in
                                            // PressCreateButton, repeated so that this step still
                                            // works when entered on its own.
                                            var quest = user.Quests.GetByPrototype(QuestPrototypeId.CreateFirstHeroItem);
                                            // The item is looked up in the hero inventory by type
                                            // id. If the quest is null or has no item id, the
                                            // conditional yields null without touching .Value.
                                            var item = quest != null && quest.QuestHeroItemId.HasValue ? user.Hero.Inventory.GetHeroItemByTypeId(quest.QuestHeroItemId.Value) : null;
                                            // No matching item gives a default popup state with no
                                            // ItemId. Otherwise IsWeapon is set to true, which
                                            // matches the Weapon recipe kind chosen in
                                            // OpenFirstRecipe.
                                            if (item != null)
                                                return new ReceiveCraftedHeroItemPopupContext.State
                                                {
                                                    IsWeapon = true,
                                                    ItemId = item.Id
                                                };
                                            else return  new ReceiveCraftedHeroItemPopupContext.State();
                                        }
                                    }
                                }
                            }
                        }      
                    },
                    { "CloseClothesForm",     new OpenFormAction{ Form = Assets.ViewModel.Base.FormType.ClothesForm, StateFunc =
                            () =>
                            {
                                // The user is held only while the item is looked up and the state
                                // is built.
                                using (var user = AppModel.ReadUser())
                                {
                                    // The quest is read again at call time, rather than reusing
                                    // the result from an earlier step.
                                    var quest = user.Quests.GetByPrototype(QuestPrototypeId.CreateFirstHeroItem);
                                    // Unlike GotoClothesForm, which searches the inventory, this
                                    // searches user.Hero.HeroItems, matching on TypeId against the
                                    // quest's item id.
                                    var item = quest != null && quest.QuestHeroItemId.HasValue ? user.Hero.HeroItems.Find(o => o.TypeId == quest.QuestHeroItemId.Value) : null;
                                    // The null check also covers the case where the quest exists
                                    // but no item of that type has been found.
                                    if (item != null)
                                    {
                                        // The form opens on the Weapon tab with the crafted item
                                        // selected by its instance Id, not its type id.
                                        return new ClothesFormContext.State
                                        {
                                            TabToOpen = ClothesFormContext.EquipmentTabs.Weapon,
                                            ItemIdToSelect = item.Id
                                        };
                                    }
                                    
                                    // With no item, the clothes form opens with a default state
                                    // and no tab or selection forced.
                                    return new ClothesFormContext.State();
                                }
                            }
                    }}
                };
        /// <summary>
        /// IdToSteps has fifteen entries, and each table above appears exactly once. Static
        /// initializers run in textual order, so if this field moved above a table, that entry
        /// would hold null. readonly only fixes the field references. The dictionaries themselves
        /// can still be changed, and because each table is shared by its own field and this map, a
        /// change shows through both. The indexer throws KeyNotFoundException for a tutorial id
        /// with no entry, while TryGetValue returns false.
        /// </summary>
        public static readonly Dictionary<UserTutorialId, Dictionary<string, IWizardAction>> IdToSteps =
            new Dictionary<UserTutorialId, Dictionary<string, IWizardAction>>
                {
                    { 
                        UserTutorialId.Main, MainSteps 
                    },
                    { 
                        UserTutorialId.GlobalMap, GlobalMapSteps 
                    },
                    { 
                        UserTutorialId.Items, ItemsSteps 
                    },
                    { 
                        UserTutorialId.SendTroops, SendTroopsSteps 
                    },
                    { 
                        UserTutorialId.CCFirstLocation, CCFirstLocationSteps 
                    },
                    { 
                        UserTutorialId.BuildUranium, BuildUraniumSteps 
                    },
                    { 
                        UserTutorialId.ResearchImplants, ResearchImplantsSteps 
                    },
                    { 
                        UserTutorialId.BuildBarracks, BuildBarracksSteps 
                    },
                    { 
                        UserTutorialId.TrainTrooper, TrainTrooperSteps 
                    },
                    { 
                        UserTutorialId.AttackLocation, AttackLocationSteps 
                    },
                    { 
                        UserTutorialId.ReadBattleReport, ReadBattleReportSteps 
                    },
                    { 
                        UserTutorialId.Outro, OutroSteps 
                    },
                    { 
                        UserTutorialId.Postscript, PostscriptSteps 
                    },
                    { 
                        UserTutorialId.ChoseHero, ChoseHeroSteps 
                    },
                    { 
                        UserTutorialId.CreateHeroItem, CreateHeroItem 
                    }
                };
    }
}
