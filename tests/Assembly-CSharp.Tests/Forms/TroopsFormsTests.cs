/*
 * Tests the troop forms against the signed-in session. It covers sending troops and units bought
 * in the shop, the moving troops form, the command center, the map's unit list, the radar and the
 * bank. The constructor runs before every test and resets the user to 25 troopers, no hounds or
 * wolves and no units. Tests that change payments, static titles, radar locations or the map's
 * state put them back in finally blocks. Where the cleanup would affect an open form, they dispose
 * the forms first.
 */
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
using Assets.ViewModel.Base.Forms.CommandCenter;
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
        /// <summary>
        /// xUnit builds a new instance for each test, so this edit runs before every test in the
        /// class.
        /// </summary>
        public TroopsFormsTests()
        {
            // 25 troopers in the sector, no hounds or wolves, and no units: the stand-in's plain
            // answer to a send leaves the unit it made without troops.
            EditUser(user =>
            {
                user.Troops.Get().CountByType[(int)TroopsTypeId.InfantryUnit1] = 25;
                // Removing the keys, not setting them to zero, keeps hound and wolf cells out of
                // the send form when a test has not asked for them.
                user.Troops.Get().CountByType.Remove(9200);
                user.Troops.Get().CountByType.Remove(9201);
                user.RawGameData.WorldData.Units.Clear();
            });
        }

        [Fact]
        public void TheSendTroopsFormListsTheUsersTroopsAndSendsThePicked()
        {
            // Three hounds (9200) and two wolves (9201) beside the troopers, in their group.
            EditUser(user =>
            {
                user.Troops.Get().CountByType[9200] = 3;
                user.Troops.Get().CountByType[9201] = 2;
            });
            // SendTroopsForm.ToBunker is passed as the action that opens the form, the way the
            // bunker's button would.
            var send = OpenFormBy<SendTroopsContext>(FormType.SendTroopsForm, SendTroopsForm.ToBunker);

            var cells = send.TroopsInfo.SectorTroops.TroopsGroups.Single().AttackTroopCells;
            // Each cell shows a type with the full count the user holds, and the three are listed
            // in type id order.
            Assert.Equal(new[] { "1x25", "9200x3", "9201x2" }, cells.Select(c => c.Type.Value + "x" + c.TotalCount.Value));
            // No attack filter is on until OnAttackCheck is called below.
            Assert.Equal(0, send.AttackFilter.Value);

            // The server keeps no unit of the call (a blank one would leave the HUD's action panel
            // a moving unit with no payload): only the call is read.
            SignedInSession.SetNextAnswer("SendUnit", "null");
            // The last SendUnit call is kept, so the wait below can tell this test's call from one
            // left by an earlier test.
            var before = SignedInSession.LastCall("SendUnit");
            SignedInSession.Run(() =>
            {
                send.OnAttackCheck();
                send.OnSendTroopsClick();
            });
            SignedInSession.StepUntil(() => SignedInSession.LastCall("SendUnit") != before, "the troops to be sent");

            // The body must carry the bunker order and all three types at their full counts, which
            // OnAttackCheck picked.
            Assert.Contains("\"ti\":{\"o\":" + (int)TroopsOrderId.Bunker + ",\"t\":{\"t\":{\"1\":25,\"9200\":3,\"9201\":2}}", SignedInSession.LastCall("SendUnit").Body);
        }

        [Fact]
        public void UnitsOrderedInTheUnitShopFinishTrainingAndAreSent()
        {
            var shop = OpenForm<UnitShopContext>(FormType.UnitShopForm, new UnitShopContext.State { TabToOpen = UnitShopContext.Tab.Cybernetic });
            var buying = OpenFormBy<UnitInfoContext>(FormType.UnitBuyingForm, shop.Infantry.Collection.First().OnOpenCallback);
            // Sent runs the action and returns the Buy call it made; two troopers are ordered.
            FormSteps.Sent("Buy", () =>
            {
                buying.DefaultContext.InputSelectorValue.Set(2);
                buying.DefaultContext.OnBuyClick();
            });

            // The order count reaching zero marks the end of training. With 25 troopers at the
            // start, the two bought make 27.
            SignedInSession.StepUntil(() => AllianceCalls.ReadHere(user => user.Troops.Factory.OrdersCount) == 0, "the order to end");
            Assert.Equal(27, ReadUser(user => user.Troops.Get().CountByType[(int)TroopsTypeId.InfantryUnit1]));

            var send = OpenFormBy<SendTroopsContext>(FormType.SendTroopsForm, SendTroopsForm.ToBunker);
            // Single() holds because the constructor left troopers as the only type.
            Assert.Equal(27, send.TroopsInfo.SectorTroops.TroopsGroups.Single().AttackTroopCells.Single().TotalCount.Value);
            var sent = FormSteps.Sent("SendUnit", () =>
            {
                send.OnAttackCheck();
                send.OnSendTroopsClick();
            });
            // The sent body carries all 27, the bought ones included.
            Assert.Contains("\"t\":{\"t\":{\"1\":27}}", sent.Body);
        }

        [Fact]
        public void TheMovingTroopsFormShowsTheUnitsTroopsOnTheWay()
        {
            // Set inside EditUser, so it holds the unit's id once the edit has run.
            long unitId = 0;
            EditUser(user =>
            {
                // -5 is the target's id, the same TargetId the form's state names below.
                var unit = user.Units.CreateUnit(user.Id, -5);
                unit.TroopsPayload = new TroopsPayload { Order = TroopsOrderId.Robbery, Troops = new Troops { CountByType = new Dictionary<int, long> { { (int)TroopsTypeId.InfantryUnit1, 10 } } } };
                // The unit leaves at server time and arrives an hour later. The time left is
                // asserted between 3500 and 3600 seconds, which leaves up to 100 s for the test's
                // own frames.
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
        public void TheCommandCenterListsAMonsterHuntWhoseLocationIsNotLoaded()
        {
            EditUser(user =>
            {
                // No location with id -7 is loaded, which is the case the command center must
                // still list.
                var unit = user.Units.CreateUnit(user.Id, -7);
                unit.TroopsPayload = new TroopsPayload { Order = TroopsOrderId.MonsterAttack, Troops = new Troops { CountByType = new Dictionary<int, long> { { (int)TroopsTypeId.InfantryUnit1, 10 } } } };
                unit.DisplayType = UnitDisplayType.MonsterSlayer;
                unit.MoveForward(AppModel.ServerTime.UtcNow, TimeSpan.FromHours(1));
                user.Units.Add(unit);
            });

            // The form opens on the moving units tab, where the unit added above must be the only
            // one of the user's.
            var center = OpenForm<CommandCenterContext>(FormType.CommandCenterForm, new CommandCenterContext.State { TabToOpen = CommandCenterContext.Tab.MovingUnits });

            Assert.True(center.MovingUnits.MyMovingUnitsList.Single().IsMonster.Value);
        }

        [Fact]
        public void TheMapListsASentUnitOnceWhenTheServerGivesItsId()
        {
            // The map's context, which the map scene's view (MapSceneView) enables once the map is
            // up; the session stays on the sector.
            var map = AppViewModel.SceneManager.GlobalMap;
            // The map's state is kept, so that finally only disables the map if this test enabled
            // it.
            var enabled = SignedInSession.Run(() => map.Enabled);
            SignedInSession.Run(map.Enable);
            SignedInSession.StepFrames(1);
            // The count is read before the send, as other tests may have left units on the map;
            // the assert compares against it.
            var listed = SignedInSession.Run(() => map.Units.Count);
            // The unit goes out under the client's own id; the server's answer gives it its id.
            var me = SignedInSession.Run(() => AppModel.UserId);
            var payload = new TroopsPayload { Order = TroopsOrderId.Occupation, Troops = new Troops { CountByType = new Dictionary<int, long> { { (int)TroopsTypeId.InfantryUnit1, 10 } } } };
            // The answer's unit has id 4242, the id the cleanup removes by.
            var answer = new Unit { UnitId = 4242, OwnerUserId = me, TargetUserId = -5, TroopsPayload = payload };
            answer.MoveForward(DateTime.UtcNow, TimeSpan.FromHours(1));
            try
            {
                SignedInSession.SetNextAnswer("SendUnit", answer.ToJsonStr(false));
                var done = false;
                SignedInSession.Run(() =>
                {
                    // IfOk sets done only when the command succeeds, so a failed send keeps the
                    // wait below running until it gives up.
                    new UnitSendCmd(me, -5, null, payload).IfOk(c => done = true).Execute();
                    // The frame after the send lists the unit under the client's id, before the
                    // answer comes.
                    UnityEngine.EngineLoop.Step();
                });
                SignedInSession.StepUntil(() => done, "the unit to be sent");
                // One more frame lets the map take in the answer. The count must grow by exactly
                // one, so the unit first listed under the client's id must not be listed a second
                // time under 4242.
                SignedInSession.StepFrames(1);

                Assert.Equal(listed + 1, SignedInSession.Run(() => map.Units.Count));
            }
            finally
            {
                // ToList copies the matching units before Remove changes the user's units.
                EditUser(user => user.Units.GetUnits().Where(u => u.UnitId == 4242).ToList().ForEach(user.Units.Remove));
                if (!enabled)
                {
                    SignedInSession.Run(map.Disable);
                }
            }
        }

        /// <summary>
        /// The test run with the user's radar; the locations that it found, which the model keeps
        /// for the radar's level, are forgotten after it.
        /// </summary>
        private void WithRadar(Action test)
        {
            // Dispose closes the forms the test opened before the radar's locations are cleared,
            // so no open form reacts to the clearing.
            try
            {
                test();
            }
            finally
            {
                Dispose();
                // Level 0 with empty notes replaces what the radar found.
                EditUser(user => user.Locations.UpdateRadarLocations(0, new MapOutput { LocationNotes = new List<LocationNote>(), UserNotes = new List<UserNote>() }));
            }
        }

        [Fact]
        public void TheRadarListsTheMinesTheServerFindsWithinItsRadius()
        {
            WithRadar(() =>
            {
                // The user's radar of level 1 searches mines 10 fields around its sector at
                // 100,100; the server finds a uranium mine 3 fields away and one 20 fields away,
                // outside the radius.
                var found = SignedInSession.Run(() => AppModel.ServerTime.UtcNow).ToString("o");
                SignedInSession.SetNextAnswer("GetRadarLocations", "{\"l\":["
                    + "{\"i\":-9001,\"m\":{\"x\":103,\"y\":100},\"n\":{\"t\":1,\"f\":\"" + found + "\",\"l\":2}},"
                    + "{\"i\":-9002,\"m\":{\"x\":120,\"y\":100},\"n\":{\"t\":1,\"f\":\"" + found + "\",\"l\":2}}]}");
                // The radar's search, which the map asks for too; the form's opening finds it
                // kept for the radar's level.
                Assert.True(SignedInSession.Execute(() => new GetRadarLocationsCmd()));

                var form = OpenForm<RadarContext>(FormType.RadarForm, new RadarContext.State { TabToOpen = RadarContext.Tab.RadarMines });

                Assert.Equal((int)RadarContext.Tab.RadarMines, form.TabIndex.Value);
                // Waits on the found count, because the form can fill its list after it opens.
                SignedInSession.StepUntil(() => form.Mines.FoundCount.Value > 0, "the mines around");
                // Only -9001 is listed, as the mine 20 fields away lies outside the radius of 10.
                Assert.Equal(-9001, form.Mines.Collection.Single().LocationId.Value);
                Assert.False(form.Mines.NoLocations.Value);
            });
        }

        [Fact]
        public void TheMapsRadarButtonOpensTheRadarOnItsLocationsTab()
        {
            WithRadar(() =>
            {
                // Opened through the map's own button with no state, the form lands on the
                // locations tab, not the mines tab.
                var form = OpenFormBy<RadarContext>(FormType.RadarForm, AppViewModel.SceneManager.GlobalMap.OnRadarButtonClick);

                Assert.Equal((int)RadarContext.Tab.RadarLocations, form.TabIndex.Value);
            });
        }

        [Fact]
        public void TheBankListsTheStoresVisibleProductsByWeightWithTheirTitlesAndPrices()
        {
            // The store's products and the static titles are kept, so finally can put them back.
            List<IapProduct> products = null;
            Dictionary<string, string> titles = null;
            SignedInSession.Run(() =>
            {
                products = AppModel.Payments.Products;
                // The expected list below leaves out pack.3, the only product with 'h' set, and
                // puts pack.2 before pack.1.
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

                // Chest comes first, so the list is ordered by the products' '.w' values, 1 before
                // 2.
                Assert.Equal(new[] { "Chest", "Handful" }, bank.SimpleOffers.Select(offer => offer.OfferTitle.Value));
                var chest = bank.SimpleOffers.First();
                Assert.Equal(500, chest.Amount.Value);
                // The price is shown as the amount followed by USD.
                Assert.Equal("9.99 USD", chest.Price.Value);
                Assert.Equal(1, chest.Tier.Value);
            }
            finally
            {
                // The bank is closed before products and titles are restored, so the restore
                // happens with no bank form open.
                Dispose();
                SignedInSession.Run(() => AppModel.Payments.Products = products);
                EditStatic(data => data.IapTitles = titles);
            }
        }
    }
}
