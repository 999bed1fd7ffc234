using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.CommandCenter.MovingUnits;
using Assets.ViewModel.Base.Forms.SendTroops;
using Assets.ViewModel.Base.Forms.Radar;
using Assets.ViewModel.Base.Forms.Bank;
using Assets.Model.Base.Gameplay.Payments;
using Json;
using Assets.Views.Base.Forms;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// Sending and moving troops, the radar and the bank.
    /// </summary>
    public class TroopsFormsTests : FormJobs
    {
        public TroopsFormsTests()
        {
            // The troop forms list only the groups OwnArmy, Robots, OwnEquipment, Gear and
            // AbandonedArmy, while the stand-in's units are of the unit shop's groups (the
            // trooper of Human): the trooper is put in the own army group for these forms.
            EditStatic(data => StaticData.GetObjectType((int)TroopsTypeId.InfantryUnit1).TroopsInfo.GroupId = TroopsGroupId.OwnArmy);
            EditUser(user => user.Troops.Get().CountByType[(int)TroopsTypeId.InfantryUnit1] = 25);
        }

        [Fact]
        public void TheSendTroopsFormListsTheUsersTroopsAndSendsThePicked()
        {
            var send = OpenFormBy<SendTroopsContext>(FormType.SendTroopsForm, SendTroopsForm.ToBunker);

            var cell = send.TroopsInfo.SectorTroops.TroopsGroups.Single().AttackTroopCells.Single();
            Assert.Equal((int)TroopsTypeId.InfantryUnit1, cell.Type.Value);
            Assert.Equal(25, cell.TotalCount.Value);
            Assert.Equal(0, send.AttackFilter.Value);

            var before = SignedInSession.LastCall("SendUnit");
            SignedInSession.Run(() =>
            {
                send.OnAttackCheck();
                send.OnSendTroopsClick();
            });
            SignedInSession.StepUntil(() => SignedInSession.LastCall("SendUnit") != before, "the troops to be sent");

            Assert.Contains("\"ti\":{\"o\":" + (int)TroopsOrderId.Bunker + ",\"t\":{\"t\":{\"1\":25}}", SignedInSession.LastCall("SendUnit").Body);
        }

        [Fact]
        public void TheMovingTroopsFormShowsTheUnitsTroopsOnTheWay()
        {
            long unitId = 0;
            EditUser(user =>
            {
                var unit = user.Units.CreateUnit(user.Id, -5);
                unit.TroopsPayload = new TroopsPayload { Order = TroopsOrderId.Robbery, Troops = new Troops { CountByType = new Dictionary<int, long> { { (int)TroopsTypeId.InfantryUnit1, 10 } } } };
                unit.MoveForward(AppModel.ServerTime.UtcNow, TimeSpan.FromHours(1));
                user.Units.Add(unit);
                unitId = unit.UnitId;
            });

            var moving = OpenForm<MovingTroopsContext>(FormType.MovingTroopsForm, new MovingTroopsContext.State
            {
                OwnerId = SignedInSession.Run(() => AppModel.UserId),
                TargetId = -5,
                UnitId = unitId,
                OrderId = TroopsOrderId.Robbery,
            });

            var cell = moving.Troops.TroopsGroups.Single().AttackTroopCells.Single();
            Assert.Equal(10, cell.TotalCount.Value);
            Assert.InRange(moving.MoveProgress.LeftSeconds.Value, 3500, 3600);
        }

        [Fact]
        public void TheRadarListsTheMinesTheServerFindsWithinItsRadius()
        {
            // The user's radar of level 1 searches mines 10 fields around its sector at 100,100;
            // the server finds a uranium mine 3 fields away and one 20 fields away, outside the
            // radius.
            var found = SignedInSession.Run(() => AppModel.ServerTime.UtcNow).ToString("o");
            SignedInSession.SetNextAnswer("GetRadarLocations", "{\"l\":["
                + "{\"i\":-9001,\"m\":{\"x\":103,\"y\":100},\"n\":{\"t\":1,\"f\":\"" + found + "\",\"l\":2}},"
                + "{\"i\":-9002,\"m\":{\"x\":120,\"y\":100},\"n\":{\"t\":1,\"f\":\"" + found + "\",\"l\":2}}]}");

            var form = OpenForm<RadarContext>(FormType.RadarForm, new RadarContext.State { TabToOpen = RadarContext.Tab.RadarMines });

            Assert.Equal((int)RadarContext.Tab.RadarMines, form.TabIndex.Value);
            SignedInSession.StepUntil(() => form.Mines.FoundCount.Value > 0, "the mines around");
            Assert.Equal(-9001, form.Mines.Collection.Single().LocationId.Value);
            Assert.False(form.Mines.NoLocations.Value);
        }

        [Fact]
        public void TheBankListsTheStoresVisibleProductsByWeightWithTheirTitlesAndPrices()
        {
            List<IapProduct> products = null;
            Dictionary<string, string> titles = null;
            SignedInSession.Run(() =>
            {
                products = AppModel.Payments.Products;
                AppModel.Payments.Products = new List<IapProduct>
                {
                    "{'i':'pack.1','g':100,'a':4.99,'p':1,'.w':2}".Replace('\'', '"').FromJsonStr<IapProduct>(false),
                    "{'i':'pack.2','g':500,'a':9.99,'p':2,'.w':1}".Replace('\'', '"').FromJsonStr<IapProduct>(false),
                    "{'i':'pack.3','g':900,'a':19.99,'p':3,'.w':0,'h':true}".Replace('\'', '"').FromJsonStr<IapProduct>(false)
                };
            });
            EditStatic(data =>
            {
                titles = data.IapTitles;
                data.IapTitles = new Dictionary<string, string> { { "pack.1", "Handful" }, { "pack.2", "Chest" }, { "pack.3", "Vault" } };
            });
            try
            {
                var bank = OpenForm<BankContext>(FormType.BankFormTDR);

                Assert.Equal(new[] { "Chest", "Handful" }, bank.SimpleOffers.Select(offer => offer.OfferTitle.Value));
                var chest = bank.SimpleOffers.First();
                Assert.Equal(500, chest.Amount.Value);
                Assert.Equal("9.99 USD", chest.Price.Value);
                Assert.Equal(1, chest.Tier.Value);
            }
            finally
            {
                Dispose();
                SignedInSession.Run(() => AppModel.Payments.Products = products);
                EditStatic(data => data.IapTitles = titles);
            }
        }
    }
}
