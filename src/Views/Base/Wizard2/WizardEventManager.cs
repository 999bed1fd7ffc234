/*
 * Turns game-model and UI notifications into IWizardEvent objects and passes each one to a single
 * handler. Subscribe attaches private handlers to the user's sector, technology, quest, unit,
 * item, troop-order and hero-crafting streams, but only while AppModel is active. It also attaches
 * them to scene, form, forms-chain, popup and troop-cell selection events, then stores the
 * handler. Unsubscribe clears the handler first and detaches the same set. Every handler builds
 * one event type and routes it through FireEvent, so nothing is delivered without a stored
 * handler.
 */
namespace Assets.Views.Base.Wizard2
{
    using System;
    using System.Collections.Generic;
    using Model.Base;
    using Model.Base.Gameplay;
    using Model.Base.Gameplay.Common.SceneObjects;
    using Model.Base.Gameplay.Common.SceneObjectTypes.Info;
    using Model.Base.Gameplay.Hero.Data;
    using Model.Base.Gameplay.Items.Data;
    using Model.Base.Gameplay.Quests;
    using Model.Base.Gameplay.Quests.Data;
    using Model.Base.Gameplay.Static;
    using Model.Base.Gameplay.Troops;
    using Model.Base.Gameplay.Units;
    using ViewModel.Base;
    using ViewModel.Base.Common.Contextes.Core;
    using ViewModel.Base.Common.Navigation;
    using ViewModel.Base.Forms.SendTroops;

    public class WizardEventManager
    {
        /// <summary>
        /// The only consumer of events. It is null before Subscribe and after Unsubscribe, and
        /// while it is null FireEvent drops everything.
        /// </summary>
        private Action<IWizardEvent> _eventAction;

        public void Subscribe(Action<IWizardEvent> eventHandler)
        {
            // Model streams are reached through a user read context that the using block disposes
            // once the hookups are done. When AppModel is inactive, only the view-model events are
            // attached.
            if (AppModel.IsActive)
            {
                using (var user = AppModel.ReadUser())
                {
                    user.Sector.OnBuildingFinished.Subscribe(OnSceneObjectChanged);
                    user.Sector.OnBuildingsAdded.Subscribe(OnSceneObjectChanged);
                    user.Technologies.OnChanged.Subscribe(OnSceneObjectChanged);
                    user.Quests.QuestStateChanged.Subscribe(OnQuestStateChanged);
                    user.Units.OnUnitStateChanged.Subscribe(OnUnitsChanged);
                    user.Items.ItemsAdded.Subscribe(OnItemsAdded);
                    user.Items.ItemsRemoved.Subscribe(OnItemsRemoved);
                    user.Troops.Factory.OnTroopsOrderChanged.Subscribe(OnTroopsOrderChanged);
                    user.Hero.CraftingFinished.Subscribe(OnCraftingFinished);
                }
            }

            // These are plain C# events. Calling Subscribe twice without Unsubscribe adds each
            // handler again, so each of these events would be forwarded twice.
            AppViewModel.OnSceneSwitched += OnSceneSwitched;

            AppViewModel.Forms.FormsChainOpened.OnChange += FormsChainChanged;
            AppViewModel.Forms.OnFormStateChanged += OnFormStateChanged;

            foreach (var popupManager in AppViewModel.PopupManagers)
            {
                popupManager.PopupChanged += OnPopupChanged;
            }

            TroopCellContext.SelectedCellTroops += OnSelectedTroops;

            // The handler is stored only after every hookup. Anything raised before this point
            // reaches FireEvent while the field is still null and is dropped.
            _eventAction = eventHandler;
        }

        public void Unsubscribe()
        {
            // Cleared before detaching, so a notification arriving during the detach steps is no
            // longer forwarded.
            _eventAction = null;

            if (AppModel.IsActive)
            {
                using (var user = AppModel.ReadUser())
                {
                    user.Sector.OnBuildingFinished.Unsubscribe(OnSceneObjectChanged);
                    user.Sector.OnBuildingsAdded.Unsubscribe(OnSceneObjectChanged);
                    user.Technologies.OnChanged.Unsubscribe(OnSceneObjectChanged);
                    user.Quests.QuestStateChanged.Unsubscribe(OnQuestStateChanged);
                    user.Units.OnUnitStateChanged.Unsubscribe(OnUnitsChanged);
                    user.Items.ItemsAdded.Unsubscribe(OnItemsAdded);
                    user.Items.ItemsRemoved.Unsubscribe(OnItemsRemoved);
                    user.Troops.Factory.OnTroopsOrderChanged.Unsubscribe(OnTroopsOrderChanged);
                    user.Hero.CraftingFinished.Unsubscribe(OnCraftingFinished);
                }
            }

            AppViewModel.OnSceneSwitched -= OnSceneSwitched;

            AppViewModel.Forms.OnFormStateChanged -= OnFormStateChanged;
            AppViewModel.Forms.FormsChainOpened.OnChange -= FormsChainChanged;

            foreach (var popupManager in AppViewModel.PopupManagers)
            {
                popupManager.PopupChanged -= OnPopupChanged;
            }

            TroopCellContext.SelectedCellTroops -= OnSelectedTroops;
        }

        private void OnSceneSwitched(SceneId scene)
        {
            // The scene argument is ignored. The event carries AppViewModel.CurrentScene as read
            // at the moment of the callback.
            var e = new SceneLoadedEvent { LoadedScene = AppViewModel.CurrentScene };
            FireEvent(e);
        }

        private void OnFormStateChanged(IFormState formState)
        {
            UiState state;
            // Only the fully Opened and Closed visual conditions produce an event. Any other
            // condition returns without firing.
            if (formState.VisualCondition == FormVisualCondition.Opened)
            {
                state = UiState.Opened;
            }
            else if (formState.VisualCondition == FormVisualCondition.Closed)
            {
                state = UiState.Closed;
            }
            else
            {
                return;
            }

            // FormInnerState is always None here. Only the open or closed state and the form type
            // vary.
            var e = new FormEvent
            {
                ActivityState = state,
                Type = formState.Type,
                FormInnerState = FormInnerStates.None,
            };
            FireEvent(e);
        }

        private void FormsChainChanged()
        {
            // Reads the chain flag's current value instead of an argument: true maps to Opened,
            // false to Closed.
            var e = new FormsChainEvent { ActivityState = AppViewModel.Forms.FormsChainOpened ? UiState.Opened : UiState.Closed };
            FireEvent(e);
        }

        private void OnPopupChanged(IPopupState popupState)
        {
            var e = new PopupEvent
            {
                ActivityState = popupState.IsOpened ? UiState.Opened : UiState.Closed,
                Type = popupState.Type
            };
            FireEvent(e);
        }

        private void OnSelectedTroops(int troopKindId)
        {
            // The raw int is cast to TroopsKindId without any range check.
            var e = new SelectedTroopsEvent { KindId = (TroopsKindId)troopKindId };
            FireEvent(e);
        }

        private void OnSceneObjectChanged(UserReadContext user, SceneObject so)
        {
            // One handler serves building-finished, buildings-added and technology changes.
            // IsBuilding decides the tag, with non-buildings reported as Technology. A
            // construction still in progress maps to Started, anything else to Finished.
            var e = new SceneObjectEvent
            {
                ObjectType = so.IsBuilding ? SceneObjectTypeEnum.SceneObject : SceneObjectTypeEnum.Technology,
                Type = so.TypeId,
                State = so.ConstructionInfo.IsInProgress ? ProgressState.Started : ProgressState.Finished
            };
            FireEvent(e);
        }

        private void OnQuestStateChanged(UserReadContext user, QuestState questState)
        {
            // The quest's prototype id is cast to QuestPrototypeId. IsProgress true gives Started,
            // false gives Finished.
            var e = new QuestEvent
            {
                Prototype = (QuestPrototypeId)questState.PrototypeId,
                State = questState.IsProgress ? ProgressState.Started : ProgressState.Finished
            };
            FireEvent(e);
        }

        private void OnUnitsChanged(UserReadContext user, Unit u)
        {
            // Carries no data. The changed unit is not passed on, so consumers only learn that
            // some unit state changed.
            FireEvent(new UnitsEvent());
        }

        private void OnItemsAdded(UserReadContext user, List<ItemKindId> ids)
        {
            // Fires one event per id. An empty list fires nothing, and a repeated id fires one
            // event for each occurrence.
            foreach (var id in ids)
            {
                var e = new ItemsEvent
                {
                    State = PlacementState.Added,
                    ItemId = id
                };
                FireEvent(e);
            }
        }

        private void OnItemsRemoved(UserReadContext user, List<ItemKindId> ids)
        {
            foreach (var id in ids)
            {
                var e = new ItemsEvent
                {
                    State = PlacementState.Removed,
                    ItemId = id
                };
                FireEvent(e);
            }
        }

        private void OnTroopsOrderChanged(UserReadContext user, TroopsOrder order)
        {
            // Same mapping as other progress events: an order in progress gives Started, otherwise
            // Finished.
            var e = new TroopsOrderEvent
            {
                TroopId = (TroopsTypeId)order.TypeId,
                State = order.IsInProgress ? ProgressState.Started : ProgressState.Finished,
            };
            FireEvent(e);
        }

        private void OnCraftingFinished(UserReadContext user)
        {
            // When no craft order exists, -1 is passed as the recipe id. A null recipe from
            // GetRecipe means no event is fired.
            var recipe = StaticData.Current.HeroData.GetRecipe(user.Hero.CraftExists ? user.Hero.CurrentCraftOrder.RecipeId : -1);
            if (recipe == null)
                return;

            var e = new CraftingFinishedEvent { HeroItemKindId = recipe.AffectedItemKind };
            FireEvent(e);
        }

        private void FireEvent(IWizardEvent e)
        {
            // Guards the window before Subscribe and after Unsubscribe, when no handler is stored.
            if (_eventAction != null)
                _eventAction(e);
        }
    }
}
