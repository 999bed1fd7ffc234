/*
 * Buys or applies a time boost for one user target: a building, technology, daily quest, troop
 * order, biochip conversion, craft order or resource-mining rate. A constructor records the target
 * and Init builds the request; Validate resolves the target, sets the object id and price and
 * decides between paying resources and consuming an owned item. PreEdit then shortens the target's
 * timer and charges, Edit reconciles with the server's price and queues boost-applied events, and
 * Undo restores the saved times and refunds. The saved times and the item choice are instance
 * fields, so Undo depends on this same instance having run Validate and PreEdit first.
 */
using Json;
using System;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Common.Notifications;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.ResourcesConversion.Data;
using Assets.Model.Base.Gameplay.Hero.Data;



namespace Assets.Model.Base.Gameplay.Shop.Commands
{
    /// <summary>
    /// Request key "BuyBoost", shop event category; all per-type work is dispatched by switching on
    /// Input.TypeId.
    /// </summary>
    public class BuyBoostTdrCmd : UserEditCmd<BuyBoostTdrCmd.Input, BuyBoostTdrCmd.Output>
    {
        /// <summary>
        /// Holds the building or technology target and re-resolves it against whichever user
        /// context a step receives.
        /// </summary>
        readonly SceneObjectFinder _soFinder = new SceneObjectFinder();
        /// <summary>
        /// Holds the daily quest state target, resolved the same way as the scene object finder.
        /// </summary>
        readonly QuestStateFinder _dailyStateFinder = new QuestStateFinder();
        /// <summary>
        /// Raw target id for troop orders, biochip conversions and craft orders; null for every
        /// other boost type.
        /// </summary>
        readonly long? _objectId;

        /// <summary>
        /// Item type looked up in Validate whenever a black market item id is given, whether it is
        /// bought or consumed.
        /// </summary>
        ItemType _item;
        /// <summary>
        /// Finish time or quest deadline captured in PreEdit so Undo can restore it exactly.
        /// </summary>
        DateTime _prevFinishTime;
        DateTime _prevStartTime;
        /// <summary>
        /// Set in Validate when the item is taken from the inventory instead of paying; PreEdit,
        /// Edit and Undo branch on it.
        /// </summary>
        bool _useItem;

        /// <summary>
        /// Resolves the target from a numeric id: building ids go through the sector, technologies
        /// are indexed by id, quests by state id. Resource-mining types store nothing, which later
        /// makes Validate return early.
        /// </summary>
        public BuyBoostTdrCmd(BoostTypeId typeId, long objectId, int? itemId = default(int?), bool buyItem = false)
        {
            using(var user = AppModel.ReadUserOrUseCurrent())
            {
                switch(typeId)
                {
                case BoostTypeId.InstantBuilding:
                    _soFinder.SetObject(user.Sector.GetBuilding(objectId));
                    break;
                case BoostTypeId.InstantTechnology:
                    _soFinder.SetObject(user.Technologies[(int)objectId]);
                    break;
                case BoostTypeId.DailyQuest:
                    _dailyStateFinder.SetObject(user.Quests.GetStateById((int)objectId));
                    break;
                case BoostTypeId.InstantTroopsOrder:
                    _objectId = objectId;
                    break;
                case BoostTypeId.InstantBiochips:
                    _objectId = objectId;
                    break;
                case BoostTypeId.InstantCraftOrder:
                    _objectId = objectId;
                    break;
                default:
                    break;
                }
            }

            Init(typeId, itemId, buyItem);
        }

        /// <summary>
        /// Uses an already held scene object, for building or technology boosts.
        /// </summary>
        public BuyBoostTdrCmd(BoostTypeId typeId, SceneObject sceneObjectRef, int? itemId = default(int?), bool buyItem = false)
        {
            _soFinder.SetObject(sceneObjectRef);
            Init(typeId, itemId, buyItem);
        }

        /// <summary>
        /// Uses an already held quest state, for daily quest boosts.
        /// </summary>
        public BuyBoostTdrCmd(BoostTypeId typeId, QuestState questStateRef, int? itemId = default(int?), bool buyItem = false)
        {
            _dailyStateFinder.SetObject(questStateRef);
            Init(typeId, itemId, buyItem);
        }

        void Init(BoostTypeId typeId, int? itemId, bool buyItem)
        {
            EventCategory = EventCategory.Shop;

            // ResourceBoostPercentage starts at -1; it is part of the key passed to the mining
            // boost lookup, so callers that need a specific percentage must set it on the input.
            Init("BuyBoost", new Input
                {
                    TypeId = typeId,
                    BlackMarketItemId = itemId,
                    ResourceBoostPercentage = -1,
                    BuyItem = buyItem
                });
        }

        /// <summary>
        /// Fills the derived input fields before the checks run, so the checks and later steps see
        /// the final ObjectId and Price.
        /// </summary>
        protected override void Validate(UserReadContext user, Input input)
        {
            const bool buyItemDefault = true;

            var sceneObject = _soFinder.GetCorrespondingObject(user);
            var questState = _dailyStateFinder.GetCorrespondingObject(user);

            // With no resolved target, as for resource-mining boosts, no price or object id is
            // derived and no check runs.
            if(sceneObject == null && questState == null && _objectId == null)
            {
                return;
            }

            switch(input.TypeId)
            {
            case BoostTypeId.InstantBuilding:
            case BoostTypeId.InstantTechnology:
                // Example: a building upgrading from level 3 is recorded as requesting level 4;
                // PreEdit applies the boost only while the level is still 3.
                input.RequestedObjectLevel = sceneObject.Level + 1;
                // Buildings are addressed by instance id, technologies by type id, matching how
                // PreEdit and the notification calls look them up.
                input.ObjectId = input.TypeId == BoostTypeId.InstantBuilding ? sceneObject.Id : sceneObject.TypeId;
                break;
            case BoostTypeId.DailyQuest:
                input.ObjectId = (long)questState.QuestId;
                break;
            case BoostTypeId.InstantTroopsOrder:
            case BoostTypeId.InstantBiochips:
            case BoostTypeId.InstantCraftOrder:
                input.ObjectId = _objectId;
                break;
            default:
                break;
            }

            // Without an item the shop's instant price for this type and object is charged.
            if(input.BlackMarketItemId == null)
            {
                input.Price = user.Shop.GetInstantObjectPrice(input.TypeId, input.ObjectId);
            }
            else if(input.BlackMarketItemId != null)
            {
                _item = StaticData.Current.GetItemType(input.BlackMarketItemId.Value);

                // BuyItem is nullable, so null and false both fall to consuming an owned item;
                // buying also needs the item to have sale info.
                if(input.BuyItem == buyItemDefault && _item.SaleableInfo != null)
                {
                    input.Price = user.Shop.GetItemPrice(_item);
                }
                else
                {
                    _useItem = true;
                }
            }

            // Price may still be null here when an owned item is consumed; the resource checks
            // skip it through _useItem.
            Validate(user, input, input.Price);
        }

        /// <summary>
        /// Applies the per-type change first, then charges, then refreshes derived state so
        /// acceleration, workers and buying see the new finish times.
        /// </summary>
        protected override void PreEdit(UserEditContext user, Input input)
        {
            switch(input.TypeId)
            {
            case BoostTypeId.InstantBuilding:
            case BoostTypeId.InstantTechnology:
                InstantTechnologyOrBuilding(user, input);
                break;
            case BoostTypeId.InstantTroopsOrder:
                InstantTroopsOrder(user, input); 
                break;
            case BoostTypeId.DailyQuest:
                InstantDaily(user, input);
                break;
            case BoostTypeId.ResourcesTitanite:
            case BoostTypeId.ResourcesUranium:
            case BoostTypeId.ResourcesMoney:
                BuyResourceMiningAcceleration(user, input);
                break;
            case BoostTypeId.InstantBiochips:
                InstantBiochipsConversion(user,input);
                break;
            case BoostTypeId.InstantCraftOrder:
                InstantCraftOrder(user, input);
                break;
            default:
                break;
            }

            // Exactly one cost is taken: either the price in resources or one unit of the item.
            if(!_useItem)
            {
                user.Resources.Substract(input.Price);
            }
            else
            {
                user.Items.RemoveItem(_item.Id, 1);
            }
            // Only building, technology, troop order and daily quest boosts count as instant here;
            // Undo always passes false.
            user.ConstructionData.UpdateAcceleration(user, user.Normalization.Time, IsInstant(input.TypeId));
            user.Workers.Update();
            user.Buying.Update(true, true, true); 
        }

        static bool IsInstant(BoostTypeId boostType)
        {
            return boostType == BoostTypeId.InstantBuilding
            || boostType == BoostTypeId.InstantTechnology
            || boostType == BoostTypeId.InstantTroopsOrder
            || boostType == BoostTypeId.DailyQuest;
        }

        /// <summary>
        /// Runs with the server's reply; if resources were paid and the server charged a different
        /// price, the difference input minus output is added back, for example 100 sent and 80
        /// charged returns 20.
        /// </summary>
        protected override void Edit(UserEditContext user, Input input, Output output)
        {
            if(!_useItem && input.Price.NotEquals(output.Price))
            {
                user.Resources.Add(input.Price.Substract(output.Price));
            }

            // An item with an activation message shows it once the boost is confirmed.
            if(_item != null && _item.GraphicsInfo.ActivationMessage != null)
            {
                AppModel.Notifications.PushLocalizedNotification
                    (_item.GraphicsInfo.ActivationMessage.Value, NotificationGroupId.ItemsUse);
            }

            // Each resolved target id is queued so listeners on boost application can react;
            // troop, biochip and craft targets use the raw id.
            var sObject = _soFinder.GetCorrespondingObject(user);
            if(sObject != null)
            {
                user.Buying.OnBoostApplied.Enqueue(sObject.Id);
            }

            var questState = _dailyStateFinder.GetCorrespondingObject(user);
            if(questState != null)
            {
                user.Buying.OnBoostApplied.Enqueue(questState.QuestId);
            }

            if(_objectId != null)
            {
                user.Buying.OnBoostApplied.Enqueue(_objectId.Value);
            }
        }

        protected override void EditOnFullUserRefresh(UserEditContext user, Input input, Output output)
        {
            //in case of full reply we will not make right calculations, there for we need to resend activation message.
            if(_item != null && _item.GraphicsInfo.ActivationMessage != null)
            {
                AppModel.Notifications.PushLocalizedNotification
                    (_item.GraphicsInfo.ActivationMessage.Value, NotificationGroupId.ItemsUse);
            }
        }

        /// <summary>
        /// Mirrors PreEdit: restores the per-type state from the saved fields, returns the
        /// resources or the item, recomputes acceleration as non-instant and re-queues boost
        /// events; it always reports success.
        /// </summary>
        protected override bool Undo(UserEditContext user, Input input)
        {
            switch(input.TypeId)
            {
            case BoostTypeId.InstantBuilding:
            case BoostTypeId.InstantTechnology:
                UndoInstantTechnologyOrBuilding(user, input);
                break;
            case BoostTypeId.InstantTroopsOrder:
                UndoInstantTroopsOrder(user, input);
                break;
            case BoostTypeId.DailyQuest:
                UndoInstantDaily(user, input);
                break;
            case BoostTypeId.ResourcesTitanite:
            case BoostTypeId.ResourcesUranium:
            case BoostTypeId.ResourcesMoney:
                UndoBuyResourceMiningAcceleration(user, input);
                break;
            case BoostTypeId.InstantBiochips:
                UndoInstantBiochipsConversion(user,input);
                break;
            case BoostTypeId.InstantCraftOrder:
                UndoInstantCraftOrder(user, input);
                break;
            default:
                break;
            }

            if(!_useItem)
            {
                user.Resources.Add(input.Price);
            }
            else
            {
                user.Items.AddItem(_item.Id, 1);
            }
            user.ConstructionData.UpdateAcceleration(user, user.Normalization.Time, false);
            user.Workers.Update();
            user.Buying.Update(true, true, true);

            var sObject = _soFinder.GetCorrespondingObject(user);
            if(sObject != null)
            {
                user.Buying.OnBoostApplied.Enqueue(sObject.Id);
            }

            var questState = _dailyStateFinder.GetCorrespondingObject(user);
            if(questState != null)
            {
                user.Buying.OnBoostApplied.Enqueue(questState.QuestId);
            }

            if(_objectId != null)
            {
                user.Buying.OnBoostApplied.Enqueue(_objectId.Value);
            }

            return true;
        }

        /// <summary>
        /// Per-type rules; only building, technology, troop order and daily quest boosts are
        /// checked, other types pass untouched.
        /// </summary>
        public void Validate(UserReadContext user, Input input, Resources price)
        {
            switch(input.TypeId)
            {
            case BoostTypeId.InstantBuilding:
            case BoostTypeId.InstantTechnology:
                // ObjectId is only required to be present; the object itself comes from the
                // finder.
                if(input.ObjectId != null)
                {
                    var so = _soFinder.GetCorrespondingObject(user);
                    // The object must exist and be under construction; a broken building or a
                    // building type that forbids boosts is rejected next.
                    if(so == null || !so.InProgress)
                    {
                        throw new ClientLogicException(ErrorCode.Boost_ObjectNotFoundOrNotConstructing, "Object not found or not constructing");
                    }
                    if(so.BuildingInfo != null && so.BuildingInfo.Broken)
                    {
                        throw new ClientLogicException(ErrorCode.Boost_CannotBoostBrokenBuilding, "Can not boost broken building");
                    }
                    if(so.Type.BuildingInfo != null && so.Type.BuildingInfo.BoostIsNotAllowed)
                    {
                        throw new ClientLogicException(ErrorCode.Boost_CannotBoostBuilding, "Can not boost broken building");
                    }
                    // Paying needs enough resources; consuming an item needs none.
                    if(!_useItem && !user.Resources.IsEnough(price))
                    {
                        throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enough resources");
                    }
                }
                else
                {
                    throw new ClientLogicException(ErrorCode.Boost_ObjectNotFoundOrNotConstructing, "Object not found or not constructing");
                }
                break;
            case BoostTypeId.InstantTroopsOrder:
                // Hourly money income is sector production plus troop resources; when
                // MinimalMoneyBalance is non-zero and income is at or below it the boost is
                // refused, while zero turns the check off.
                var sectorResources = NEventBase.CalculateSectorResources(user, user.Normalization.Time, false);
                sectorResources.RealPerHour.Add(NEventBase.CalculateTroopsResources(user));
                if(StaticData.Current.MinimalMoneyBalance != 0 && sectorResources.RealPerHour.Money <= StaticData.Current.MinimalMoneyBalance)
                {
                    throw new ClientLogicException(ErrorCode.Shop_TooLowMoneyBalance, "Too low credits balance to boost troops");
                }
                
                if(!_useItem && !user.Resources.IsEnough(price))
                {
                    throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enough resources");
                }
                break;
            case BoostTypeId.DailyQuest:
                var questState = _dailyStateFinder.GetCorrespondingObject(user);

                if(questState == null)
                {
                    throw new ClientLogicException(ErrorCode.Boost_ObjectNotFoundOrNotConstructing, "Quest not found or not in progress");
                }

                // The quest must be in progress and belong to the daily category, not just exist.
                var quest = user.Quests[questState.QuestId];

                if(questState.StateId != QuestStateId.InProgress || quest.CategoryId != QuestCategoryId.Daily)
                {
                    throw new ClientLogicException(ErrorCode.Boost_ObjectNotFoundOrNotConstructing, "Quest not found or not in progress");
                }
                
                if(!_useItem && !user.Resources.IsEnough(price))
                {
                    throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enought resources");
                }
                break;
            }
        }

        /// <summary>
        /// With no item the conversion finishes now; with an item both start and finish move back
        /// by the boost seconds, keeping the duration. Example: finish 12:00, now 11:30, 600 s
        /// gives 11:50 and a rescheduled notification, while 3600 s gives 11:00, which is not later
        /// than now, so it finishes now instead.
        /// </summary>
        void InstantBiochipsConversion(UserEditContext user, Input input)
        {
            var resourcesConvCurrentJob = user.ResourcesConversion.CurrentJob;

            if(resourcesConvCurrentJob == null)
            {
                throw new ClientLogicException("CurrentJob not found");
            }

            if(input.ObjectId == null)
            {
                throw new ClientLogicException(ErrorCode.Boost_ObjectIdNotSet, "ObjectId should be supplied for object boost");
            }

            // Both times are read with .Value, so the current job must carry start and finish
            // times.
            _prevFinishTime = resourcesConvCurrentJob.ConversionFinishTime.Value;
            _prevStartTime = resourcesConvCurrentJob.ConversionStartTime.Value; 

            if (_item == null)
            {
                resourcesConvCurrentJob.ConversionFinishTime = user.Normalization.Time;
                AppModel.LocalNotifications.CancelBiochipsConversion((int)input.ObjectId.Value);
            }
            else
            {
                var newPrevStartTime = _prevStartTime.AddSeconds(-_item.BoostData.TimeSeconds);
                var newPrevFinishTime = _prevFinishTime.AddSeconds(-_item.BoostData.TimeSeconds);

                if (newPrevFinishTime > user.Normalization.Time)
                {
                    resourcesConvCurrentJob.ConversionFinishTime = newPrevFinishTime;
                    resourcesConvCurrentJob.ConversionStartTime = newPrevStartTime;

                    AppModel.LocalNotifications.CancelBiochipsConversion((int)input.ObjectId.Value);                    
                    AppModel.LocalNotifications.ScheduleBiochipsConversion((int)input.ObjectId.Value,resourcesConvCurrentJob.ConversionFinishTime.Value);
                }
                else
                {
                    resourcesConvCurrentJob.ConversionFinishTime = user.Normalization.Time;
                    AppModel.LocalNotifications.CancelBiochipsConversion((int)input.ObjectId.Value);
                }  
            }
        }

        /// <summary>
        /// Puts the saved start and finish back and re-arms the completion notification for the
        /// restored finish.
        /// </summary>
        void UndoInstantBiochipsConversion(UserEditContext user, Input input)
        {
            var resourcesConvCurrentJob = user.ResourcesConversion.CurrentJob;

            if(resourcesConvCurrentJob == null)
            {
                throw new ClientLogicException("CurrentJob not found");
            }

            if(input.ObjectId == null)
            {
                throw new ClientLogicException(ErrorCode.Boost_ObjectIdNotSet, "ObjectId should be supplied for object boost");
            }

            resourcesConvCurrentJob.ConversionFinishTime = _prevFinishTime;
            resourcesConvCurrentJob.ConversionStartTime = _prevStartTime;

            AppModel.LocalNotifications.CancelBiochipsConversion((int)input.ObjectId.Value);
            AppModel.LocalNotifications.ScheduleBiochipsConversion((int)input.ObjectId.Value,resourcesConvCurrentJob.ConversionFinishTime.Value);
        }

        /// <summary>
        /// An order that no longer exists is left alone without error.
        /// </summary>
        void InstantTroopsOrder(UserEditContext user, Input input)
        {
            if(input.ObjectId == null)
            {
                throw new ClientLogicException(ErrorCode.Boost_ObjectIdNotSet, "ObjectId should be supplied for object boost");
            }

            var factoryWrapper = user.Troops.Factory;
            var order = factoryWrapper.GetOrder(input.ObjectId.Value);

            if(order != null)
            {
                // Paid boosts finish the order now and mark it instant and finish-all; the old
                // finish time is saved only on this path.
                if(_item == null)
                {
                    _prevFinishTime = order.ConstructionInfo.ConstructionFinishTime.Value;

                    order.ConstructionInfo.ConstructionFinishTime = user.Normalization.Time;
                    order.ConstructionInfo.InstantFinish = true;
                    order.FinishAll = true;
                }
                else
                {
                    // An item boost only records the boost length and the time it was applied on
                    // the order, leaving the finish time unchanged.
                    order.BoostTime = TimeSpan.FromSeconds(_item.BoostData.TimeSeconds);
                    order.BoostNormalizationTime = user.Normalization.Time;
                }
            }
        }

        /// <summary>
        /// Reverses either path: restores the finish time and flags, or clears the recorded item
        /// boost.
        /// </summary>
        void UndoInstantTroopsOrder(UserEditContext user, Input input)
        {
            if(input.ObjectId == null)
            {
                throw new ClientLogicException(ErrorCode.Boost_ObjectIdNotSet, "ObjectId should be supplied for object boost");
            }

            var factoryWrapper = user.Troops.Factory;
            var order = factoryWrapper.GetOrder(input.ObjectId.Value);

            if(order != null)
            {
                if(_item == null)
                {
                    order.ConstructionInfo.ConstructionFinishTime = _prevFinishTime;
                    order.ConstructionInfo.InstantFinish = false;
                    order.FinishAll = false;
                }
                else
                {
                    order.BoostTime = null;
                    order.BoostNormalizationTime = null;
                }
            }
        }

        /// <summary>
        /// Shortens or completes an upgrade, ending with the instant flag set only when it finishes
        /// now.
        /// </summary>
        void InstantTechnologyOrBuilding(UserEditContext user, Input input)
        {
            if(input.ObjectId == null)
            {
                throw new ClientLogicException(ErrorCode.Boost_ObjectIdNotSet, "ObjectId should be supplied for object boost");
            }

            // Same addressing as Validate: building instance id, or technology type id used as the
            // index.
            var so = input.TypeId == BoostTypeId.InstantBuilding ? user.Sector.GetBuilding(input.ObjectId.Value) : user.Technologies[(int)input.ObjectId.Value];

            var instantFinish = false;
            // If the object is no longer at the level Validate saw, nothing is shifted and the
            // instant flag is cleared.
            if(input.RequestedObjectLevel != null && input.RequestedObjectLevel.Value == so.Level + 1)
            {
                _prevFinishTime = so.ConstructionInfo.ConstructionFinishTime.Value;
                _prevStartTime = so.ConstructionInfo.ConstructionStartTime.Value;
                if(_item == null)
                {
                    so.ConstructionInfo.ConstructionFinishTime = user.Normalization.Time;
                    CancelLocalNotification(input, so);
                    instantFinish = true;
                }
                else
                {
                    // Start and finish move back together by the item's boost seconds; a result
                    // not later than now finishes immediately, as in the biochip case.
                    var prevFinishTime = _prevFinishTime.AddSeconds(-_item.BoostData.TimeSeconds);
                    
                    if(prevFinishTime > user.Normalization.Time)
                    {
                        instantFinish = false;

                        so.ConstructionInfo.ConstructionFinishTime = prevFinishTime;
                        so.ConstructionInfo.ConstructionStartTime = _prevStartTime.AddSeconds(-_item.BoostData.TimeSeconds);

                        CancelLocalNotification(input, so);
                        ScheduleLocalNotification(input, so);
                    }
                    else
                    {
                        instantFinish = true;
                        so.ConstructionInfo.ConstructionFinishTime = user.Normalization.Time;
                        CancelLocalNotification(input, so);

                    }
                }
            }
            so.ConstructionInfo.InstantFinish = instantFinish;
        }

        /// <summary>
        /// Restores times only if the level still matches; the instant flag is cleared and the
        /// notification re-armed in every case.
        /// </summary>
        void UndoInstantTechnologyOrBuilding(UserEditContext user, Input input)
        {
            if(input.ObjectId == null)
            {
                throw new ClientLogicException(ErrorCode.Boost_ObjectIdNotSet, "ObjectId should be supplied for object boost");
            }

            var so = input.TypeId == BoostTypeId.InstantBuilding ? user.Sector.GetBuilding(input.ObjectId.Value) : user.Technologies[(int)input.ObjectId.Value];

            if(input.RequestedObjectLevel != null && input.RequestedObjectLevel.Value == so.Level + 1)
            {
                so.ConstructionInfo.ConstructionFinishTime = _prevFinishTime;
                so.ConstructionInfo.ConstructionStartTime = _prevStartTime;
            }
            so.ConstructionInfo.InstantFinish = false;
            CancelLocalNotification(input, so);
            ScheduleLocalNotification(input, so);
        }

        /// <summary>
        /// Uses the object's current finish time, so it must run after that time is set; nothing is
        /// scheduled without one.
        /// </summary>
        void ScheduleLocalNotification(Input input, SceneObject sceneObject)
        {
            if(sceneObject.ConstructionInfo.ConstructionFinishTime == null)
            {
                return;
            }
            
            var fixedPrivFinishTime = sceneObject.ConstructionInfo.ConstructionFinishTime.Value;
            switch(input.TypeId)
            {
            case BoostTypeId.InstantBuilding:
                AppModel.LocalNotifications.ScheduleBuilding((int)sceneObject.Id, sceneObject.TypeId, sceneObject.NextLevel, fixedPrivFinishTime);
                break;
            case BoostTypeId.InstantTechnology:
                AppModel.LocalNotifications.ScheduleResearch(sceneObject.TypeId, sceneObject.NextLevel, fixedPrivFinishTime);
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// Buildings are cancelled by instance id and research by technology type id; other types
        /// have no notification here.
        /// </summary>
        void CancelLocalNotification(Input input, SceneObject sceneObject)
        {
            switch(input.TypeId)
            {
            case BoostTypeId.InstantBuilding:
                AppModel.LocalNotifications.CancelBuilding((int)sceneObject.Id);
                break;
            case BoostTypeId.InstantTechnology:
                AppModel.LocalNotifications.CancelResearch(sceneObject.TypeId);
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// Saves the deadline for every daily boost but moves it only when an item is given; a
        /// shifted deadline not later than now leaves the quest unchanged.
        /// </summary>
        void InstantDaily(UserEditContext user, Input input)
        {
            var questState = _dailyStateFinder.GetCorrespondingObject(user);
            if(questState == null || questState.TimeDeadline == null)
            {
                throw new InvalidOperationException("deadline must be not null");
            }

            _prevFinishTime = questState.TimeDeadline.Value;

            // The item's boost seconds come from _item, which Validate set from the same
            // BlackMarketItemId.
            if(input.BlackMarketItemId != null)
            {
                var timeFinish = questState.TimeDeadline.Value.AddSeconds(-_item.BoostData.TimeSeconds);

                if(timeFinish > user.Normalization.Time)
                {
                    questState.TimeDeadline = timeFinish;
                }
            }
        }

        /// <summary>
        /// Restores the deadline only on the item path, the only path that changes it.
        /// </summary>
        void UndoInstantDaily(UserEditContext user, Input input)
        {
            var questState = _dailyStateFinder.GetCorrespondingObject(user);

            if(questState == null || questState.TimeDeadline == null)
            {
                throw new InvalidOperationException("deadline must be not null");
            }

            if(input.BlackMarketItemId != null)
            {
                questState.TimeDeadline = _prevFinishTime;
            }
        }

        /// <summary>
        /// The mining boost is chosen from static data by boost type and ResourceBoostPercentage;
        /// an unknown pair is an error.
        /// </summary>
        void BuyResourceMiningAcceleration(UserEditContext user, Input input)
        {
            var boostType = StaticData.GetResourceMiningBoostType(input.TypeId, input.ResourceBoostPercentage);
            if(boostType == null)
            {
                throw new ClientLogicException(ErrorCode.Boost_BoostNotFound, "Could not found boost");
            }

            user.ConstructionData.AddMiningBoost(user.Normalization.Time, boostType, input.AutoRenewal);
        }

        void UndoBuyResourceMiningAcceleration(UserEditContext user, Input input)
        {
            var boostType = StaticData.GetResourceMiningBoostType(input.TypeId, input.ResourceBoostPercentage);
            if(boostType == null)
            {
                throw new ClientLogicException(ErrorCode.Boost_BoostNotFound, "Could not found boost");
            }

            // Removes every mining boost of that type, not only the one this command added.
            user.ConstructionData.ResourceMiningBoosts.RemoveAll(b=>b.TypeId == boostType.BoostTypeId);
        }        

        /// <summary>
        /// Requires the hero's current order; ObjectId must be set but the order is not chosen by
        /// it. Notifications are keyed by the item being crafted.
        /// </summary>
        void InstantCraftOrder(UserEditContext user, Input input)
        {
            var order = user.Hero.CurrentCraftOrder;

            if (order == null)
            {
                throw new ClientLogicException(ErrorCode.Hero_Craft_CraftOrderNotFound, "Craft order not found");
            }

            if (input.ObjectId == null)
            {
                throw new ClientLogicException(ErrorCode.Boost_ObjectIdNotSet, "ObjectId should be supplied for object boost");
            }

            _prevFinishTime = order.ConstructionFinishTime.Value;
            _prevStartTime = order.ConstructionStartTime.Value;
            var prevCraftItem = user.Hero.GetCraftItem().Id;

            if (_item == null)
            {
                order.ConstructionFinishTime = user.Normalization.Time;
                AppModel.LocalNotifications.CancelCraft(prevCraftItem);
            }
            else
            {
                var newPrevStartTime = _prevStartTime.AddSeconds(-_item.BoostData.TimeSeconds);
                var newPrevFinishTime = _prevFinishTime.AddSeconds(-_item.BoostData.TimeSeconds);

                // Same shift rule as biochips; when the shortened time is still ahead, only a new
                // craft notification is scheduled, with no cancel before it.
                if (newPrevFinishTime > user.Normalization.Time)
                {
                    order.ConstructionFinishTime = newPrevFinishTime;
                    order.ConstructionStartTime = newPrevStartTime;

                    AppModel.LocalNotifications.ScheduleCraft(prevCraftItem, newPrevFinishTime);
                }
                else
                {
                    order.ConstructionFinishTime = user.Normalization.Time;
                    AppModel.LocalNotifications.CancelCraft(prevCraftItem);
                }                
            }
        }

        /// <summary>
        /// Restores the saved times, then cancels and re-schedules the craft notification at the
        /// old finish.
        /// </summary>
        void UndoInstantCraftOrder(UserEditContext user, Input input)
        {
            var order = user.Hero.CurrentCraftOrder;

            if (order == null)
            {
                throw new ClientLogicException(ErrorCode.Hero_Craft_CraftOrderNotFound, "Craft order not found");
            }

            if (input.ObjectId == null)
            {
                throw new ClientLogicException(ErrorCode.Boost_ObjectIdNotSet, "ObjectId should be supplied for object boost");
            }

            order.ConstructionFinishTime = _prevFinishTime;
            order.ConstructionStartTime = _prevStartTime;
            var prevCraftItem = user.Hero.GetCraftItem().Id;

            AppModel.LocalNotifications.CancelCraft(prevCraftItem);
            AppModel.LocalNotifications.ScheduleCraft(prevCraftItem, _prevFinishTime);        
        }

        /// <summary>
        /// Request body sent under short JSON keys; ObjectId, RequestedObjectLevel and Price are
        /// derived in Validate, not by callers.
        /// </summary>
        public class Input
        {
            [JsonAttribute("t")]
            public BoostTypeId TypeId;
            [JsonAttribute("i")]
            public long? ObjectId;
            [JsonAttribute("l")]
            public int? RequestedObjectLevel;
            [JsonAttribute("r")]
            public int ResourceBoostPercentage;
            [JsonAttribute("a")]
            public bool AutoRenewal;
            [JsonAttribute("b")]
            public int? BlackMarketItemId;
            [JsonAttribute("p")]
            public Resources Price;
            [JsonAttribute(".b")]
            public bool? BuyItem;
        }

        /// <summary>
        /// Server reply; only Price is read here, to refund an overcharge in Edit.
        /// </summary>
        public class Output
        {
            [JsonAttribute("r")]
            public Resources Price;
            [JsonAttribute("u")]
            public DateTime? ResourceBoostUntil;
            [JsonAttribute("m")]
            public ItemActivationResultMessage ResultMessage;
        }
    }
}
