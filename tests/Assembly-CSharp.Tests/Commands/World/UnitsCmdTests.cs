/*
 * Tests for the commands that send, cancel and speed up a unit travelling between sectors. Setup
 * writes the user's gold, money, troops of type 9302 and, when states are given, the unit 9501
 * into the raw game data. Unit builds that unit's JSON, which also serves as a scripted server
 * reply, and Date turns a minute offset or a fixed time into a JSON date. Each test arms the
 * server's next answer, executes the command, and checks the request and then the troops, items,
 * resources or unit state. Dispose removes unit 9501 and any unit aimed at 5401 before the base
 * class disposes, so no unit outlives a test.
 */
using System;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.World
{
    [Collection("Shared model state")]
    public class UnitsCmdTests : KeepsUserResources
    {
        public override void Dispose()
        {
            World.Edit(u => u.RawGameData.WorldData.Units.RemoveAll(n => n.UnitId == 9501 || n.TargetUserId == 5401));
            base.Dispose();
        }

        [Fact]
        public void UnitSendTakesTheTroopsOutOfTheSectorIntoTheServersUnit()
        {
            // Passing null creates no unit, only the 10 troops. The reply armed next is the unit
            // as the server returns it, with an "sf" state built from Date(0) and Date(60).
            var me = Setup(null);
            var payload = new TroopsPayload { Order = TroopsOrderId.Reinforcement, Troops = new Troops(9302, 4) };
            SignedInSession.SetNextAnswer("SendUnit", Unit(9501, me, 5401, "\"sf\":{\"d\":" + Date(0) + ",\"a\":" + Date(60) + "}"));

            Assert.True(SignedInSession.Execute(() => new UnitSendCmd(me, 5401, null, payload)));

            var sent = World.Sent("SendUnit");
            Assert.Equal(5401, (long)sent["t"]);
            // The 4 troops of type 9302 are sent nested under "ti". The sector keeps 10 − 4 = 6,
            // and the unit taken from the reply has a forward-moving state.
            Assert.Equal(4, (long)sent["ti"]["t"]["t"]["9302"]);
            Assert.Equal(6, World.Read(u => u.Troops.Get().CountByType[9302]));
            Assert.True(World.Read(u => u.Units.Get().Single(n => n.TargetUserId == 5401).StateMovingForward != null));
        }

        [Fact]
        public void UnitSendOfACaravanCountsItAgainstTheDailyCaravanLimits()
        {
            // The command gets a trading payload of 100 uranium and no troops payload. The counter
            // of caravans sent today must then grow by exactly one.
            var me = Setup(null);
            World.Edit(u => u.Resources.Raw.Uranium = 100);
            var sentToday = World.Read(u => u.RawGameData.WorldData.ResourceCaravansSentToday);
            SignedInSession.SetNextAnswer("SendUnit", "{\"i\":9501,\"o\":" + me + ",\"t\":5401,\"u\":0,\"pd\":{\"r\":{\"u\":100}},\"sf\":{\"d\":" + Date(0) + ",\"a\":" + Date(60) + "}}");

            Assert.True(SignedInSession.Execute(() => new UnitSendCmd(me, 5401, new TradingPayload { Resources = new Resources(0, 0, 100) }, null)));

            Assert.Equal(sentToday + 1, World.Read(u => u.RawGameData.WorldData.ResourceCaravansSentToday));
        }

        [Fact]
        public void UnitCancelBringsTheTroopsBackToTheSector()
        {
            // Here unit 9501 already exists with its 4 troops. Cancelling it drops it from the
            // units and brings the troops back, giving 10 + 4 = 14 in the sector.
            var me = Setup("\"sf\":{\"d\":" + Date(0) + ",\"a\":" + Date(60) + "}");
            var unit = World.Read(u => u.Units.Get().Single(n => n.UnitId == 9501));

            Assert.True(SignedInSession.Execute(() => new UnitCancelCmd(unit)));

            Assert.Equal(9501, (long)World.Sent("CancelUnit")["i"]);
            Assert.DoesNotContain(World.Read(u => u.Units.Get().ToList()), n => n.UnitId == 9501);
            Assert.Equal(14, World.Read(u => u.Troops.Get().CountByType[9302]));
        }

        [Fact]
        public void UnitReturnBoostSpendsTheBoostForTheServersArrivalTime()
        {
            // Item type 9504 is added through the items tests' helper. The unit starts with an
            // "sb" state spanning Date(-10) to Date(60).
            ItemsCmdTests.AddItemType("{\"i\":9504,\"v\":1,\"b\":{\"d\":600},\"g\":{\"t\":{\"c\":\"faster\"}}}");
            Setup("\"sb\":{\"d\":" + Date(-10) + ",\"a\":" + Date(60) + "}");
            World.Edit(u => u.Items.AddItem(new ItemObject(9504)));
            var unit = World.Read(u => u.Units.Get().Single(n => n.UnitId == 9501));
            // The unit must take the server's arrival time, 20 minutes from now; Date's second
            // argument puts that exact time into the reply.
            var arrival = DateTime.UtcNow.AddMinutes(20);
            SignedInSession.SetNextAnswer("UnitReturnBoost", "{\"a\":" + Date(20, arrival) + "}");

            Assert.True(SignedInSession.Execute(() => new UnitReturnBoostCmd(unit, 9504)));

            Assert.Equal(9504, (int)World.Sent("UnitReturnBoost")["b"]);
            // Only one boost item was added, so using it leaves 0. The arrival time is compared
            // with one second of tolerance.
            Assert.Equal(0, World.Read(u => u.Items.GetItemsCount(9504)));
            Assert.Equal(arrival, World.Read(u => u.Units.Get().Single(n => n.UnitId == 9501).StateMovingBack.ArrivalTime), TimeSpan.FromSeconds(1));
        }

        [Fact]
        public void UnitReturnInstantlyPaysTheServerPriceForTheServersArrivalTime()
        {
            // The static price per hour is set, but the 7 gold in the reply is what gets paid: 100
            // − 7 = 93. The arrival again comes from the reply, 5 seconds from now.
            World.Static(s => s.InstantUnitReturnPricePerHour = Resources.FromGoldMoney(5));
            Setup("\"sb\":{\"d\":" + Date(-10) + ",\"a\":" + Date(90) + "}");
            var unit = World.Read(u => u.Units.Get().Single(n => n.UnitId == 9501));
            var arrival = DateTime.UtcNow.AddSeconds(5);
            SignedInSession.SetNextAnswer("UnitReturnInstantly", "{\"p\":{\"g\":7},\"a\":" + Date(0, arrival) + "}");

            Assert.True(SignedInSession.Execute(() => new UnitReturnInstantlyCmd(unit)));

            Assert.Equal(9501, (long)World.Sent("UnitReturnInstantly")["i"]);
            Assert.Equal(93, World.Read(u => u.Resources.Raw.GoldMoney));
            Assert.Equal(arrival, World.Read(u => u.Units.Get().Single(n => n.UnitId == 9501).StateMovingBack.ArrivalTime), TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// 100 gold, 100 money and 10 troops of one type in the sector, and, with the given states, the
        /// user's unit 9501 carrying 4 more of them to user 5401 as reinforcement; the user's id.
        /// </summary>
        private static long Setup(string states)
        {
            // Type 9302 is added only when missing, because the shared static data may already
            // hold it.
            World.Static(s =>
            {
                if (!s.SceneObjectTypes.Exists(t => t.Id == 9302))
                    s.SceneObjectTypes.Add("{\"i\":9302,\"ti\":{\"g\":1,\"k\":1,\"lc\":[{\"r\":{},\"b\":{\"d\":[{\"g\":0},{\"g\":4},{\"g\":2},{\"g\":6}]}}]}}".FromJsonStr<SceneObjectType>(false));
            });
            // The user id is read inside the session and becomes the unit's owner.
            var me = SignedInSession.Run(() => AppModel.UserId);
            World.Edit(u =>
            {
                u.Resources.Raw.GoldMoney = 100;
                u.Resources.Raw.Money = 100;
                u.RawGameData.TroopsData.Troops = new Troops(9302, 10);
                // Units left by an earlier test are removed before the new one is added, so Single
                // finds exactly one unit 9501.
                u.RawGameData.WorldData.Units.RemoveAll(n => n.UnitId == 9501 || n.TargetUserId == 5401);
                if (states != null)
                    u.RawGameData.WorldData.Units.Add(Unit(9501, me, 5401, states).FromJsonStr<Unit>(false));
            });
            return me;
        }

        private static string Unit(long id, long owner, long target, string states)
        {
            // The unit JSON always carries 4 troops of type 9302 under "pt". The caller's states
            // are spliced in as raw members, so they must be well-formed key and value text
            // without outer braces.
            return "{\"i\":" + id + ",\"o\":" + owner + ",\"t\":" + target + ",\"u\":0,\"pt\":{\"o\":5,\"t\":{\"t\":{\"9302\":4}}}," + states + "}";
        }

        private static string Date(int minutes, DateTime? at = null)
        {
            // With no time given, the date is the current UTC time moved by the given minutes.
            // When a time is given, minutes is ignored.
            return (at ?? DateTime.UtcNow.AddMinutes(minutes)).ToJsonStr(false);
        }
    }
}
