/*
 * Abstract base for buying the next level of a building, built on BuyCmd. Validate picks the
 * instant or the normal price and can swap the part paid by missing resources for _resourcesPrice.
 * It also checks the player can afford the price and holds every construction item, and stores
 * both in fields. PreEdit starts construction locally, deducts the price and items, refreshes
 * workers and buying state, and uses up the robot discount flag. Edit applies the server response,
 * and Undo hands back what PreEdit took, so the three share fields and must follow Validate.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Items.Data;

namespace Assets.Model.Base.Gameplay.Shop.Commands
{
    // покупка здания
    public abstract class BuildingCmd : BuyCmd
    {
        // если указать, то докупит недостающие ресурсы по этой цене
        private readonly Resources _missingResources;
        /// <summary>
        /// Cost of buying the missing resources; it is added into the price in their place.
        /// </summary>
        private readonly Resources _resourcesPrice;
        // цена, по которой купил юзер
        private Resources _price;
        /// <summary>
        /// Construction items needed for the level; null means none, and every use is guarded.
        /// </summary>
        private List<ItemObject> _itemsPrice;
        /// <summary>
        /// Saves the robot discount flag before PreEdit clears it, so Undo can restore it.
        /// </summary>
        private bool _buyedWithDiscount;

        protected BuildingCmd()
        {
            
        }

        protected BuildingCmd(Resources missingResources, Resources resourcesPrice)
        {
            _missingResources = missingResources;
            _resourcesPrice = resourcesPrice;
        }

        protected override void  Validate(UserReadContext user, Input input)
        {
            base.Validate(user, input);

            var building = input.SceneObject;

            // Instant buys take the instant price, other buys the normal price, both for the next
            // level.
            _price = input.IsInstantBuy
                         ? user.Shop.GetInstantPrice(building.Type, building.NextLevel)
                         : user.Shop.GetPrice(building.Type, building.NextLevel);

            // Worked on a clone of the shop price: with a price of 500 of a resource, 200 of it
            // missing and a _resourcesPrice of 20 gold, the result is 300 of that resource plus 20
            // gold.
            _price = input.MissingResources != null
                         ? _price.Clone().Substract(input.MissingResources).Add(_resourcesPrice)
                         : _price;

            if (!user.Resources.IsEnough(_price))
            {
                throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "not enought money");
            }

            _itemsPrice = user.Shop.GetConstructionItemsPrice(building.Type, building.NextLevel);
            if (_itemsPrice != null)
            {
                foreach (var item in _itemsPrice)
                {
                    // Each list entry is checked on its own, so two entries with the same id are
                    // not added together.
                    if (user.Items.GetItemsCount(item.Id) < item.Count)
                    {
                        throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enough construction items");
                    }
                }
            }
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            var building = input.SceneObject;

            // init info so UI can draw it later
            if (building.ConstructionInfo == null)
                building.ConstructionInfo = new ConstructionObjInfo();

            int buildersBusyCount = user.Sector.GetBuildings(building.Type.Id, 0).Count();

            user.ConstructionData.SetConstructionPeriod(building, user.Normalization.Time,
                                                        buildersBusyCount, input.IsInstantBuy);
            building.ConstructionInfo.Constructable.OnConstructionStarted.Enqueue();

            user.Sector.OnBuildingStarted.Enqueue(building);

            user.Resources.Substract(_price);

            if (_itemsPrice != null)
            {
                user.Items.RemoveItems(_itemsPrice);
            }

            user.Workers.Update();
            user.Buying.Update(true, true, true);

            // The discount flag is cleared so it applies to this robot only; its old value is kept
            // for Undo.
            if (building.TypeId == BuildingTypeId.BuildingIdRobot1)
            {
                _buyedWithDiscount = user.ConstructionData.BuildRobotWithDiscount;
                user.ConstructionData.BuildRobotWithDiscount = false;
            }
        }

        protected override void Edit(UserEditContext user, Input input, Output output)
        {
            var building = input.SceneObject;

            // The server-assigned id replaces the local one.
            building.Id = output.Id;

            // info could be refreshed on response
            if (input.IsInstantBuy)
            {
                // An instant build finishes at the current normalized time; a timed build takes
                // its start and finish times from the server.
                building.ConstructionInfo.ConstructionFinishTime = user.Normalization.Time;
                building.ConstructionInfo.InstantFinish = true;
            }
            else
            {
                building.ConstructionInfo.ConstructionStartTime = output.Time;
                building.ConstructionInfo.ConstructionFinishTime = output.FinishTime;
            }

            // If the server charged a different price, the difference is added back: with 100
            // predicted and 80 charged, 20 returns to the player.
            if (_price.NotEquals(output.Price))
            {
                user.Resources.Add(_price.Substract(output.Price));
            }

            user.Workers.Update();
            user.Buying.Update(true, true, true);

            if (!input.IsInstantBuy)
            {
                // Only timed builds get a finish notification, because instant ones are already
                // done.
                ScheduleFinishNotification(input, output, true);
            }
        }

        /// <summary>
        /// On a full refresh, the notification is scheduled again and the fields set by Edit are
        /// left alone.
        /// </summary>
        protected override void EditOnFullUserRefresh(UserEditContext user, Input input, Output output)
        {
            if (!input.IsInstantBuy)
            {
                ScheduleFinishNotification(input, output, true);
            }
        }

        protected override bool Undo(UserEditContext user, Input input)
        {
            var building = input.SceneObject;

            user.Resources.Add(_price);

            if (_itemsPrice != null)
            {
                user.Items.AddItems(_itemsPrice);
            }
            // Clearing both times and firing the finished event takes the building out of the
            // constructing state that PreEdit began.
            building.ConstructionInfo.ConstructionStartTime = null;
            building.ConstructionInfo.ConstructionFinishTime = null;
            building.ConstructionInfo.Constructable.OnConstructionFinished.Enqueue();

            user.Workers.Update();
            user.Buying.Update(true, true, true);

            if (building.TypeId == BuildingTypeId.BuildingIdRobot1)
            {
                user.ConstructionData.BuildRobotWithDiscount = _buyedWithDiscount;
            }

            return false;
        }
    }
    
}
