/*
 * View model for the boost popup, which speeds up a timed activity. State names the target: a
 * scene object, a troops order, a unit, hero item crafting, or resource production (biochips also
 * carry a job id). Initialize resolves that target into a single IBoostUpdater, which fills the
 * bound properties. After that, Refresh calls UpdateContext, normalization ticks call
 * UpdateDynamicData, and OnBoost checks the crystal cost before the updater runs its buy command.
 * Subscribe chooses how boost-applied events are filtered, depending on the target type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Controls.GlobalEventsNotification;
using Assets.Model.Base.Common;

namespace Assets.ViewModel.Base.Forms.Boost
{
   public class BoostContext : PopupContextRefreshable<BoostContext.State>
   {
      public enum BoostFormat
      {
         None,
         Order,
         Queue,
         Production,
         Unit,
         BiochipsConversion,
         HeroItemCrafting,
      }
      public enum BoostResource
      {
         None,
         Uranium,
         Titanite,
         Money,
         Silver,
      }
      /// <summary>
      /// Each constructor fills in one kind of target and leaves the others null or 0. InitUpdater
      /// checks them in a fixed priority order.
      /// </summary>
      public class State
      {
         public SceneObjectFinder CurrentSoFinder;
         public TroopsOrderFinder CurrentTroopsOrderFinder;
         public UnitFinder CurrentUnitFinder;
         public int CurrentJobId;

         public ResourceTypeId? ResourcesProductionType { get; private set; }
         public bool? CraftingBoost { get; private set; }

         public State(SceneObject soRef)
         {
            CurrentSoFinder = new SceneObjectFinder();
            CurrentSoFinder.SetObject(soRef);
         }

         public State(TroopsOrder orderRef)
         {
            CurrentTroopsOrderFinder = new TroopsOrderFinder();
            CurrentTroopsOrderFinder.SetObject(orderRef);
         }

         public State(Unit units)
         {
            CurrentUnitFinder = new UnitFinder();
            CurrentUnitFinder.SetObject(units);
         }

         /// <summary>
         /// CraftingBoost is true only through this constructor and null in every other one.
         /// </summary>
         public State()
         {
            CraftingBoost = true;
         }

         public State(ResourceTypeId resourcesProductionType)
         {
            ResourcesProductionType = resourcesProductionType;
         }
      
         public State(ResourceTypeId resourcesProductionType, int currentJobId) : this(resourcesProductionType)
         {
            CurrentJobId = currentJobId;
         }

         /// <summary>
         /// Resolves the first in-progress factory order of this troop type at construction time.
         /// If there is none, no finder or flag is set, so InitUpdater creates no updater and the
         /// popup's actions do nothing.
         /// </summary>
         public State(TroopsTypeId troopType)
         {
            using (var user = AppModel.ReadUser())
            {
               var order = user.Troops.Factory.GetOrdersInProgress().FirstOrDefault(o => o.TypeId == (int)troopType);
               if (order == null)
                  return;

               CurrentTroopsOrderFinder = new TroopsOrderFinder();
               CurrentTroopsOrderFinder.SetObject(order);
            }
         }
      }
   
      /// <summary>
      /// Stays null when the state matches no branch in InitUpdater, which is why every use checks
      /// it first.
      /// </summary>
      private IBoostUpdater _updater;

      public readonly FloatProperty StartValue = new FloatProperty();
      public readonly FloatProperty LeftTime = new FloatProperty();
      public readonly StringProperty DevelopTime = new StringProperty();
      public readonly BoolProperty ShowDuration = new BoolProperty();
      public readonly StringProperty FreeBoostLeftTime = new StringProperty();

      public readonly StringProperty BoostCost = new StringProperty();
      public readonly BoolProperty FreeBoost = new BoolProperty();

      public readonly BoolProperty ShowAvailableBoosters = new BoolProperty();

      public readonly BoolProperty IsReturnOrder = new BoolProperty(false);

      public readonly StringProperty TotalTrainingTime = new StringProperty();   
      public readonly StringProperty ObjectTypeName = new StringProperty();

      public readonly StringProperty CurrentImprovement = new StringProperty();
      public readonly StringProperty TotalImprovements = new StringProperty();

      public readonly StringProperty ProductionName = new StringProperty();
      public readonly StringProperty ProductionDescription = new StringProperty();
      public readonly Property<BoostResource> ProductionType = new Property<BoostResource>(BoostResource.None);
      public readonly IntProperty ProductionColor = new IntProperty();

      public readonly BoolProperty IsQueue = new BoolProperty();
      public readonly BoolProperty IsOrder = new BoolProperty();

      public readonly Property<BoostFormat> BoostType = new Property<BoostFormat>(BoostFormat.None);
      public readonly BoolProperty FreeBoostComing = new BoolProperty();
      public readonly BoolProperty MovingTroopsForward = new BoolProperty();

      public readonly AvatarExtendedContext AvatarExtContext = new AvatarExtendedContext();   
      public readonly BoolProperty IsMonster = new BoolProperty();
      public readonly StringProperty MonsterUrl = new StringProperty();
      public readonly IntProperty MonsterLevel = new IntProperty();

      public readonly StringProperty TargetName = new StringProperty();

      public readonly Collection<BoostItemContext> Boosts = new Collection<BoostItemContext>();
      public readonly List<string> RunningDailyEvents = new List<string>();

      /// <summary>
      /// Starts with an empty key. Initialize later sets it to either the teleports key or the
      /// boosters key.
      /// </summary>
      public readonly GlobalEventsNotificationContext GlobalEventsNotification = new GlobalEventsNotificationContext(string.Empty);

      public void ClosePopup()
      {
         Close(false);
      }

      /// <summary>
      /// The cost is read inside a read context that is disposed before the missing-crystals popup
      /// or the buy command runs.
      /// </summary>
      public void OnBoost()
      {
         if (_updater == null)
            return;

         Resources boostCost;
         using (var user = AppModel.ReadUser())
         {
            boostCost = _updater.GetBoostCost(user);
         }

         // If this check fails, the boost command is not executed.
         if (!MiniBankHelper.CheckAndShowMissingCrystalsPopup(boostCost))
            return;

         _updater.ExecuteCmdIfNeeded();
      }

      protected override void Set()
      {
      }

      protected override void Initialize(UserReadContext user)
      {
         InitUpdater(user);

         // Only unit targets are resolved here. For any other target, movingUnit is null.
         var movingUnit = CurrentState.CurrentUnitFinder != null ? CurrentState.CurrentUnitFinder.GetCorrespondingObject(user) : null;
         // True only when the unit still resolves and has a forward-moving state.
         MovingTroopsForward.Set(movingUnit != null && movingUnit.StateMovingForward != null);
         // Unit targets use the teleports notification key. Everything else uses boosters,
         // including a unit finder that no longer resolves.
         GlobalEventsNotification.SetGlobalEventNotificationKey(movingUnit != null ? Quest.GlobalEventNotificationKey.Teleports : Quest.GlobalEventNotificationKey.Boosters);
      }

      protected override void Subscribe(UserReadContext user)
      {
         // Listens to normalization ticks, which lead to RefreshOnNormalized, and to item changes.
         Subscriber.EnableOnNormalized(user);
         Subscriber.Enable(user.Items.ItemsChanged);

         if (CurrentState.CurrentSoFinder != null)
         {
            var so = CurrentState.CurrentSoFinder.GetCorrespondingObject(user);
            if (so != null)
            {
               // Reacts only to boosts applied to this scene object's id. If the object no longer
               // resolves, no boost-applied subscription is made.
               Subscriber.Enable<long>(user.Buying.OnBoostApplied, id => id == so.Id);
            }
         }
         else if (CurrentState.ResourcesProductionType != null && CurrentState.ResourcesProductionType.Value == ResourceTypeId.Biochips)
         {
            // Biochips jobs filter boost events by job id. Other resource production types get no
            // boost-applied subscription here.
            Subscriber.Enable<long>(user.Buying.OnBoostApplied, id => id == CurrentState.CurrentJobId);
         }
         else if (CurrentState.CraftingBoost == true)
         {
            // Crafting listens to every applied boost, with no id filter. Troops orders and units
            // subscribe only through their updater.
            Subscriber.Enable<long>(user.Buying.OnBoostApplied);
         }

         if (_updater != null)
         {
            // Lets the updater add its own subscriptions on top of the ones above.
            _updater.Subscribe(user);
         }
      }

      protected override void Refresh(UserReadContext user)
      {
         if (_updater != null)
            _updater.UpdateContext(user);
      }

      protected override void RefreshOnNormalized(UserReadContext user)
      {
         if (_updater != null)
            _updater.UpdateDynamicData(user);
      }

      /// <summary>
      /// Priority order is scene object, troops order, unit, crafting, then resource production. A
      /// resolved object may be null if the target no longer exists, and it is passed to the
      /// updater as is. Biochips get their own updater with the job id. All other resource types
      /// share ResourceProductionBoostUpdater.
      /// </summary>
      private void InitUpdater(UserReadContext user)
      {
         if (CurrentState.CurrentSoFinder != null)
         {
            _updater = new SceneObjectBoostUpdater(this, CurrentState.CurrentSoFinder.GetCorrespondingObject(user), Subscriber);
         }
         else if (CurrentState.CurrentTroopsOrderFinder != null)
         {
            _updater = new TroopsOrderBoostUpdater(this, CurrentState.CurrentTroopsOrderFinder.GetCorrespondingObject(user), Subscriber);
         }
         else if (CurrentState.CurrentUnitFinder != null)
         {
            _updater = new UnitBoostUpdater(this, CurrentState.CurrentUnitFinder.GetCorrespondingObject(user), Subscriber);
         }
         else if (CurrentState.CraftingBoost != null)
         {
            _updater = new CraftingBoostUpdater(this);
         }
         else if (CurrentState.ResourcesProductionType != null)
         {
            switch (CurrentState.ResourcesProductionType.Value)
            {
               case ResourceTypeId.Biochips:
                  _updater = new BiochipsBoostUpdater(this, CurrentState.CurrentJobId);
                  break;

               default:
                  _updater = new ResourceProductionBoostUpdater(this, CurrentState.ResourcesProductionType.Value);
                  break;
            }
         }
      }
   }
}
