/*
 * Validates and applies a black-market purchase of either troops or a single drawing part, paid
 * for from the user's resources. Validate resolves the object type and the price and stores them
 * in fields, so PreEdit and Undo rely on Validate having run first on the same instance. PreEdit
 * grants the goods, raises the matching daily purchase counter and charges the price. Undo
 * reverses each of those steps using the same stored values. Input.Number is a troop count for
 * troops and a part index for drawings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands
{
    public class BuyBlackMarketOfferCmd : UserEditCmd<BuyBlackMarketOfferCmd.Input, BuyBlackMarketOfferCmd.Output>
    {
        /// <summary>
        /// Total charge computed in Validate: for troops it is the offer price times the count, and
        /// for drawings it is the unscaled price. PreEdit subtracts it and Undo adds it back.
        /// </summary>
        private Resources _price;
        /// <summary>
        /// Object type resolved from Input.TypeId in Validate; whether it has TroopsInfo or
        /// DrawingInfo selects the branch in PreEdit and Undo.
        /// </summary>
        private SceneObjectType _type;

        /// <summary>
        /// Number is the troop count or, for drawings, the part index, which must be below
        /// PartsCount.
        /// </summary>
        public BuyBlackMarketOfferCmd(int typeId, int number)
        {
            EventCategory = EventCategory.Shop;
            Init("BlackMarket.Buy", new Input { TypeId = typeId, Number = number });
        }

        protected override void Validate(UserReadContext user, Input input)
        {
            StaticBlackMarketData blackMarket = StaticData.Current.BlackMarketData;

            _type = StaticData.GetObjectType(input.TypeId);

            _price = user.Shop.GetBlackMarketPrice(input.TypeId, null);
            if (_type.TroopsInfo != null)
            {
                // Troop prices are scaled by the count before the resources check, e.g. a price of
                // 10 for 5 troops becomes 50.
                _price.Scale(input.Number);
            }

            if (!user.Resources.IsEnough(_price))
            {
                throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enought resources");
            }

            // Troops without SupportParameters are handled as regular troops and those with them
            // as strategy troops. Each kind has its own level requirement and daily counter, and
            // regular missiles must also meet MissilesMinimalUserLevel.
            if (_type.TroopsInfo != null)
            {
                if (_type.TroopsInfo.SupportParameters == null && user.Experience.Level < blackMarket.TroopsMinimalUserLevel)
                {
                    throw new ClientLogicException(ErrorCode.Kit_WrongUserLevel, "Too low user level to buy offer");
                }

                if (_type.TroopsInfo.SupportParameters == null &&
                    _type.TroopsInfo.GroupId == TroopsGroupId.Missile &&
                    user.Experience.Level < blackMarket.MissilesMinimalUserLevel)
                {
                    throw new ClientLogicException(ErrorCode.Kit_WrongUserLevel, "Too low user level to buy offer");
                }

                if (_type.TroopsInfo.SupportParameters != null && user.Experience.Level < blackMarket.StrategyTroopsMinimalUserLevel)
                {
                    throw new ClientLogicException(ErrorCode.Kit_WrongUserLevel, "Too low user level to buy offer");
                }

                // The limit counts as reached when the counter equals it, e.g. with a limit of 3
                // the fourth purchase of the day is refused.
                if (_type.TroopsInfo.SupportParameters == null &&
                    user.BlackMarket.TroopsPurchasesCount >= blackMarket.TroopsPurchasesDailyLimit)
                {
                    throw new ClientLogicException(ErrorCode.BlackMarket_TroopsPurchaseDailyLimitReached, "Daily limit of purchased troops is reached") { MessageKeyParams = new Dictionary<string, string>() {{ "{0}", blackMarket.TroopsPurchasesDailyLimit.ToString(CultureInfo.InvariantCulture) }} };
                }

                if (_type.TroopsInfo.SupportParameters != null &&
                    user.BlackMarket.StrategyTroopsPurchasesCount >= blackMarket.StrategyTroopsPurchasesDailyLimit)
                {
                    throw new ClientLogicException(ErrorCode.BlackMarket_StrategyTroopsPurchaseDailyLimitReached, "Daily limit of purchased strategy troops is reached");
                }

                // SingleOrDefault also throws if the type is listed more than once in TroopTypes.
                BlackMarketTroopsType blackMarketTroopsType =
                    blackMarket.TroopTypes.SingleOrDefault(type => (int)type.TroopsTypeId == _type.Id);
                if (blackMarketTroopsType == null)
                {
                    throw new ClientLogicException(ErrorCode.Generic_InvalidObjectType, "Invalid troops type");
                }

                // Both bounds are inclusive: with MinCount 1 and MaxCount 10, counts 1 through 10
                // pass.
                if (input.Number > blackMarketTroopsType.MaxCount || input.Number < blackMarketTroopsType.MinCount)
                {
                    throw new ClientLogicException(ErrorCode.Generic_TroopsWrongCount, "Invalid troops count set");
                }
            }
            else if (_type.DrawingInfo != null)
            {
                // A price that contains black crystals marks a full-price purchase. It skips the
                // level and daily-limit checks and is not counted toward the drawings limit in
                // BuyDrawingOffer.
                bool fullPriceChargePayment = _price != null && _price.BlackCrystals > 0;
                if (!fullPriceChargePayment && user.Experience.Level < blackMarket.DrawingsMinimalUserLevel)
                {
                    throw new ClientLogicException(ErrorCode.Kit_WrongUserLevel, "Too low user level to buy offer");
                }

                if (!fullPriceChargePayment && user.BlackMarket.DrawingsPurchasesCount >= blackMarket.DrawingsPurchasesDailyLimit)
                {
                    throw new ClientLogicException(ErrorCode.BlackMarket_DrawingPurchaseDailyLimitReached, "Daily limit of purchased drawings is reached");
                }

                // The technology id is taken as the drawing type id less 100. It is the key for
                // the price table, the learned technologies and the nearest-unlearned list.
                int techTypeId = _type.Id - 100;
                int _;
                // With the SellNearestNeededDrawings feature off, the technology must have an
                // entry in PriceByTechnologyId; with the feature on, this lookup is skipped.
                if (!AppModel.Settings.Features.BlackMarket.SellNearestNeededDrawings &&
                    !blackMarket.PriceByTechnologyId.TryGetValue(techTypeId, out _))
                {
                    throw new ClientLogicException(ErrorCode.Generic_InvalidObjectType, "Invalid drawing type");
                }

                if (AppModel.Settings.Features.BlackMarket.SellNearestNeededDrawings)
                {
                    // With the feature on, a normal purchase must target one of the nearest
                    // unlearned technologies that have drawings, while a full-price purchase may
                    // target any technology.
                    if (!fullPriceChargePayment &&
                        user.Technologies.GetNearestUnlearnedTechnologiesWithDrawings().All(type => type.Id != techTypeId))
                    {
                        throw new ClientLogicException(ErrorCode.BlackMarket_TechnologyShouldBeNearestToLearn, "Technology should be nearest to learn");
                    }
                }
                else
                {
                    // With the feature off, a drawing is accepted for a technology the user
                    // already has or for one of the nearest unlearned ones.
                    var technology = user.Technologies[techTypeId];
                    if (technology == null &&
                        user.Technologies.GetNearestUnlearnedTechnologiesWithDrawings()
                            .All(type => type.Id != techTypeId))
                    {
                        throw new ClientLogicException(ErrorCode.BlackMarket_TechnologyShouldBeLearnedOrBeNearestToLearn, "Technology should be learned or be nearest to learn");
                    }
                }

                // Valid part indices are below PartsCount, e.g. 0 to 3 for a four-part drawing.
                if (input.Number >= _type.DrawingInfo.PartsCount)
                {
                    throw new ClientLogicException(ErrorCode.Drawing_PartNotFound, "Wrong part number");
                }

                // Only full-price purchases refuse a part the user already owns.
                if (fullPriceChargePayment &&
                    user.Drawings.HasDrawingPart(new DrawingPart { TypeId = _type.Id, Part = input.Number }))
                {
                    throw new ClientLogicException(ErrorCode.BlackMarket_DrawingPartAlreadyPurchased, "Drawing part is already purchased");
                }
            }
            else
            {
                throw new ClientLogicException("Can buy only troops or drawings");
            }
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            if (_type.TroopsInfo != null)
            {
                BuyTroopsOffer(user, input.Number);
            }
            else if (_type.DrawingInfo != null)
            {
                BuyDrawingOffer(user, input.Number);
            }

            // The stored price is charged after the goods are granted, and Undo adds the same
            // value back.
            user.Resources.Substract(_price);
            user.Buying.Update(true, false, true);
        }

        protected override void Edit(UserEditContext user, Input input, Output output)
        {
            Notify(user, input);
        }

        protected override void EditOnFullUserRefresh(UserEditContext user, Input input, Output output)
        {
            Notify(user, input);
        }

        protected override bool Undo(UserEditContext user, Input input)
        {
            if (_type.TroopsInfo != null)
            {
                UndoBuyTroopsOffer(user, input.Number);
            }
            else if (_type.DrawingInfo != null)
            {
                UndoBuyDrawingOffer(user, input.Number);
            }

            user.Resources.Add(_price);
            user.Buying.Update(true, false, true);

            return false;
        }

        private void Notify(UserEditContext user, Input input)
        {
        }

        /// <summary>
        /// Adds the bought part. It counts toward the drawings daily limit only when no black
        /// crystals were charged, matching the fullPriceChargePayment exemption in Validate.
        /// </summary>
        private void BuyDrawingOffer(UserEditContext user, int partNum)
        {
            DrawingPart drawingPart = new DrawingPart { TypeId = _type.Id, Part = partNum };
            user.Drawings.AddDrawingPart(drawingPart);
            // A black-crystal amount within 0.0001 of zero is treated as none.
            if (Math.Abs(_price.BlackCrystals) <= 0.0001)
            {
                user.BlackMarket.DrawingsPurchasesCount++;
            }
        }

        /// <summary>
        /// Reverses BuyDrawingOffer with the same part and the same black-crystal test, so the
        /// counter is lowered only when it was raised.
        /// </summary>
        private void UndoBuyDrawingOffer(UserEditContext user, int partNum)
        {
            DrawingPart drawingPart = new DrawingPart { TypeId = _type.Id, Part = partNum };
            user.Drawings.RemoveDrawingPart(drawingPart);
            if (Math.Abs(_price.BlackCrystals) <= 0.0001)
            {
                user.BlackMarket.DrawingsPurchasesCount--;
            }
        }

        /// <summary>
        /// Wraps the count in a new Troops set and adds it to the user's army. Strategy troops
        /// raise only their own counter, while regular troops raise the troops counter and are also
        /// recorded in the built-troops stats.
        /// </summary>
        private void BuyTroopsOffer(UserEditContext user, int count)
        {
            Troops.Troops troops = new Troops.Troops();
            troops.AddTroops(_type.Id, count);
            user.Troops.AddTroops(troops);

            if (_type.TroopsInfo.SupportParameters != null)
            {
                user.BlackMarket.StrategyTroopsPurchasesCount++;
            }
            else
            {
                user.BlackMarket.TroopsPurchasesCount++;
                user.Stats.TroopsBuilt(troops);
            }
        }

        /// <summary>
        /// Mirror of BuyTroopsOffer: removes the same count and reverses whichever counter and
        /// stats entry that branch changed.
        /// </summary>
        private void UndoBuyTroopsOffer(UserEditContext user, int count)
        {
            Troops.Troops troops = new Troops.Troops();
            troops.AddTroops(_type.Id, count);
            user.Troops.RemoveTroops(troops);

            if (_type.TroopsInfo.SupportParameters != null)
            {
                user.BlackMarket.StrategyTroopsPurchasesCount--;
            }
            else
            {
                user.BlackMarket.TroopsPurchasesCount--;
                user.Stats.TroopsBuiltCanceled(troops);
            }
        }

        public class Input
        {
            [JsonAttribute("i")]
            public int TypeId;
            [JsonAttribute("n")]
            public int Number;
            [JsonAttribute("x")]
            public int? XPos;
            [JsonAttribute("y")]
            public int? YPos;
            [JsonAttribute("m")]
            public bool? Mirorred;
            [JsonAttribute("s")]
            public int? SlotId;

        }

        public class Output
        {
            [JsonAttribute("i")]
            public long? SceneObjectId;
        }
    }
}
