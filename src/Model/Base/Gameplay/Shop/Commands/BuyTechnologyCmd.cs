/*
 * Starts research of a technology's next level. The constructor checks that the object is a
 * technology and builds the Input. Validate makes sure the required construction items are held.
 * PreEdit computes the price, uses up a required drawing, starts the construction period, and
 * charges resources and items. Edit copies the id and times from the Output and refunds any price
 * difference, while Undo reverses PreEdit using the price, items and drawing it recorded. Finish
 * notifications are scheduled only for non-instant buys.
 */
namespace Assets.Model.Base.Gameplay.Shop.Commands
{
    using System;
    using System.Collections.Generic;
    using Base.Common.Errors;
    using Base.Common.Misc;
    using Base.Gameplay.Common;
    using Base.Gameplay.Common.SceneObjects;
    using Base.Gameplay.Common.SceneObjects.Info;
    using Base.Gameplay.Common.SceneObjectTypes;
    using Base.Gameplay.Items.Data;

    public class BuyTechnologyCmd : BuyCmd
    {
        /// <summary>
        /// Price of the missing resources, added to the charge in PreEdit; it is an empty Resources
        /// when none is given.
        /// </summary>
        private Resources _resourcesPrice;
        private Resources _price;
        private List<ItemObject> _itemsPrice;

        /// <summary>
        /// Remembers the drawing used up in PreEdit, so Undo can find the same drawing in the user
        /// context and restore it.
        /// </summary>
        private readonly SceneObjectFinder _drawingFinder = new SceneObjectFinder();

        public BuyTechnologyCmd(
            SceneObject sceneObject,
            Resources missingResources = null,
            Resources resourcesPrice = null,
            bool isInstantBuy = false
        )
        {
            Setup(sceneObject, missingResources, resourcesPrice, isInstantBuy);
        }

        protected override void Validate(UserReadContext user, Input input)
        {
            base.Validate(user, input);
            SceneObject objToBuy = input.SceneObject;
            // Items are priced for the next level; a null list means none are needed.
            _itemsPrice = user.Shop.GetConstructionItemsPrice(objToBuy.Type, objToBuy.NextLevel);
            if (_itemsPrice != null)
                foreach (ItemObject item in _itemsPrice)
                    if (user.Items.GetItemsCount(item.Id) < item.Count)
                        throw new ClientLogicException(
                            ErrorCode.Generic_NotEnoughResources,
                            "Not enough construction items"
                        );
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            SceneObject sceneObject = input.SceneObject;

            // Level 0 means the technology is not owned yet, so buying the first level also adds
            // it to the user's technologies.
            int nextLvl = sceneObject.Level + 1;
            if (nextLvl == 1)
            {
                user.Technologies.Add(sceneObject);
            }

            _price = input.IsInstantBuy ? user.Shop.GetInstantPrice(sceneObject.Type, nextLvl) : user.Shop.GetPrice(sceneObject.Type, nextLvl);
            // With missing resources, the price becomes a clone minus what is missing plus
            // _resourcesPrice, the price of the missing resources.
            _price = input.MissingResources != null
                         ? _price.Clone().Substract(input.MissingResources).Add(_resourcesPrice)
                         : _price;

            // For example, a price of 100 with 30 missing and a _resourcesPrice of 5 in another
            // resource leaves 70 plus those 5 to check and charge.
            if (!user.Resources.IsEnough(_price))
            {
                throw new ClientLogicException(
                    ErrorCode.Generic_NotEnoughResources,
                    "Not enought money"
                );
            }

            // GetDrawing throws when a required drawing is missing or not collected; a null result
            // means no drawing is used.
            SceneObject drawing = GetDrawing(user, sceneObject);
            if (drawing != null)
            {
                drawing.DrawingInfo.Utilize();
                _drawingFinder.SetObject(drawing);
            }

            // Objects new to the user may have no ConstructionInfo yet, and the lines below write
            // into it.
            if (sceneObject.ConstructionInfo == null)
            {
                sceneObject.ConstructionInfo = new ConstructionObjInfo();
            }

            user.ConstructionData.SetConstructionPeriod( sceneObject , user.Normalization.Time , 0 , input.IsInstantBuy );
            sceneObject.ConstructionInfo.Constructable.OnConstructionStarted.Enqueue();

            // Charges come after the checks above, so a failed check leaves resources and items
            // untouched.
            user.Resources.Substract(_price);
            if (_itemsPrice != null)
                user.Items.RemoveItems(_itemsPrice);
            user.Workers.Update();
            user.Buying.Update(true, true , true );
            user.Technologies.OnChanged.Enqueue(sceneObject);
        }

        protected override void Edit(UserEditContext user, Input input, Output output)
        {
            SceneObject so = input.SceneObject;
            so.Id = output.Id;
            // The object takes its id and its start and finish times from the Output.
            so.ConstructionInfo.ConstructionStartTime = output.Time;
            so.ConstructionInfo.ConstructionFinishTime = output.FinishTime;

            // For example, 100 charged locally and 90 reported adds 10 back.
            if (_price.NotEquals(output.Price))
            {
                user.Resources.Add(_price.Substract(output.Price));
            }

            if(!input.IsInstantBuy) 
                ScheduleFinishNotification(input, output, false);
        }

        /// <summary>
        /// After a full user refresh, only the finish notification is scheduled again, and it is
        /// still skipped for instant buys.
        /// </summary>
        protected override void EditOnFullUserRefresh(UserEditContext user, Input input, Output output)
        {
            if(!input.IsInstantBuy)
                ScheduleFinishNotification(input, output, false);
        }

        /// <summary>
        /// Mirrors PreEdit in reverse: a first-level technology is removed again, its times are
        /// cleared, the drawing is restored, and the price and items are returned.
        /// </summary>
        protected override bool Undo(UserEditContext user, Input input)
        {
            SceneObject sceneObject = input.SceneObject;
            int nextLvl = sceneObject.Level + 1;
            if (nextLvl == 1)
            {
                user.Technologies.Remove(sceneObject);
            }

            sceneObject.ConstructionInfo.ConstructionStartTime = null;
            sceneObject.ConstructionInfo.ConstructionFinishTime = null;
            sceneObject.ConstructionInfo.Constructable.OnConstructionFinished.Enqueue();

            SceneObject drawing = _drawingFinder.GetCorrespondingObject(user);
            if (drawing != null)
            {
                drawing.DrawingInfo.UndoUtilize();
            }

            user.Resources.Add(_price);
            if (_itemsPrice != null)
                user.Items.AddItems(_itemsPrice);
            user.Workers.Update();
            user.Buying.Update(true, true, true);
            user.Technologies.OnChanged.Enqueue(sceneObject);
            return false;
        }

        private void Setup(
            SceneObject sceneObject,
            Resources missingResources = null,
            Resources resourcesPrice = null,
            bool isInstantBuy = false
        )
        {
            // Set before the technology check, so _resourcesPrice is never null when PreEdit adds
            // it.
            _resourcesPrice = resourcesPrice ?? new Resources();
            if (!sceneObject.IsTechnology)
            {
                throw new ArgumentException("!IsTechnology");
            }

            Init("Buy", new Input { SceneObject = sceneObject, MissingResources = missingResources, IsInstantBuy = isInstantBuy });
        }

        private static SceneObject GetDrawing(UserReadContext user, SceneObject technology)
        {
            // Only the first research of a technology, at level 0, needs a drawing.
            if (technology.Level != 0)
            {
                return null;
            }

            // A null drawing type means this technology needs no drawing.
            SceneObjectType drawingType = user.Shop.GetRequiredDrawingType(technology.Type);
            if (drawingType == null)
            {
                return null;
            }

            SceneObject drawing = user.Drawings.GetDrawing(drawingType.Id);
            if (drawing == null)
            {
                throw new ClientLogicException(ErrorCode.Drawing_NotFound, "Could not find required drawing");
            }

            if (!drawing.DrawingInfo.IsCollected)
            {
                throw new ClientLogicException(ErrorCode.Drawing_NotCollected, "Drawing is not collected");
            }

            return drawing;
        }
    }
}
