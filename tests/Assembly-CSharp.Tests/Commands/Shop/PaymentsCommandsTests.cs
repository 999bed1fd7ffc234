/*
 * Runs a store purchase for each of the three payment paths and checks both the request each path
 * sends and the gold the model keeps afterwards. Google and Amazon purchases go through Purchase.
 * It queues the server's answer, starts TryPurchaseItem inside the signed-in session, and steps
 * the session until the gold matches and the payments manager is no longer busy. The Apple case
 * builds PayAppleCmd directly and executes it. Every answer comes from AccountAnswer, which
 * repeats the user's current level so that only the gold differs.
 */
using System.Collections.Generic;
using Assembly_CSharp.Tests.Session;
using Assets.Dependencies.Build;
using Assets.Dependencies.Payments;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Payments;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Shop
{
    /// <summary>
    /// A bank purchase as the bank form starts it: the store stand-in pays only the purchase the
    /// test sets, the payments manager sends it to the server to validate, takes the account the
    /// server returns and consumes the purchase.
    /// </summary>
    [Collection("Shared model state")]
    public class PaymentsCommandsTests : IClassFixture<FreshStart>
    {
        [Fact]
        public void GooglePurchaseIsSentWithTheProductsPriceThenConsumed()
        {
            var product = new IapProduct { ProductId = "test.gold.google", CurrencyCode = "EUR", PriceAmount = 1.99 };
            // The purchase uses the product's id. Its raw JSON and signature must reach the Google
            // request unchanged under d and s.
            PaymentsPlugin.SetPurchase(new Purchase { ProductId = product.ProductId, OriginalJson = "{\"orderId\":\"g1\"}", Signature = "sig" });

            var gold = Purchase(product, "MakeGooglePayment");

            // The Google request wraps purchases in a list under p, and only the first entry is
            // read because one purchase is set.
            var sent = ShopSession.Sent("MakeGooglePayment")["p"][0];
            Assert.Equal("{\"orderId\":\"g1\"}", (string)sent["d"]);
            Assert.Equal("sig", (string)sent["s"]);
            // Currency and amount exist only on the IapProduct here, so these checks show the
            // product's price is copied into the request as .cc and .oa.
            Assert.Equal("EUR", (string)sent[".cc"]);
            Assert.Equal(1.99, (double)sent[".oa"]);
            Assert.Equal(gold, ShopSession.GetResources().GoldMoney);
        }

        [Fact]
        public void AmazonPurchaseIsSentByItsReceiptThenConsumed()
        {
            var product = new IapProduct { ProductId = "test.gold.amazon" };
            PaymentsPlugin.SetPurchase(new Purchase { ProductId = product.ProductId, UserId = "amzn-user", DeveloperPayload = "receipt-1" });
            // The build type is switched to Amazon for this test and restored in finally. The
            // config is shared by every test in the collection, so restoring it holds even if an
            // assertion fails.
            var buildType = BuildSettings.CurrentConfig.TargetBuildType;
            BuildSettings.CurrentConfig.TargetBuildType = BuildTypes.Amazon;
            try
            {
                var gold = Purchase(product, "MakeAmazonPayment");

                // The Amazon fields sit at the top level of the body: product id under a, user id
                // under i and receipt under r.
                var sent = ShopSession.Sent("MakeAmazonPayment");
                Assert.Equal("test.gold.amazon", (string)sent["a"]);
                Assert.Equal("amzn-user", (string)sent["i"]);
                Assert.Equal("receipt-1", (string)sent["r"]);
                Assert.Equal(gold, ShopSession.GetResources().GoldMoney);
            }
            finally
            {
                BuildSettings.CurrentConfig.TargetBuildType = buildType;
            }
        }

        [Fact]
        public void ApplePurchaseIsSentWithTheReceiptAndEachTransaction()
        {
            // Here the currency and amount are set on the Purchase itself through CurrencyCodeiOS
            // and OriginalAmount, not on a product.
            var purchase = new Purchase { ProductId = "test.gold.apple", OrderId = "t-7", DeveloperPayload = "payload", PurchaseTime = 1700000000000, CurrencyCodeiOS = "USD", OriginalAmount = 4.99 };
            // The gold is set five above the current amount, so the final check passes only if the
            // answer was applied.
            var gold = ShopSession.GetResources().GoldMoney + 5;
            SignedInSession.SetNextAnswer("MakeApplePayment", AccountAnswer(gold));

            // PayAppleCmd takes a list of purchases and a single receipt. The request carries the
            // receipt once under d and one entry per purchase under p.
            Assert.True(SignedInSession.Execute(() => new PayAppleCmd(new List<Purchase> { purchase }, "receipt-data", AppModel.Settings.AppBundleName)));

            var sent = ShopSession.Sent("MakeApplePayment");
            Assert.Equal("receipt-data", (string)sent["d"]);
            Assert.Equal("test.gold.apple", (string)sent["p"][0]["p"]);
            Assert.Equal("t-7", (string)sent["p"][0]["t"]);
            Assert.Equal("payload", (string)sent["p"][0]["dp"]);
            Assert.Equal(1700000000000, (long)sent["p"][0]["pd"]);
            Assert.Equal("USD", (string)sent["p"][0][".cc"]);
            Assert.Equal(gold, ShopSession.GetResources().GoldMoney);
        }

        /// <summary>
        /// Buys the product as the bank form does, with the server validating the purchase and
        /// returning the account with more gold; returns that gold once the purchase is consumed.
        /// </summary>
        private static double Purchase(IapProduct product, string method)
        {
            // The answer's gold is 100 above the current amount, so the wait below cannot end
            // before the answer has been taken.
            var gold = ShopSession.GetResources().GoldMoney + 100;
            SignedInSession.SetNextAnswer(method, AccountAnswer(gold));
            // The product list is set and the purchase started inside Run. The flow goes on after
            // Run returns, which is why the session is stepped afterwards.
            SignedInSession.Run(() =>
            {
                AppModel.Payments.Products = new List<IapProduct> { product };
                AppModel.Payments.TryPurchaseItem(product, null, null);
            });
            // Both conditions are needed: the gold shows the validation answer arrived, and IsBusy
            // turning false shows the purchase was consumed. The text names the wait if it never
            // ends.
            SignedInSession.StepUntil(() => ShopSession.Read(user => user.Resources.Raw.GoldMoney) == gold && !AppModel.Payments.IsBusy, "the purchase to be validated and consumed");
            return gold;
        }

        /// <summary>
        /// Builds the account answer from the current level. With level 3 and gold 150 it gives
        /// {"a":{"l":3,"r":{"g":150}},"r":[1]}.
        /// </summary>
        private static string AccountAnswer(double gold)
        {
            var level = SignedInSession.Run(() => ShopSession.Read(user => user.Experience.Level));
            return "{\"a\":{\"l\":" + level + ",\"r\":{\"g\":" + gold + "}},\"r\":[1]}";
        }
    }
}
