/*
 * Cancels a building or research in progress within a minute of its start and pays back part of
 * its price. Validate checks the type and the timing. PreEdit saves and clears the construction
 * times, undoes a first-level placement or returns drawing parts, raises change events and adds
 * the compensation. Edit squares the compensation with the Output, adds any returned items and
 * cancels the local notification. Undo restores the saved state and takes the compensation back.
 */
namespace Assets.Model.Base.Gameplay.Shop.Commands
{
    using System;
    using System.Collections.Generic;
    using Base.Common.Analytics;
    using Base.Common.Errors;
    using Base.Gameplay.Common;
    using Base.Gameplay.Common.SceneObjects;
    using Base.Gameplay.Common.SceneObjectTypes;
    using Base.Gameplay.Items.Data;
    using Base.Gameplay.Static;
    using Base.Gameplay.Technologies;
    using Base.Network.GameServer;
    using Json;

    public class CancelBuyCmd : UserEditCmd<CancelBuyCmd.Input, CancelBuyCmd.Output>
    {
        public class Input
        {
            [Json("t")]
            public int TypeId;

            [Json("i")]
            public long ObjectId;
        }

        public class Output
        {
            [Json("c")]
            public Resources Compensation;

            [Json("b")]
            public int ConstructionBlocks;

            [Json("i")]
            public List<ItemObject> CompensationItems;
        }

        /// <summary>
        /// The object being cancelled; the Input carries only its type id and id.
        /// </summary>
        private SceneObject _sceneObject;
        private Resources _compensation;
        /// <summary>
        /// Construction times saved by PreEdit so that Undo can restore them.
        /// </summary>
        private DateTime? _startTime;
        private DateTime? _finishTime;

        public CancelBuyCmd(SceneObject sceneObj)
        {
            InitWrapper(sceneObj);
        }

        /// <summary>
        /// Sets the Shop category and keeps the object, since Validate and PreEdit read it directly
        /// rather than from the Input.
        /// </summary>
        protected void InitWrapper(SceneObject so)
        {
            EventCategory = EventCategory.Shop;
            _sceneObject = so;
            Init("CancelBuy", new Input { TypeId = so.TypeId, ObjectId = so.Id });
        }

        protected override void Validate(UserReadContext user, Input input)
        {
            SceneObjectType sot = _sceneObject.Type;
            if (sot == null)
            {
                throw new ClientLogicException(ErrorCode.Generic_ObjectTypeNotFound, "Object type not found");
            }

            // Only buildings and technologies can be cancelled.
            if (sot.BuildingInfo == null && sot.TechnologyInfo == null)
            {
                throw new ClientLogicException(ErrorCode.Generic_ObjectTypeMismatch, "Invalid object type");
            }

            if (sot.BuildingInfo != null && sot.BuildingInfo.CancelIsNotAllowed)
            {
                throw new ClientLogicException(ErrorCode.Cancel_CancelIsNotAllowed, "Cancel is not allowed");
            }

            if (_sceneObject == null)
            {
                throw new ClientLogicException(ErrorCode.Generic_ObjectNotFound, "Object not found");
            }

            if (!_sceneObject.InProgress)
            {
                throw new ClientLogicException(ErrorCode.Cancel_ObjectNotFoundOrNotConstructing, "Object not found or not constructing");
            }

            // Minutes since the start, by server time; 0.5 minutes passes, while 1 minute or more
            // is rejected.
            double timeSinceConstructionStarted = ( AppModel.ServerTime.UtcNow - _sceneObject.ConstructionInfo.ConstructionStartTime.Value ).TotalMinutes;

            if ( timeSinceConstructionStarted >= 1 )
            {
                throw new ClientLogicException(ErrorCode.Cancel_CancellationPeriodIsOver, "Cancellation period is over");
            }
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            _startTime = _sceneObject.ConstructionInfo.ConstructionStartTime;
            _finishTime = _sceneObject.ConstructionInfo.ConstructionFinishTime;
            _sceneObject.ConstructionInfo.ConstructionStartTime = null;
            _sceneObject.ConstructionInfo.ConstructionFinishTime = null;
            _sceneObject.ConstructionInfo.Constructable.OnConstructionFinished.Enqueue();

            // At level 0 the object is a first purchase, so cancelling removes it instead of just
            // stopping an upgrade. A building leaves the sector, and a technology gets back every
            // part of the drawing type found at TypeId plus 100, if that type exists.
            if (_sceneObject.Level == 0)
            {
                if (_sceneObject.Type.BuildingInfo != null)
                {
                    user.Sector.RemoveSceneObject(_sceneObject);
                }
                else
                {
                    SceneObjectType technologyDrawingType = StaticData.GetObjectType(_sceneObject.TypeId + 100);
                    if (technologyDrawingType != null)
                    {
                        for (int i = 0; i < technologyDrawingType.DrawingInfo.PartsCount; i++)
                        {
                            user.Drawings.AddDrawingPart(new DrawingPart { Part = i, TypeId = technologyDrawingType.Id });
                        }
                    }
                }
            }

            // Technologies raise their change event; everything else raises the sector's
            // building-finished event.
            if (_sceneObject.Type.TechnologyInfo != null)
            {
                user.Technologies.OnChanged.Enqueue(_sceneObject);
            }
            else
            {
                user.Sector.OnBuildingFinished.Enqueue(_sceneObject);
            }

            // Compensation is 80 percent of the next-level price: a price of 1000 pays back 800.
            _compensation = user.Shop.GetPrice(_sceneObject.Type, _sceneObject.Level + 1).Clone();
            _compensation.Scale(0.8);
            user.Resources.Add(_compensation);
            user.Workers.Update();
            user.Buying.Update(true, true, true);
        }

        protected override void Edit(UserEditContext user, Input input, Output output)
        {
            // Adds the reported compensation minus the local one: 800 local and 850 reported adds
            // 50 more.
            if (_compensation.NotEquals(output.Compensation))
            {
                user.Resources.Add(output.Compensation.Substract(_compensation));
            }

            // Items come back only through the Output; PreEdit returns no items.
            if (output.CompensationItems != null)
            {
                user.Items.AddItems(output.CompensationItems);
            }

            // Buildings and technologies each have their own notification to cancel, keyed by the
            // object's id cast to int.
            if (_sceneObject.IsBuilding)
            {
                AppModel.LocalNotifications.CancelBuilding((int)_sceneObject.Id);
            }

            if (_sceneObject.IsTechnology)
            {
                AppModel.LocalNotifications.CancelResearch((int)_sceneObject.Id);
            }
        }

        /// <summary>
        /// Reverses PreEdit in order: restores the saved times, puts a first-level building back on
        /// the sector or removes the drawing parts again, and takes the compensation back.
        /// </summary>
        protected override bool Undo(UserEditContext user, Input input)
        {
            _sceneObject.ConstructionInfo.ConstructionStartTime = _startTime;
            _sceneObject.ConstructionInfo.ConstructionFinishTime = _finishTime;
            _sceneObject.ConstructionInfo.Constructable.OnConstructionStarted.Enqueue();

            if (_sceneObject.Level == 0)
            {
                if (_sceneObject.Type.BuildingInfo != null)
                {
                    user.Sector.PlaceObject(_sceneObject);
                }
                else
                {
                    SceneObjectType technologyDrawingType = StaticData.GetObjectType(_sceneObject.TypeId + 100);
                    if (technologyDrawingType != null)
                    {
                        for (int i = 0; i < technologyDrawingType.DrawingInfo.PartsCount; i++)
                        {
                            user.Drawings.RemoveDrawingPart(new DrawingPart { Part = i, TypeId = technologyDrawingType.Id });
                        }
                    }
                }
            }

            user.Resources.Substract(_compensation);
            user.Workers.Update();
            user.Buying.Update(true, true, true);
            return false;
        }
    }
}
