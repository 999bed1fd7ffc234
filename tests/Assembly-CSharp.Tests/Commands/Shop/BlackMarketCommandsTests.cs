/*
 * Tests the black market and shop commands, each against a canned reply or a forced fault. A test
 * sets the user's resources and any static data it needs through ShopSession, then runs the
 * command. It checks the sent request, the gold and money left, and the changed user data. Tests
 * that add troops or swap troop losses remove or restore them at the end, because the model state
 * is shared with other test classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Data;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Troops;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Shop
{
    /// <summary>
    /// Shares model state with the other classes of this collection, so troops a test adds are
    /// removed and swapped data is put back before it returns.
    /// </summary>
    [Collection("Shared model state")]
    public class BlackMarketCommandsTests : IClassFixture<FreshStart>
    {
        [Fact]
        public void BuyResourcesChargesTheServersPriceForTheServersResources()
        {
            // Resources(gold, money): 50 gold and 100 money.
            ShopSession.SetResources(new Resources(50, 100));
            // The server sells 45 money (".r") for 9 gold (".p"), not the 40 for 8 that were asked
            // for.
            SignedInSession.SetNextAnswer("BlackMarket.BuyResources", "{\".r\":{\"m\":45},\".p\":{\"g\":9}}");

            Assert.True(SignedInSession.Execute(() => new BuyResourcesCmd(Resources.FromMoney(40), Resources.FromGoldMoney(8))));

            var sent = ShopSession.Sent("BlackMarket.BuyResources");
            // The request carries the client's own figures, 40 money and 8 gold.
            Assert.Equal(40, (double)sent[".r"]["m"]);
            Assert.Equal(8, (double)sent[".p"]["g"]);
            var resources = ShopSession.GetResources();
            // The balances follow the server's figures: 50 − 9 = 41 gold and 100 + 45 = 145 money.
            Assert.Equal(41, resources.GoldMoney);
            Assert.Equal(145, resources.Money);
        }

        [Fact]
        public void BuyCaravansCapacityBoostChargesAndRaisesTheBoostUpToTheMaximum()
        {
            ShopSession.EditStaticData(data =>
            {
                // One boost type, BoostValue2, costing 15 gold and adding 20, with the capped
                // value at 50.
                data.BlackMarketData.CaravansCapacityBoosts = new List<CaravansCapacityBoostType>
                {
                    new CaravansCapacityBoostType { TypeId = CaravansCapacityBoostTypeId.BoostValue2, Price = Resources.FromGoldMoney(15), BoostValue = 20 }
                };
                data.KnownUsersData.MaxCaravansCapacityBoost = 50;
            });
            ShopSession.SetResources(Resources.FromGoldMoney(40));
            // The user already has a 40% boost, so 40 + 20 = 60 has to be cut back to 50.
            ShopSession.Edit(user => user.ConstructionData.CaravanCapacityPercentBoost = 40);

            Assert.True(SignedInSession.Execute(() => new BuyCaravansCapacityBoostCmd(CaravansCapacityBoostTypeId.BoostValue2)));

            // Only the boost type goes out, as "i", here 2.
            Assert.Equal(2, (int)ShopSession.Sent("BlackMarket.BuyCaravansCapacity")["i"]);
            // 40 − 15 = 25 gold left.
            Assert.Equal(25, ShopSession.GetResources().GoldMoney);
            Assert.Equal(50, SignedInSession.Run(() => ShopSession.Read(user => user.ConstructionData.CaravanCapacityPercentBoost)));
        }

        [Fact]
        public void BuyExtraFavoriteUsersChargesAndRaisesTheCountUpToTheLimit()
        {
            ShopSession.EditStaticData(data =>
            {
                // BoostValue1 costs 10 gold and adds 5 favourite slots, with at most 10 in all.
                data.BlackMarketData.ExtraFavoriteUsersBoosts = new List<ExtraFavoriteUsersBoostType>
                {
                    new ExtraFavoriteUsersBoostType { TypeId = ExtraFavoriteUsersBoostTypeId.BoostValue1, Price = Resources.FromGoldMoney(10), BoostValue = 5 }
                };
                data.KnownUsersData.MaxExtraFavoriteUsersLimit = 10;
            });
            ShopSession.SetResources(Resources.FromGoldMoney(30));
            // With 8 slots already, 8 + 5 = 13 is cut back to the limit of 10.
            ShopSession.Edit(user => user.KnownUsers.ExtraFavoriteUsersCount = 8);

            Assert.True(SignedInSession.Execute(() => new BuyExtraFavoriteUsersCmd(ExtraFavoriteUsersBoostTypeId.BoostValue1)));

            Assert.Equal(1, (int)ShopSession.Sent("BlackMarket.BuyExtraFavoriteUsers")["i"]);
            // 30 − 10 = 20 gold left.
            Assert.Equal(20, ShopSession.GetResources().GoldMoney);
            Assert.Equal(10, SignedInSession.Run(() => ShopSession.Read(user => user.KnownUsers.ExtraFavoriteUsersCount)));
        }

        [Fact]
        public void BuySectorSkinChargesItsGoldAndMakesItCurrent()
        {
            // Registers skin 9701 in the static data at 30 gold. The same object is handed to the
            // command.
            var skin = Skin(9701);
            ShopSession.SetResources(Resources.FromGoldMoney(100));

            Assert.True(SignedInSession.Execute(() => new BuySectorSkinCmd(skin)));

            // BuyCitySkin is sent the bare skin id, not an object.
            Assert.Equal(9701, (int)ShopSession.Sent("BuyCitySkin"));
            // 100 − 30 = 70 gold left.
            Assert.Equal(70, ShopSession.GetResources().GoldMoney);
            var skinData = SignedInSession.Run(() => ShopSession.Read(user => user.Sector.SkinData));
            // A bought skin is both added to the purchased list and made current.
            Assert.Contains(9701, skinData.PurchasedSkinTypeIds);
            Assert.Equal(9701, skinData.CurrentSkinTypeId);
        }

        [Fact]
        public void SelectSectorSkinMakesABoughtSkinCurrentAndMinusOneNone()
        {
            // Only registers skin 9702 in the static data. It is then marked as already bought,
            // with no current skin (−1).
            Skin(9702);
            ShopSession.Edit(user => user.Sector.SkinData = new UserCitySkinData { PurchasedSkinTypeIds = new List<int> { 9702 }, CurrentSkinTypeId = -1 });

            Assert.True(SignedInSession.Execute(() => new SelectSectorSkinCmd(9702)));
            Assert.Equal(9702, (int)ShopSession.Sent("SelectCitySkin"));
            Assert.Equal(9702, SignedInSession.Run(() => ShopSession.Read(user => user.Sector.SkinData.CurrentSkinTypeId)));

            // Selecting −1 clears the current skin again, and is accepted.
            Assert.True(SignedInSession.Execute(() => new SelectSectorSkinCmd(-1)));
            Assert.Equal(-1, SignedInSession.Run(() => ShopSession.Read(user => user.Sector.SkinData.CurrentSkinTypeId)));
        }

        [Fact]
        public void BuyFreeResurrectionRaisesTheTroopsAndKeepsTheServersLosses()
        {
            // Makes troop type 9801 known, with one level, so the troop commands can resolve it.
            ShopSession.EnsureTypes(new SceneObjectType { Id = 9801, TroopsInfo = new TroopsTypeInfo { LevelInfos = new[] { new TroopsLevelInfo() } } });
            ShopSession.SetResources(Resources.FromMoney(1000));
            ShopSession.Edit(user =>
            {
                // Five free-resurrection losses of type 9801, expiring in a day. Removing any 9801
                // troops means the count checked later comes only from this purchase.
                user.Troops.RawFreeLosses = new List<TroopsLosses> { new TroopsLosses { LossesDate = DateTime.UtcNow, ExpirationDate = DateTime.UtcNow.AddDays(1), Losses = new Troops(9801, 5) } };
                user.Troops.Get().CountByType.Remove(9801);
            });
            var expires = DateTime.UtcNow.AddDays(1).ToString("o");
            // The server answers 3 troops raised ("t") and one remaining loss entry ("i") of 1,
            // with both dates set to one day ahead.
            SignedInSession.SetNextAnswer("BuyFreeResurrection", "{\"t\":{\"t\":{\"9801\":3}},\"i\":[{\"e\":\"" + expires + "\",\"d\":\"" + expires + "\",\"l\":{\"t\":{\"9801\":1}}}]}");

            Assert.True(SignedInSession.Execute(() => new BuyFreeResurrectionCmd(new Troops(9801, 3), false)));

            Assert.Equal(3, (long)ShopSession.Sent("BuyFreeResurrection")["t"]["t"]["9801"]);
            Assert.Equal(3, SignedInSession.Run(() => ShopSession.Read(user => user.Troops.Get().CountByType[9801])));
            // The losses left are the server's single entry of 1, not the local 5 − 3 = 2.
            Assert.Equal(1, SignedInSession.Run(() => ShopSession.Read(user => user.Troops.RawFreeLosses.Single().Losses.CountByType[9801])));
            // Removes the raised troops so later tests in the shared state don't start with them.
            ShopSession.Edit(user => user.Troops.Get().CountByType.Remove(9801));
        }

        [Fact]
        public void RefusedSuperHospitalResurrectionPutsTheLossesBack()
        {
            ShopSession.EnsureTypes(new SceneObjectType { Id = 9801, TroopsInfo = new TroopsTypeInfo { LevelInfos = new[] { new TroopsLevelInfo() } } });
            // Losses of 5 placed on WonderBattleLosses. With the second argument true, the command
            // is expected to work on these.
            var wonderLosses = new WonderTroopsLosses { TroopsLosses = new TroopsLosses { LossesDate = DateTime.UtcNow, ExpirationDate = DateTime.UtcNow.AddDays(1), Losses = new Troops(9801, 5) } };
            WonderTroopsLosses saved = null;
            ShopSession.Edit(user =>
            {
                // The user's own wonder losses are saved here and put back at the end.
                saved = user.Troops.WonderBattleLosses;
                user.Troops.WonderBattleLosses = wonderLosses;
                user.Troops.Get().CountByType.Remove(9801);
            });
            // The purchase is refused with NotEnoughResources, so Execute returns false.
            SignedInSession.SetNextFault("BuyFreeResurrection", ErrorCode.Generic_NotEnoughResources, "refused");

            Assert.False(SignedInSession.Execute(() => new BuyFreeResurrectionCmd(new Troops(9801, 3), true)));

            // The 5 losses must be back in full and no 9801 troops added, so nothing of the
            // refused purchase stays.
            Assert.Equal(5, SignedInSession.Run(() => ShopSession.Read(user => user.Troops.WonderBattleLosses.TroopsLosses.Losses.CountByType[9801])));
            Assert.False(SignedInSession.Run(() => ShopSession.Read(user => user.Troops.Get().CountByType.ContainsKey(9801))));
            ShopSession.Edit(user => user.Troops.WonderBattleLosses = saved);
        }

        [Fact]
        public void BuyResurrectionChargesTheGoldPriceAndRefundsTheServersDiscount()
        {
            ShopSession.EnsureTypes(new SceneObjectType { Id = 9801, TroopsInfo = new TroopsTypeInfo { LevelInfos = new[] { new TroopsLevelInfo() } } });
            ShopSession.SetResources(new Resources(10, 1000));
            ShopSession.Edit(user =>
            {
                // Price table: 2 gold for each troop of type 9801, so 3 troops would cost 6.
                user.Shop.SetRessurectionPrices(new Dictionary<int, double> { { 9801, 2 } });
                user.Troops.RawLosses = new List<TroopsLosses> { new TroopsLosses { LossesDate = DateTime.UtcNow, ExpirationDate = DateTime.UtcNow.AddDays(1), Losses = new Troops(9801, 5) } };
                user.Troops.Get().CountByType.Remove(9801);
            });
            // The server charges 5 gold (".p"), raises the 3 troops, and leaves no losses ("i"
            // empty).
            SignedInSession.SetNextAnswer("BuyResurrection", "{\"p\":{\"g\":5},\"t\":{\"t\":{\"9801\":3}},\"i\":[]}");

            Assert.True(SignedInSession.Execute(() => new BuyResurrectionCmd(new Troops(9801, 3), false)));

            Assert.Equal(3, (long)ShopSession.Sent("BuyResurrection")["t"]["t"]["9801"]);
            // 10 − 5 = 5 gold left: the server's price, not the 3 × 2 = 6 from the table.
            Assert.Equal(5, ShopSession.GetResources().GoldMoney);
            Assert.Equal(3, SignedInSession.Run(() => ShopSession.Read(user => user.Troops.Get().CountByType[9801])));
            ShopSession.Edit(user => user.Troops.Get().CountByType.Remove(9801));
        }

        [Fact]
        public void BuyBlackMarketOfferChargesTheTroopsPriceAndAddsThem()
        {
            // Type 9804 is made known, then offered for 2 gold each in counts of 1 to 10.
            ShopSession.EnsureTypes(new SceneObjectType { Id = 9804, TroopsInfo = new TroopsTypeInfo { LevelInfos = new[] { new TroopsLevelInfo() } } });
            ShopSession.EditStaticData(data =>
            {
                data.BlackMarketData.TroopTypes = new[] { new BlackMarketTroopsType { TroopsTypeId = (TroopsTypeId)9804, MinCount = 1, MaxCount = 10, Price = Resources.FromGoldMoney(2) } };
            });
            ShopSession.SetResources(new Resources(20, 1000));

            // Buys 4 of type 9804. The type goes out as "i" and the count as "n".
            Assert.True(SignedInSession.Execute(() => new BuyBlackMarketOfferCmd(9804, 4)));

            var sent = ShopSession.Sent("BlackMarket.Buy");
            Assert.Equal(9804, (int)sent["i"]);
            Assert.Equal(4, (int)sent["n"]);
            // 4 × 2 = 8 gold, so 20 − 8 = 12 left. The 4 troops are then added to the user's army.
            Assert.Equal(12, ShopSession.GetResources().GoldMoney);
            Assert.Equal(4, SignedInSession.Run(() => ShopSession.Read(user => user.Troops.Get().CountByType[9804])));
            ShopSession.Edit(user => user.Troops.Get().CountByType.Remove(9804));
        }

        /// <summary>
        /// A skin on sale for 30 gold, in the static data.
        /// </summary>
        private static SectorSkinType Skin(int id)
        {
            // Expires a day from now and has Normal status.
            var skin = new SectorSkinType { Id = id, Price = Resources.FromGoldMoney(30), DateExpires = DateTime.UtcNow.AddDays(1), Status = SectorSkinTypeStatuses.Normal };
            ShopSession.EditStaticData(data =>
            {
                // The array is copied into a list, and any skin with the same id is dropped before
                // adding. Registering an id twice, as repeated runs on shared static data may do,
                // still leaves one entry.
                var skins = new List<SectorSkinType>(data.SectorSkinTypes);
                skins.RemoveAll(s => s.Id == id);
                skins.Add(skin);
                data.SectorSkinTypes = skins.ToArray();
            });
            return skin;
        }
    }
}
