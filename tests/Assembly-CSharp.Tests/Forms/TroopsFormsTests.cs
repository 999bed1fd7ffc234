using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.CommandCenter.MovingUnits;
using Assets.ViewModel.Base.Forms.SendTroops;
using Assets.ViewModel.Base.Forms.Radar;
using Assets.ViewModel.Base.Forms.Bank;
using Assets.ViewModel.Base.Forms.UnitInfo;
using Assets.ViewModel.Base.Forms.UnitShop;
using Assembly_CSharp.Tests.Commands.Alliances;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Json;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Common;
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
            FormSteps.TrooperInInfantry();
            // 25 troopers in the sector and no units: the stand-in's plain answer to a send
            // leaves the unit it made without troops.
            EditUser(user =>
            {
                user.Troops.Get().CountByType[(int)TroopsTypeId.InfantryUnit1] = 25;
                user.RawGameData.WorldData.Units.Clear();
            });
        }

        [Fact]
        public void TheSendTroopsFormListsTheUsersTroopsAndSendsThePicked()
        {
            var send = OpenFormBy<SendTroopsContext>(FormType.SendTroopsForm, SendTroopsForm.ToBunker);

            var cell = send.TroopsInfo.SectorTroops.TroopsGroups.Single().AttackTroopCells.Single();
            Assert.Equal((int)TroopsTypeId.InfantryUnit1, cell.Type.Value);
            Assert.Equal(25, cell.TotalCount.Value);
            Assert.Equal(0, send.AttackFilter.Value);

            // The server keeps no unit of the call (a blank one would leave the HUD's action panel
            // a moving unit with no payload): only the call is read.
            SignedInSession.SetNextAnswer("SendUnit", "null");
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
        public void UnitsOrderedInTheUnitShopFinishTrainingAndAreSent()
        {
            // Trained in a second each rather than the data's minute; until the new user's data
            // carries it ("t": {} in "cd"), the troops' training bonuses, which an order sets.
            EditStatic(data => StaticData.GetObjectType((int)TroopsTypeId.InfantryUnit1).SaleableInfo.LevelInfos[0].ConstructionSeconds = 1);
            EditUser(user => user.ConstructionData.TroopsAcceleration = new Dictionary<int, double>());
            var shop = OpenForm<UnitShopContext>(FormType.UnitShopForm, new UnitShopContext.State { TabToOpen = UnitShopContext.Tab.Cybernetic });
            var buying = OpenFormBy<UnitInfoContext>(FormType.UnitBuyingForm, shop.Infantry.Collection.Single().OnOpenCallback);
            FormSteps.Sent("Buy", () =>
            {
                buying.DefaultContext.InputSelectorValue.Set(2);
                buying.DefaultContext.OnBuyClick();
            });

            SignedInSession.StepUntil(() => AllianceCalls.ReadHere(user => user.Troops.Factory.OrdersCount) == 0, "the order to end");
            Assert.Equal(27, ReadUser(user => user.Troops.Get().CountByType[(int)TroopsTypeId.InfantryUnit1]));

            var send = OpenFormBy<SendTroopsContext>(FormType.SendTroopsForm, SendTroopsForm.ToBunker);
            Assert.Equal(27, send.TroopsInfo.SectorTroops.TroopsGroups.Single().AttackTroopCells.Single().TotalCount.Value);
            var sent = FormSteps.Sent("SendUnit", () =>
            {
                send.OnAttackCheck();
                send.OnSendTroopsClick();
            });
            Assert.Contains("\"t\":{\"t\":{\"1\":27}}", sent.Body);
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
        public void TheMapListsASentUnitOnceWhenTheServerGivesItsId()
        {
            // The map scene's view (MapSceneView) enables the map's context, which shows the
            // user's sector on the static data's grid; the start example's map scene has no such
            // view.
            StaticMapData grid = null;
            Dictionary<int, string> skins = null;
            EditStatic(data =>
            {
                grid = data.MapData;
                skins = data.DefaultSectorSkinTypes;
                data.MapData = new StaticMapData { GridStep = 10 };
                data.DefaultSectorSkinTypes = new Dictionary<int, string> { { 0, "sector" } };
            });
            EditUser(user => AppModel.UserNotes[user.Id].MapPos = user.RawGameData.MapPos = new MapPos(100, 100));
            var map = AppViewModel.SceneManager.GlobalMap;
            var enabled = SignedInSession.Run(() => map.Enabled);
            SignedInSession.Run(map.Enable);
            SignedInSession.StepFrames(1);
            var listed = SignedInSession.Run(() => map.Units.Count);
            // The unit goes out under the client's own id; the server's answer gives it its id.
            var me = SignedInSession.Run(() => AppModel.UserId);
            var payload = new TroopsPayload { Order = TroopsOrderId.Occupation, Troops = new Troops { CountByType = new Dictionary<int, long> { { (int)TroopsTypeId.InfantryUnit1, 10 } } } };
            var answer = new Unit { UnitId = 4242, OwnerUserId = me, TargetUserId = -5, TroopsPayload = payload };
            answer.MoveForward(DateTime.UtcNow, TimeSpan.FromHours(1));
            try
            {
                SignedInSession.SetNextAnswer("SendUnit", answer.ToJsonStr(false));
                var done = false;
                SignedInSession.Run(() =>
                {
                    new UnitSendCmd(me, -5, null, payload).IfOk(c => done = true).Execute();
                    // The frame after the send lists the unit under the client's id, before the
                    // answer comes.
                    UnityEngine.EngineLoop.Step();
                });
                SignedInSession.StepUntil(() => done, "the unit to be sent");
                SignedInSession.StepFrames(1);

                Assert.Equal(listed + 1, SignedInSession.Run(() => map.Units.Count));
            }
            finally
            {
                EditUser(user => user.Units.GetUnits().Where(u => u.UnitId == 4242).ToList().ForEach(user.Units.Remove));
                if (!enabled)
                {
                    SignedInSession.Run(map.Disable);
                }
                EditStatic(data =>
                {
                    data.MapData = grid;
                    data.DefaultSectorSkinTypes = skins;
                });
            }
        }

        /// <summary>
        /// The test run with a radar of level 1 in the sector, searching mines 12 fields around,
        /// and the monsters tab's filter, which the form asks the server with on opening.
        /// </summary>
        private void WithRadar(Action test)
        {
            var radarType = "{\"i\":138,\"n\":{\"c\":\"Radar\"},\"gi\":{\"li\":{\"1\":{\"u\":\"radar\"}},\"x\":2,\"y\":2},\"bi\":{\"lc\":[{\"rr\":12}]},\"si\":{\"ro\":[],\"l\":1,\"lc\":[{\"p\":{\"m\":50},\"c\":60}]}}".FromJsonStr<SceneObjectType>(false);
            var radar = "{\"i\":5002,\"t\":138,\"c\":{\"l\":1},\"gi\":{\"x\":30,\"y\":30},\"bi\":{}}".FromJsonStr<SceneObject>(false);
            StaticMonsterData monsters = null;
            EditStatic(data =>
            {
                data.SceneObjectTypes.Add(radarType);
                monsters = data.MonsterData;
                data.MonsterData = new StaticMonsterData { RadarFilterItems = new List<StaticMonsterData.RadarFileterItem> { new StaticMonsterData.RadarFileterItem { MonsterLevels = new[] { 1 } } } };
            });
            EditUser(user => user.Sector.Buildings.Add(radar));
            try
            {
                test();
            }
            finally
            {
                Dispose();
                EditUser(user =>
                {
                    user.Sector.Buildings.Remove(radar);
                    // The locations that the form's opening found with the radar, kept for its
                    // level, go with it.
                    user.Locations.UpdateRadarLocations(0, new MapOutput { LocationNotes = new List<LocationNote>(), UserNotes = new List<UserNote>() });
                });
                EditStatic(data =>
                {
                    data.SceneObjectTypes.Remove(radarType);
                    data.MonsterData = monsters;
                });
            }
        }

        [Fact]
        public void TheRadarListsTheMinesTheServerFindsWithinItsRadius()
        {
            StaticMineData mines = null;
            EditStatic(data =>
            {
                mines = data.MineData;
                data.MineData = new StaticMineData { MineTypes = new[] { new MineType { TypeId = 5, ResourceType = ResourceTypeId.Uranium } } };
            });
            try
            {
                WithRadar(() =>
                {
                    // The user stands at 100,100; the server finds a uranium mine 3 fields away and
                    // one 20 fields away, outside the radius.
                    var at = new MapPos(100, 100);
                    EditUser(user => user.RawGameData.MapPos = at);
                    var found = SignedInSession.Run(() => AppModel.ServerTime.UtcNow).ToString("o");
                    SignedInSession.SetNextAnswer("GetRadarLocations", "{\"l\":["
                        + "{\"i\":-9001,\"m\":{\"x\":" + (at.X + 3) + ",\"y\":" + at.Y + "},\"n\":{\"t\":5,\"f\":\"" + found + "\",\"l\":2}},"
                        + "{\"i\":-9002,\"m\":{\"x\":" + (at.X + 20) + ",\"y\":" + at.Y + "},\"n\":{\"t\":5,\"f\":\"" + found + "\",\"l\":2}}]}");
                    // The radar's search, which the map asks for too; the form's opening finds it
                    // kept for the radar's level.
                    Assert.True(SignedInSession.Execute(() => new GetRadarLocationsCmd()));

                    var form = OpenForm<RadarContext>(FormType.RadarForm, new RadarContext.State { TabToOpen = RadarContext.Tab.RadarMines });

                    Assert.Equal((int)RadarContext.Tab.RadarMines, form.TabIndex.Value);
                    SignedInSession.StepUntil(() => form.Mines.FoundCount.Value > 0, "the mines around");
                    Assert.Equal(-9001, form.Mines.Collection.Single().LocationId.Value);
                    Assert.False(form.Mines.NoLocations.Value);
                });
            }
            finally
            {
                EditStatic(data => data.MineData = mines);
            }
        }

        [Fact]
        public void TheMapsRadarButtonOpensTheRadarOnItsLocationsTab()
        {
            WithRadar(() =>
            {
                var form = OpenFormBy<RadarContext>(FormType.RadarForm, AppViewModel.SceneManager.GlobalMap.OnRadarButtonClick);

                Assert.Equal((int)RadarContext.Tab.RadarLocations, form.TabIndex.Value);
            });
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
