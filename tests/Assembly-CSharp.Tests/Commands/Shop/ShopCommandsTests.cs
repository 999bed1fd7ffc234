using System;
using System.Collections.Generic;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Shop
{
    [Collection("Shared model state")]
    public class ShopCommandsTests
    {
        public ShopCommandsTests()
        {
            ShopSession.CompleteUser();
        }

        [Fact]
        public void BuyBuildingPlacesItUnderTheServersIdThenCancelBuyRemovesItWithItsCompensation()
        {
            var type = ShopSession.BuildingType(9401);
            ShopSession.SetResources(Resources.FromMoney(300));
            var finish = DateTime.UtcNow.AddMinutes(1);
            SignedInSession.SetNextAnswer("Buy", "{\"i\":5001,\"p\":{\"m\":90},\"t\":\"" + DateTime.UtcNow.ToString("o") + "\",\"f\":\"" + finish.ToString("o") + "\"}");

            Assert.True(SignedInSession.Execute(() => new BuyBuildingCmd(type, 10, 10)));

            var sent = ShopSession.Sent("Buy")["o"];
            Assert.Equal(9401, (int)sent["t"]);
            Assert.Equal(10, (int)sent["gi"]["x"]);
            Assert.Equal(210, ShopSession.GetResources().Money);
            var building = SignedInSession.Run(() => ShopSession.Read(user => user.Sector.GetBuilding(5001)));
            Assert.Equal(finish, building.ConstructionInfo.ConstructionFinishTime.Value.ToUniversalTime());

            SignedInSession.SetNextAnswer("CancelBuy", "{\"c\":{\"m\":70}}");
            Assert.True(SignedInSession.Execute(() => new CancelBuyCmd(building)));

            Assert.Equal(5001, (long)ShopSession.Sent("CancelBuy")["i"]);
            Assert.Equal(280, ShopSession.GetResources().Money);
            Assert.Null(SignedInSession.Run(() => ShopSession.Read(user => user.Sector.GetBuilding(5001))));
        }

        [Fact]
        public void UpgradeBuildingChargesTheNextLevelAndTakesTheServersTimes()
        {
            var building = ShopSession.PlaceBuilding(ShopSession.BuildingType(9402), 5002, 20);
            ShopSession.SetResources(Resources.FromMoney(250));
            var finish = DateTime.UtcNow.AddMinutes(2);
            SignedInSession.SetNextAnswer("Buy", "{\"i\":5002,\"p\":{\"m\":200},\"t\":\"" + DateTime.UtcNow.ToString("o") + "\",\"f\":\"" + finish.ToString("o") + "\"}");

            Assert.True(SignedInSession.Execute(() => new UpgradeBuildingCmd(building)));

            Assert.Equal(5002, (long)ShopSession.Sent("Buy")["o"]["i"]);
            Assert.Equal(50, ShopSession.GetResources().Money);
            Assert.Equal(finish, SignedInSession.Run(() => building.ConstructionInfo.ConstructionFinishTime.Value.ToUniversalTime()));
        }

        [Fact]
        public void RepairBuildingStartsTheRepairOfABrokenBuildingAtTheServersTimes()
        {
            var building = ShopSession.PlaceBuilding(ShopSession.BuildingType(9403), 5003, 30, broken: true);
            var finish = DateTime.UtcNow.AddMinutes(10);
            SignedInSession.SetNextAnswer("RepairBuilding", "{\"s\":\"" + DateTime.UtcNow.ToString("o") + "\",\"f\":\"" + finish.ToString("o") + "\"}");

            Assert.True(SignedInSession.Execute(() => new RepairBuildingCmd(building)));

            Assert.Equal(5003, (long)ShopSession.Sent("RepairBuilding")["i"]);
            Assert.Equal(finish, SignedInSession.Run(() => ShopSession.Read(user => user.Sector.GetBuilding(5003)).ConstructionInfo.ConstructionFinishTime.Value.ToUniversalTime()));
        }

        [Fact]
        public void RepairBuildingForFriendAsksTheServerOnceADayAFriend()
        {
            Assert.True(SignedInSession.Execute(() => new RepairBuildingForFriendCmd(9601, 0, 33)));

            var sent = JObject.Parse(SignedInSession.LastCall("RepairBuildingForFriend").Body);
            Assert.Equal(9601, (long)sent["u"]);
            Assert.Equal(33, (long)sent["b"]);

            ShopSession.Edit(user => user.RawGameData.Sector.BuildingRepairedForUserIds = new List<long> { 9602 });
            Assert.False(SignedInSession.Execute(() => new RepairBuildingForFriendCmd(9602, 0, 34)));
            Assert.Equal(33, (long)JObject.Parse(SignedInSession.LastCall("RepairBuildingForFriend").Body)["b"]);
        }
    }
}
