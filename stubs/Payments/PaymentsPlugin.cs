// Stand-in for the payments device plug-in (Assets.Dependencies.Payments). Off a device the store
// has no catalogue of its own: loading it lists each product the game asks for under its id, with
// no price of the store's (the game then shows its own), and a purchase answers unpaid. Only a
// purchase that a test sets through SetPurchase is bought, reported and then consumed.
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Network.GameServer.Dto;

namespace Assets.Dependencies.Payments
{
    public static class PaymentsPlugin
    {
        private static readonly Dictionary<string, Purchase> SetPurchases = new Dictionary<string, Purchase>();
        private static readonly List<Purchase> Owned = new List<Purchase>();

        public static PaymentsReceiver Receiver { get; private set; }

        public static void Init()
        {
            if (Receiver == null)
            {
                Receiver = new PaymentsReceiver();
            }
        }

        public static bool CanMakePurchases()
        {
            return Receiver != null;
        }

        /// <summary>
        /// For tests only: the next purchase of purchase.ProductId succeeds with this purchase.
        /// </summary>
        public static void SetPurchase(Purchase purchase)
        {
            lock (SetPurchases)
            {
                SetPurchases[purchase.ProductId] = purchase;
            }
        }

        public static void LoadStore(string[] productIds)
        {
            var products = new List<Product>();
            foreach (var id in productIds)
            {
                products.Add(new Product { Sku = id, Title = id });
            }
            if (Receiver.OnStoreProductsLoadSuccessEvent != null)
            {
                Receiver.OnStoreProductsLoadSuccessEvent(products);
            }
        }

        public static void PurchaseItem(string productId, string payload)
        {
            Purchase purchase;
            lock (SetPurchases)
            {
                if (SetPurchases.TryGetValue(productId, out purchase))
                {
                    SetPurchases.Remove(productId);
                    Owned.Add(purchase);
                }
            }

            if (purchase == null)
            {
                Fail(Receiver.OnPurchaseFailedEvent, ErrorCode.InAppPurchaseError, "Not paid: " + productId);
                return;
            }

            if (purchase.DeveloperPayload == null)
            {
                purchase.DeveloperPayload = payload;
            }
            if (Receiver.OnPurchasesSuccessEvent != null)
            {
                Receiver.OnPurchasesSuccessEvent(new List<Purchase> { purchase });
            }
        }

        /// <summary>
        /// Takes a product id, or the receipt id of an Amazon purchase (its developer payload).
        /// </summary>
        public static void ConsumeItem(string productIdOrReceipt)
        {
            int index;
            lock (SetPurchases)
            {
                index = Owned.FindIndex(p => p.ProductId == productIdOrReceipt || p.DeveloperPayload == productIdOrReceipt);
                if (index >= 0)
                {
                    Owned.RemoveAt(index);
                }
            }

            if (index < 0)
            {
                Fail(Receiver.OnConsumeFailedEvent, ErrorCode.InAppConsumeFailed, "Not owned: " + productIdOrReceipt);
                return;
            }

            if (Receiver.OnConsumeSuccessEvent != null)
            {
                Receiver.OnConsumeSuccessEvent();
            }
        }

        /// <summary>
        /// The app receipt lists paid purchases; off a device there is none.
        /// </summary>
        public static string GetReceipt()
        {
            return null;
        }

        private static void Fail(Action<FaultDto> callback, ErrorCode code, string message)
        {
            if (callback != null)
            {
                callback(new FaultDto { Code = (int)code, Message = message });
            }
        }
    }
}
