using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.MainScene.ActionPanel;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using UnityEngine;

namespace Assets.Views.Base.Wizard2
{
    #region Actions

    /// <summary>
    ///     Opens bottom panels and menus without changing current state of UI
    /// </summary>
    public struct OpenOverlayAction : IWizardAction
    {
        /// <summary>
        /// Being structs, actions are copied by value; changing a field on a copy does not change
        /// the stored action.
        /// </summary>
        public PopupType Popup;
        public Func<object> StateFunc;

        public void Execute()
        {
            // StateFunc runs at execute time, so the state reflects the game when the step fires
            // rather than when it was defined.
            object state = null;
            if (StateFunc != null)
                state = StateFunc();
            AppViewModel.OverlayForms.OpenSync(Popup, state);
        }
    }

    /// <summary>
    ///     Closes bottom panels and menus without changing current state of UI
    /// </summary>
    public struct CloseOverlayAction : IWizardAction
    {
        public PopupType Popup;

        public void Execute()
        {
            AppViewModel.OverlayForms.Close(Popup);
        }
    }

    /// <summary>
    ///     Activates special mode for building UI that highlights free building lots in current sector
    /// </summary>
    public struct ActivateSectorWizardModeAction : IWizardAction
    {
        public void Execute()
        {
            AppViewModel.SceneManager.MainSceneContext.Sector.SetWizardMode(true);
        }
    }

    /// <summary>
    ///     Deactivates special mode for building UI
    /// </summary>
    public struct DeactivateSectorWizardModeAction : IWizardAction
    {
        public void Execute()
        {
            AppViewModel.SceneManager.MainSceneContext.Sector.SetWizardMode(false);
        }
    }

    /// <summary>
    ///     Opens action panel at the bottom of the screen with given ActionPanelId.
    /// </summary>
    public struct OpenActionPanelAction : IWizardAction
    {
        public ActionPanelContext.ActionPanelType TabId;

        public void Execute()
        {
            AppViewModel.OpenActionPanel((int) TabId);
        }
    }

    /// <summary>
    ///     Closes opened action panel if any
    /// </summary>
    public struct CloseActionPanelAction : IWizardAction
    {
        public void Execute()
        {
            AppViewModel.CloseActionPanel();
        }
    }

    /// <summary>
    ///     Closes current form and switches to sector UI in wizard mode displaying free building lots.
    /// </summary>
    public struct SectorEditModeAction : IWizardAction
    {
        public int SotId;
        public bool InstantBuild;

        public void Execute()
        {
            // Wizard mode is switched on before the building is created, and the form is closed
            // last so the sector UI shows the new building lot.
            AppViewModel.SceneManager.MainSceneContext.Sector.WizardMode.Set(true);
            AppViewModel.SceneManager.MainSceneContext.Sector.CreateNewBuilding(SotId, InstantBuild);
            AppViewModel.Forms.Close();
        }
    }

    /// <summary>
    ///     Opens map context without changing current form
    /// </summary>
    public struct OpenMapAction : IWizardAction
    {
        public void Execute()
        {
            // The second argument is passed as true for every call from the tutorial.
            AppViewModel.SceneManager.OpenMap(GlobalMapContext.GlobalMapStates.Normal, true);
        }
    }

    /// <summary>
    ///     Performs a set of other actions in sequence
    /// </summary>
    public struct ComplexAction : IWizardAction
    {
        public List<IWizardAction> Actions;

        public void Execute()
        {
            // A null list is treated as an empty sequence. Actions run in list order, and an
            // exception stops the ones after it.
            if (Actions == null) return;
            for (int i = 0; i < Actions.Count; i++)
            {
                Actions[i].Execute();
            }
        }
    }

    #endregion

    #region Conditions-wizard

    /// <summary>
    ///     Container for event specific condition.
    /// </summary>
    [Serializable]
    public class WizardConditionEvent
    {
        /// <summary>
        /// Maps each serialized EventType to the concrete event struct it accepts; every EventType
        /// used in data needs an entry here.
        /// </summary>
        static readonly Dictionary<EventType, 
            Type> EventTypes = new Dictionary<EventType, Type>
            {
                {EventType.ExplicitCall, typeof (ExplicitCallEvent)},
                {EventType.SceneLoaded, typeof (SceneLoadedEvent)},
                { EventType.FormChanged, typeof(FormEvent) },
                { EventType.FormsChainChanged, typeof(FormsChainEvent) },
                {EventType.PopupChanged, typeof (PopupEvent)},
                { EventType.MapStateChanged, typeof(MapStateEvent) },
                { EventType.SelectedTroops, typeof(SelectedTroopsEvent) },
                { EventType.SceneObjectChanged, typeof(SceneObjectEvent) },
                { EventType.QuestChanged, typeof(QuestEvent) },
                { EventType.UnitsChanged, typeof(UnitsEvent) },
                { EventType.ItemChanged, typeof(ItemsEvent) },
                { EventType.TroopsOrderChanged, typeof(TroopsOrderEvent) },
                { EventType.CraftingFinished, typeof(CraftingFinishedEvent) }
            };

        [SerializeField] public EventType Type;
        [SerializeField] public List<int> States;

        /// <summary>
        /// Expanded and Height are properties, not serialized fields, so they are not stored with
        /// the condition data.
        /// </summary>
        public bool Expanded { get; set; }

        /// <summary>
        ///     Returns true if current condition can be applied to this game event.
        /// </summary>
        public bool AppliesTo(IWizardEvent e)
        {
            // if actual event type is different
            if (e.GetType() != EventTypes[Type])
                return false;
            // apply event arguments check
            return ConditionComparator.Compare(States, e.GetState());
        }
    }


    /// <summary>
    ///     Container for extra condition based on current game state
    /// </summary>
    [Serializable]
    public class WizardConditionRequirement
    {
        /// <summary>
        /// Maps each serialized RequirementType to the class instantiated in Check.
        /// </summary>
        static readonly Dictionary<RequirementType, 
            Type> RequirementTypes = new Dictionary<RequirementType, Type>
            {
                {RequirementType.HasOpenedForm, typeof(HasOpenedFormRequirement)},
                {RequirementType.HasWizard, typeof (HasWizardRequirement)},
                {RequirementType.HasQuest, typeof (HasQuestRequirement)},
                {RequirementType.HasItem, typeof (HasItemRequirement)},
                { RequirementType.HasMovingUnit, typeof(HasMovingUnitRequirement) },
                { RequirementType.HasTroops, typeof(HasTroopsRequirement) },
                { RequirementType.HasSceneObject, typeof(HasSceneObjectRequirement) },
                { RequirementType.HasTroopsOrder, typeof(HasTroopsOrderRequirement) },
                { RequirementType.HasCraftingOrder, typeof(HasCraftingOrderRequirement) }
            };

        [SerializeField] public RequirementType Type;
        [SerializeField] public List<int> States;

        public bool Expanded { get; set; }

        public bool Check()
        {
            // Throws KeyNotFoundException if Type has no entry in RequirementTypes, so a new
            // RequirementType needs a mapping added there.
            Type requirement = RequirementTypes[Type];
            // A new requirement object is built on every check, so requirement types need a public
            // parameterless constructor and should not rely on state kept between checks.
            IWizardRequirement instance = Activator.CreateInstance(requirement) as IWizardRequirement;
            // A mapped type that does not implement IWizardRequirement gives null here and the
            // requirement simply fails instead of throwing.
            return instance != null && instance.Check(States);
        }
    }

    /// <summary>
    ///     Wizard's main condition container. Contains multiple event conditions to be checked if any of them
    ///     makes triggering condition true. These events specify which game event type and it's arguments should be
    ///     applied to this condition. Depending on this, condition should be checked or not.
    /// 
    ///     Also contains requirements list that adds extra logic based on various game data. Applied when at least
    ///     one of event conditions in main Condition applies for the given game event.
    /// </summary>
    [Serializable]
    public class WizardCondition
    {
        [SerializeField] public List<WizardConditionEvent> Events;
        [SerializeField] public ConditionLogic RequirementsLogic;
        [SerializeField] public List<WizardConditionRequirement> Requirements;

        public bool Expanded { get; set; }
        public float Height { get; set; }

        public bool AppliesTo(IWizardEvent e)
        {
            // The event must match first; requirements are evaluated only for a matching event,
            // since && short-circuits.
            return EventMatch(e) &&
                   RequirementsSoftMatch();
        }

        public bool EventMatch(IWizardEvent e)
        {
            // A condition with no events never applies to any event, whatever its requirements
            // are.
            if (Events == null || Events.Count == 0) return false;
            for (int i = 0; i < Events.Count; i++)
            {
                if (Events[i].AppliesTo(e)) return true;
            }
            return false;
        }

        /// <summary>
        /// Soft match: no requirements means the event alone decides, so an empty or null list
        /// passes.
        /// </summary>
        public bool RequirementsSoftMatch()
        {
            if (Requirements == null || Requirements.Count == 0) return true;
            return RequirementsMatch();
        }

        /// <summary>
        /// Strong match: an empty or null list fails, so callers using this need at least one
        /// requirement to be met.
        /// </summary>
        public bool RequirementsStrongMatch()
        {
            if (Requirements == null || Requirements.Count == 0) return false;
            return RequirementsMatch();
        }

        private bool RequirementsMatch()
        {
            if (RequirementsLogic == ConditionLogic.Or)
            {
                for (int j = 0; j < Requirements.Count; j++)
                {
                    if (Requirements[j].Check())
                        return true;
                }
                return false;
            }
            if (RequirementsLogic == ConditionLogic.And)
            {
                for (int j = 0; j < Requirements.Count; j++)
                {
                    if (!Requirements[j].Check())
                        return false;
                }
                // Reached only after every requirement passed; the count check keeps an empty list
                // from counting as a match in And mode, though both callers already return before
                // this for an empty list.
                return Requirements.Count > 0;
            }
            // Any ConditionLogic value other than Or and And makes the requirements fail, so the
            // condition never applies.
            return false;
        }
    }

    #endregion
    #region Events-wizard

    /// <summary>
    ///     Required to fire certain wizard events manually.
    /// </summary>
    public struct ExplicitCallEvent : IWizardEvent
    {
        /// <summary>
        /// Carries no arguments; the null state is handed to ConditionComparator as is.
        /// </summary>
        public List<int> GetState()
        {
            return null;
        }
    }

    /// <summary>
    ///     Fires when new scene is loaded.
    /// </summary>
    public struct SceneLoadedEvent : IWizardEvent
    {
        public SceneId LoadedScene;

        public List<int> GetState()
        {
            return new List<int> {(int) LoadedScene};
        }
    }

    /// <summary>
    ///     Change of a global UI form.
    /// 
    ///     Additional contition on InnerState should be used to describe existing
    ///     logic when one FormType needs to be switched to another depending on extra arguments.
    /// </summary>
    public struct FormEvent : IWizardEvent
    {
        public UiState ActivityState;
        public FormType Type;
        public int FormInnerState;

        public List<int> GetState()
        {
            // Order is ActivityState, Type, FormInnerState; configured States lists depend on this
            // order.
            return new List<int>
            {
                (int) ActivityState,
                (int) Type,
                FormInnerState
            };
        }
    }

    /// <summary>
    ///     Change in connected forms chain.
    /// </summary>
    public struct FormsChainEvent : IWizardEvent
    {
        public UiState ActivityState;

        public List<int> GetState()
        {
            return new List<int>
            {
                (int) ActivityState
            };
        }
    }

    /// <summary>
    ///     Change of a global UI popup.
    /// </summary>
    public struct PopupEvent : IWizardEvent
    {
        public UiState ActivityState;
        public PopupType Type;

        public List<int> GetState()
        {
            return new List<int>
            {
                (int) ActivityState,
                (int) Type
            };
        }
    }

    /// <summary>
    ///     Change of a global map state.
    /// </summary>
    public struct MapStateEvent : IWizardEvent
    {
        public UiState MapState;

        public List<int> GetState()
        {
            return new List<int>
            {
                (int) MapState
            };
        }
    }

    /// <summary>
    ///     Change in selected troops kind.
    /// </summary>
    public struct SelectedTroopsEvent : IWizardEvent
    {
        public TroopsKindId KindId;

        public List<int> GetState()
        {
            return new List<int>
            {
                (int) KindId,
            };
        }
    }

    /// <summary>
    ///     Change in scene object.
    /// </summary>
    public struct SceneObjectEvent : IWizardEvent
    {
        public SceneObjectTypeEnum ObjectType;
        public int Type;
        public ProgressState State;

        public List<int> GetState()
        {
            // Order is ObjectType, Type, State; Type is the raw id within the object type.
            return new List<int>
            {
                (int) ObjectType,
                Type,
                (int) State,
            };
        }
    }

    /// <summary>
    ///     Change in quest state.
    /// </summary>
    public struct QuestEvent : IWizardEvent
    {
        public QuestPrototypeId Prototype;
        public ProgressState State;

        public List<int> GetState()
        {
            return new List<int>
            {
                (int) Prototype,
                (int) State,
            };
        }
    }

    /// <summary>
    ///     Change in is there any player troops moving on the map
    /// </summary>
    public struct UnitsEvent : IWizardEvent
    {
        public List<int> GetState()
        {
            // Carries no arguments, like ExplicitCallEvent; the moving-unit state itself is
            // checked through requirements.
            return null;
        }
    }

    /// <summary>
    ///     Change in inventory state of the hero.
    /// </summary>
    public struct ItemsEvent : IWizardEvent
    {
        /// <summary>
        ///     Is this item new to the player or it is a simple update.
        /// </summary>
        public PlacementState State;
        public ItemKindId ItemId;

        public List<int> GetState()
        {
            // Order is State, then ItemId, unlike most events, which put the id first.
            return new List<int>
            {
                (int) State,
                (int) ItemId
            };
        }
    }

    /// <summary>
    ///     Change in troops orders.
    /// </summary>
    public struct TroopsOrderEvent : IWizardEvent
    {
        public TroopsTypeId TroopId;
        public ProgressState State;

        public List<int> GetState()
        {
            return new List<int>
            {
                (int) TroopId,
                (int) State
            };
        }
    }

    /// <summary>
    ///     Notification on crafting finish.
    /// </summary>
    public struct CraftingFinishedEvent : IWizardEvent
    {
        public HeroItemKindId HeroItemKindId;

        public List<int> GetState()
        {
            return new List<int>
            {
                (int) HeroItemKindId
            };
        }
    }

    #endregion
}
