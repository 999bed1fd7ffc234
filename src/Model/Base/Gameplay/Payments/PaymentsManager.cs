/*
 * Drives in-app purchases from store loading through server validation to consuming, reacting to
 * events raised by PaymentsPlugin's receiver. LoadStore asks the plugin for the listed product
 * ids; the products callback fills in prices and drops ids the store does not know, and the
 * purchases callback passes already owned purchases to ProcessLost for validation. A new purchase
 * runs through TryPurchaseItem, an optional Google Play login, PurchaseItem, then
 * OnPurchasesSuccessEvent, which sends it to the game server. Validated purchases enter a queue
 * that ConsumeNext drains one item per consume callback. IsBusy is raised by outgoing plugin or
 * server steps and cleared by the callbacks, and CanMakePurchases refuses while it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Dependencies.Payments;
using Assets.Dependencies.Build;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using UnityEngine;

namespace Assets.Model.Base.Gameplay.Payments
{
    public class PaymentsManager
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Catalogue handed to LoadStore; the store products callback edits its entries in place
        /// and removes those the store does not return, so after loading it holds only products the
        /// store knows.
        /// </summary>
        public List<IapProduct> Products;
        /// <summary>
        /// Enqueued after every store products callback, including one that carried a null list, so
        /// listeners can re-read Products.
        /// </summary>
        public UserEvent OnProductsChange = new UserEvent("PaymentsManager.OnProductsChange");

        /// <summary>
        /// Flag indicating that payment manager performs some operations.
        /// </summary>
        public bool IsBusy { get; private set; }
        /// <summary>
        /// If player bans from bank this variable stores the date while bank will unavailable for player.
        /// </summary>
        public DateTime? BanUntilTime { get; private set; }
        /// <summary>
        /// Products that are not marked as 'Hidden'.
        /// </summary>
        public IEnumerable<IapProduct> VisibleProducts
        { 
            get 
            {
                // Filters lazily: the Where runs when enumerated, so callers see the hidden flags
                // and contents of Products at that moment; null only while no catalogue has been
                // loaded.
                return Products == null ? null : Products.Where(p => p.IsHidden == false);
            }
        }
        /// <summary>
        /// Flag indicating that purchases stored in payment manager.
        /// </summary>
        public bool HasPayments
        {
            get { return _purchases != null && _purchases.Count > 0; }
        }

        /// <summary>
        /// Owned purchases reported by the store load; ConsumeNext strips entries by product id as
        /// they are consumed, so HasPayments and ProcessLost only see ones not yet consumed.
        /// </summary>
        private List<Purchase> _purchases;

        /// <summary>
        /// Purchases the server accepted or closed, waiting to be consumed one at a time by
        /// ConsumeNext.
        /// </summary>
        private readonly Queue<Purchase> _consumeQueue = new Queue<Purchase>();

        /// <summary>
        /// Set while a store load started by PerformStoreLoading is running so that a failure from
        /// it is only logged; cleared by either store load success callback or by the first failure
        /// that arrives.
        /// </summary>
        private bool _isSilent = false;

        public PaymentsManager()
        {
            Log.Info("PaymentsManager: start initial process.");
            IsBusy = false;

            // The receiver is read after Init; when it is null no handlers are attached and none
            // of the callbacks below will run.
            PaymentsPlugin.Init();

            if (PaymentsPlugin.Receiver != null)
            {
                // All four failure events share one handler, which clears IsBusy and then either
                // stays quiet or shows an error.
                PaymentsPlugin.Receiver.OnInitFailedEvent += OnOperationFailedCallback;
                PaymentsPlugin.Receiver.OnStoreProductsLoadSuccessEvent += OnStoreProductsSuccessCallback;
                PaymentsPlugin.Receiver.OnStorePurchasesLoadSuccessEvent += OnStorePurchasesLoadSuccessCallback;
                PaymentsPlugin.Receiver.OnStoreLoadFailedEvent += OnOperationFailedCallback;
                PaymentsPlugin.Receiver.OnPurchasesSuccessEvent += OnPurchasesSuccessEvent;
                PaymentsPlugin.Receiver.OnPurchaseFailedEvent += OnOperationFailedCallback;
                PaymentsPlugin.Receiver.OnConsumeSuccessEvent += OnConsumeSuccessEvent;
                PaymentsPlugin.Receiver.OnConsumeFailedEvent += OnOperationFailedCallback;
            }
        }

        public bool CanMakePurchases()
        {
            // Refuses while a store load, purchase, validation or consume step has IsBusy set,
            // even when the plugin itself could purchase.
            return PaymentsPlugin.CanMakePurchases() && IsBusy == false;
        }

        public void LoadStore(List<IapProduct> products)
        {
            // A null list leaves the previous catalogue and store state untouched.
            if (products == null) return;

            Log.ErrorFormat("Load store: [InProductsCount={0}]", products.Count);

            Products = products;
            PerformStoreLoading();
        }

        public void ProcessLost()
        {
            // Revalidates owned purchases the store reported but that were never consumed; IsBusy
            // stays set until the consume chain finds an empty queue.
            if (_purchases == null || _purchases.Count == 0) return;

            IsBusy = true;
            Log.InfoFormat("Process unconsumed purchase's [Count={0}]", _purchases.Count);
            ValidateOnServer(_purchases);
        }

        /// <summary>
        /// Try to purchase item. If player logged in GooglePlay purchase will be started immediately. Otherwise GooglePlay login popup window will be shown.
        /// </summary>
        /// <param name="product">Item for purchase</param>
        /// <param name="storeLoginCallback">Callback invoking after login to GooglePlay.</param>
        /// <param name="cannotMakePurchasesCallback">Callback invoking if player can't make purchases now. Bey may be busy or banned.</param>
        public void TryPurchaseItem(IapProduct product, Action<bool, bool> storeLoginCallback, Action cannotMakePurchasesCallback)
        {
            // Because of short-circuiting the ban check only runs when the manager is free, so
            // BanUntilTime is refreshed only in that case; the refusal callback itself cannot tell
            // a busy manager from a ban.
            if (CanMakePurchases() == false || HasBannedFromBank() == true)
            {
                if (cannotMakePurchasesCallback != null) cannotMakePurchasesCallback();
                return;
            }

            // Reported before any login prompt, so an attempt counts even if the login is then
            // declined.
            AppModel.Advertising.ReportDepositAttempt();

            // When a login was started the purchase is left to the login callback; otherwise it
            // starts here.
            if (LoginIfNeededAndPurchase(product, storeLoginCallback) == false)
            {
                PurchaseItem(product);
            }
        }
        /// <summary>
        /// Check if user is banned for 'bank deposit' operations.
        /// </summary>
        /// <returns>Returns true if player is banned for bank deposits.</returns>
        private bool HasBannedFromBank()
        {
            using (var ctx = AppModel.ReadUserOrUseCurrent())
            {
                // Compares the stored block expiry with server time; e.g. an expiry one hour after
                // server now counts as banned and is copied to BanUntilTime, while a past or
                // missing expiry clears it.
                if (ctx.RawGameData.CommonData.DepositBlockExpirationTime.HasValue &&
                    ctx.RawGameData.CommonData.DepositBlockExpirationTime.Value > AppModel.ServerTime.UtcNow)
                {
                    BanUntilTime = ctx.RawGameData.CommonData.DepositBlockExpirationTime.Value;
                    return true;
                }
            }
            BanUntilTime = null;
            return false;
        }
        /// <summary>
        /// Login player to GooglePlay services if needed and do purchase after success.
        /// </summary>
        /// <param name="product">Item for purchase.</param>
        /// <param name="storeLoginCallback">Callback invoking after login to GooglePlay.</param>
        /// <returns>Returns true if player need to login. False other.</returns>
        private bool LoginIfNeededAndPurchase(IapProduct product, Action<bool, bool> storeLoginCallback)
        {
            var isLoginNeeded = false;
            // Amazon builds and devices without Google Play support never require login, so the
            // caller purchases at once and storeLoginCallback is not invoked.
            if (!BuildSettings.IsAmazon && AppModel.Social.GooglePlay.IsSupported)
            {
                isLoginNeeded = !AppModel.Social.GooglePlay.IsAuthenticated;
                if (isLoginNeeded)
                {
                    // Both outcomes are reported to storeLoginCallback, but the purchase starts
                    // only on success.
                    AppModel.Social.GooglePlay.ForceLogin((success, granted) =>
                    {
                        if (success)
                        {
                            PurchaseItem(product);
                        }
                        if (storeLoginCallback != null) storeLoginCallback(success, granted);
                    });
                }
            }

            return isLoginNeeded;
        }
        /// <summary>
        /// Find IapProduct in stored array by productId.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <returns>PaymentsManager.IapProduct.</returns>
        public IapProduct FindIapProduct(string productId)
        {
            // Expects Products to be loaded; matches product ids ignoring case and returns the
            // first hit, or null.
            for (int i = 0; i < Products.Count; i++)
            {
                var iapProduct = Products[i];
                if (iapProduct.ProductId.Equals(productId, StringComparison.InvariantCultureIgnoreCase)) return iapProduct;
            }

            return null;
        }
        /// <summary>
        /// Find IapProduct in stored array by PaymentBundleId.
        /// </summary>
        /// <param name="paymentBundleId">Identifier of the payment bundle.</param>
        /// <returns>PaymentsManager.IapProduct.</returns>
        public IapProduct FindIapProduct(int paymentBundleId)
        {
            // Same first-match scan as the string overload, comparing bundle ids exactly.
            for (int i = 0; i < Products.Count; i++)
            {
                var iapProduct = Products[i];
                if (iapProduct.PaymentBundleId == paymentBundleId) return iapProduct;
            }

            return null;
        }

        private void OnStoreProductsSuccessCallback(List<Product> products)
        {
            Log.ErrorFormat("Store products loading success: [Products={0}]", products == null ? 0 : products.Count);

            IsBusy = false;
            // Clearing _isSilent ends the quiet window opened by PerformStoreLoading.
            _isSilent = false;

            if (products != null)
            {

                // Walks backwards so RemoveAt does not shift entries not yet visited; a product
                // whose id matches no store Sku, compared case-sensitively, is dropped.
                for (int i = Products.Count - 1; i >= 0; i--)
                {
                    var iap = Products[i];
                    var details = products.Find(details1 => details1.Sku == iap.ProductId);

                    if (details != null)
                    {
                        iap.ReferenceName = details.Title;
                        iap.Price = details.FormatedPrice;
                        iap.CurrencyCode = details.CurrencyCode;
                        // A price string that does not parse leaves PriceAmount at zero and logs a
                        // warning; the formatted price text is still kept for display.
                        if (!Double.TryParse(details.Price, out iap.PriceAmount))
                        {
                            iap.PriceAmount = 0;
                            Log.WarnFormat("Product has invalid price. [Product Sku={0}, Price={1}]", details.Sku, details.Price);
                        }
                    }
                    else
                    {
                        Products.RemoveAt(i);
                    }
                }
            }

            OnProductsChange.Enqueue();
        }
        private void OnStorePurchasesLoadSuccessCallback(List<Purchase> purchases)
        {
            Log.ErrorFormat("Store purchases loading success: [Purchases={0}]", purchases == null ? 0 : purchases.Count);

            IsBusy = false;
            _isSilent = false;

            // Replaces any earlier list, possibly with null, in which case ProcessLost does
            // nothing.
            _purchases = purchases;
            ProcessLost();
        }

        private void OnPurchasesSuccessEvent(List<Purchase> purchases)
        {
            // An empty or null report is logged and otherwise ignored.
            if (purchases == null || purchases.Count == 0)
            {
                Log.Error("OnPurchasesSuccessEvent: purchases is " + (purchases == null ? "null" : "empty"));
                return;
            }

            Log.InfoFormat("Purchases success: [Count={0}]", purchases.Count);
            foreach (var purchase in purchases)
            {
                Log.Info(purchase.ToString());
            }

            // IsBusy is lowered before server validation starts and is raised again only when
            // ConsumeNext dequeues an item.
            IsBusy = false;

            ValidateOnServer(purchases);
        }
        private void OnConsumeSuccessEvent()
        {
            Log.Info("Consume success");

            // Each consume confirmation pulls the next queued purchase, so consuming proceeds
            // strictly one item at a time.
            ConsumeNext();
        }
        private void OnOperationFailedCallback(FaultDto faultDto)
        {
            Log.WarnFormat("PaymentManager operation failed: [Code={0}] [ErrorCode={1}] [Message={2}]", faultDto.Code, faultDto.ErrorCode.ToString(), faultDto.Message);

            IsBusy = false;

            // A failure during a silent store load is swallowed once and the flag reset, so the
            // next failure is shown.
            if (_isSilent)
            {
                _isSilent = false;
                return;
            }

            ProcessError(faultDto);
        }

        private void PurchaseItem(IapProduct product)
        {
            // A missing product throws before IsBusy is set, so the manager stays free.
            if (product == null)
            {
                throw new NullReferenceException("IapProduct must be not null");
            }

            // Built fresh for every purchase; the Guid makes each payload distinct.
            var payload = ConstructPayload();
            Log.InfoFormat("Purchase item [ProductId={0}] [Payload={1}]", product.ProductId, payload);

            IsBusy = true;

            PaymentsPlugin.PurchaseItem(product.ProductId, payload);
        }

        private static string ConstructPayload()
        {
            // Seven values joined by underscores: user id, social id, application id, game id,
            // cluster group, a new Guid and the bundle name.
            return string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}",
                AppModel.UserId,
                AppModel.Settings.GameServer.Credentials.UserSocialId,
                BuildSettings.ApplicationId,
                AppModel.Settings.GameServer.GameId,
                AppModel.Settings.GameServer.ClusterGroup,
                Guid.NewGuid(),
                AppModel.Settings.AppBundleName
                );
        }

        private void PerformStoreLoading()
        {
            // Nothing is requested for an empty catalogue, and IsBusy and _isSilent keep their
            // values.
            if (Products == null || Products.Count == 0) return;

            IsBusy = true;
            _isSilent = true;

            // Only product ids are sent; the answers arrive through the store load callbacks
            // subscribed in the constructor.
            PaymentsPlugin.LoadStore(Products.Select(p => p.ProductId).ToArray());
        }

        /// <summary>
        /// Processes returned server errors.
        /// </summary>
        /// <param name="f">Error details.</param>
        /// <param name="steps">Steps of execution.</param>
        private void ProcessError(FaultDto f, string steps = null)
        {
            // A user cancel shows nothing; an already-owned item triggers a store reload so the
            // owned purchase returns through the purchases callback and is validated, with any
            // load failure kept silent.
            if (f.ErrorCode == ErrorCode.InAppUserCanceled)
                return;
            else if (f.ErrorCode == ErrorCode.InAppItemAlreadyOwned)
            {
                PerformStoreLoading();
                return;
            }

            // Any other fault becomes a queued global error dialog whose Support button opens the
            // support form; Continue has no extra action here.
            var handler = new GlobalEventGameCmdError
            {
                Message = AppModel.Errors.GetMessage(f, ErrorSource.GameCommand),
                Buttons = DialogResult.Continue | DialogResult.Support,
                ResultProcessingAction = (result) => {
                    if (result == DialogResult.Support)
                        AppViewModel.KayakoSupport.OpenSupportForm();
                }
            };
            StaticEvent.DispatchEnqueue(handler);
        }

        private void ValidateOnServer(List<Purchase> purchases)
        {
            // The build flavour, not the purchase, picks the validator; every non-Amazon build
            // uses the Google path.
            if (BuildSettings.IsAmazon)
            {
                ValidateAmazonPurchase(purchases);
            }
            else
            {
                ValidateAndroidPurchase(purchases);
            }
        }

        private void ConsumeNext()
        {
            // An empty queue ends the chain and is where IsBusy returns to false after validation.
            if (_consumeQueue.Count == 0)
            {
                IsBusy = false;
                return;
            }

            IsBusy = true;
            var p = _consumeQueue.Dequeue();

            Log.InfoFormat("Consume item [ProductId={0}]", p.ProductId);

            // Every stored owned purchase with the same product id is dropped, so a later
            // ProcessLost does not revalidate it.
            if (_purchases != null) _purchases.RemoveAll(purchase => purchase.ProductId == p.ProductId);

            try
            {
                // A throw from the plugin is logged and not rethrown.
                PaymentsPlugin.ConsumeItem(p.ProductId);
            }
            catch (Exception e)
            {
                Log.Error("Failed to consume item", e);
            }
        }

        private void ValidateIosPurchase(List<Purchase> purchases)
        {
            if (purchases == null) return;

            foreach (var purchase in purchases)
            {
                // Copies currency and price from the first catalogue entry with the same id onto
                // the purchase before it is sent.
                if(Products.Count>0)
                {
                    for(int i = 0; i < Products.Count; i++)
                    {
                        if (purchase.ProductId.Equals(Products[i].ProductId))
                        {
                            purchase.CurrencyCodeiOS = Products[i].CurrencyCode;
                            purchase.OriginalAmount = Products[i].PriceAmount;
                            break;
                        }
                    }
                }
                // Purchases carrying both a transaction id and a payload are not logged; the
                // others are logged with an error per missing field, but all are still sent.
                if (string.IsNullOrEmpty(purchase.OrderId) == false && string.IsNullOrEmpty(purchase.DeveloperPayload) == false)
                {
                    continue;
                }
                Log.InfoFormat("Purchase: [Product:{0}] [Time:{1}] [CC:{2}]", purchase.ProductId, purchase.PurchaseTime, purchase.CurrencyCodeiOS ?? string.Empty);

                if (string.IsNullOrEmpty(purchase.OrderId))
                {
                    Log.Error("Transaction id of purchase is null or empty!");
                }
                if (string.IsNullOrEmpty(purchase.DeveloperPayload))
                {
                    Log.Error("Payload of purchase is null or empty!");
                }
            }

            // Sends every purchase with the app receipt and bundle name; on success the results
            // are matched back by index, a success notification is pushed and consuming starts.
            new PayAppleCmd(purchases, PaymentsPlugin.GetReceipt(), AppModel.Settings.AppBundleName)
                .IfOk(cmd =>
                {
                    var payAppleCmd = cmd as PayAppleCmd;
                    if(payAppleCmd == null)
                    {
                        return;
                    }
                    ProcessPayCmdResponse(purchases, payAppleCmd.Response.Value.Results);

                    AppModel.Notifications.Push("forms-formBank_buyControl_buying_success", NotificationGroupId.Payments);

                    ConsumeNext();
                }).Execute();
        }

        private void ValidateAndroidPurchase(List<Purchase> purchases)
        {
            if (purchases == null) return;

            foreach (var purchase in purchases)
            {
                // Same enrichment as the iOS path, written to the Android currency field.
                if (Products.Count > 0)
                {
                    for (var i = 0; i < Products.Count; i++)
                    {
                        if (!purchase.ProductId.Equals(Products[i].ProductId))
                            continue;
                        purchase.CurrencyCodeAndroid = Products[i].CurrencyCode;
                        purchase.OriginalAmount = Products[i].PriceAmount;
                        break;
                    }
                }
            }

            // On success the results are matched to purchases by index, then a success notice is
            // pushed and the consume queue starts draining.
            new PayGoogleCmd(purchases,  AppModel.Settings.AppBundleName)
                .IfOk(cmd =>
                {
                    var payGoogleCmd = cmd as PayGoogleCmd;
                    if(payGoogleCmd == null)
                    {
                        return;
                    }
                    ProcessPayCmdResponse(purchases, payGoogleCmd.Response.Value.Results);

                    AppModel.Notifications.Push("forms-formBank_buyControl_buying_success", NotificationGroupId.Payments);

                    ConsumeNext();
                }).Execute();
        }

        private void ValidateAmazonPurchase(List<Purchase> purchases)
        {
            Debug.Log("ValidateAmazonPurchase");
            if (purchases == null) return;

            // Only the first purchase supplies the user id, sku and payload sent alongside the
            // full list.
            string amazonUserID = purchases[0].UserId;
            string sku = purchases[0].ProductId;
            string orederID = purchases[0].DeveloperPayload;
            new PayAmazonCmd(purchases, sku, amazonUserID, orederID)
                           .IfOk(cmd =>
                               {
                                   Debug.Log("ValidateAmazonPurchase IfOk " + cmd.Response);
                                   var payAmazonCmd = cmd as PayAmazonCmd;
                                   if (payAmazonCmd == null)
                                   {
                                        return;
                                   }
                                   // Consumes by the receipt id taken from the request, outside
                                   // the consume queue; a server error is only logged.
                                   string purchaseToken = payAmazonCmd.Request.Value.ReceiptId;
                                   PaymentsPlugin.ConsumeItem(purchaseToken);

                                   AppModel.Notifications.Push("forms-formBank_buyControl_buying_success", NotificationGroupId.Payments);
                               })
                           .IfError(cmd =>
                               {
                                   Debug.Log("ValidateAmazonPurchase IfFailed " + cmd.Response.FaultDto.ToString());
                               })
                           .Execute();
        }

        private void ProcessPayCmdResponse(IList<Purchase> purchases, IList<PurchaseValidationResult> results)
        {
            var needToShowError = false;
            var ban = false;
            var errorMessages = string.Empty;
            var index = 1;
            // results is read by the same index as purchases, so the two lists must line up one to
            // one. E.g. Success, Duplicate, InvalidPayload queues the first two and builds the
            // lines "1. title : Duplicate (closed)" and "2. title : InvalidPayload"; the numbering
            // counts errors only.
            for (var i = 0; i < purchases.Count; i++)
            {
                var purchase = purchases[i];
                var result = results[i];

                Log.InfoFormat("Purchase validation result: [ProductID={0}] [Payload={1}] [Result={2}]",
                    purchase.ProductId,
                    purchase.DeveloperPayload,
                    result.ToString());

                switch (result)
                {
                    case PurchaseValidationResult.Success:
                        // Accepted purchases are queued for consuming and reported as deposits.
                        _consumeQueue.Enqueue(purchase);
                        AppModel.Advertising.TryReportBecomeDepositor();
                        AppModel.Advertising.ReportDepositApproval();
                        break;

                    case PurchaseValidationResult.InvalidSignature:
                    case PurchaseValidationResult.Duplicate:
                    case PurchaseValidationResult.InvalidProduct:
                    case PurchaseValidationResult.PurchaseExpired:
                    case PurchaseValidationResult.InvalidTransactionId:
                    case PurchaseValidationResult.InvalidReceipt:
                    case PurchaseValidationResult.ForceCloseTransaction:
                        // These rejections are listed with "(closed)" and are also queued for
                        // consuming.
                        needToShowError = true;
                        errorMessages += string.Format("{0}. {1}\n", index++, ValidationErrorMessage(purchase, result, true));
                        _consumeQueue.Enqueue(purchase);
                        break;

                    case PurchaseValidationResult.Unknown:
                    case PurchaseValidationResult.InvalidPayload:
                    case PurchaseValidationResult.InvalidCluster:
                    case PurchaseValidationResult.InvalidApp:
                        // These are listed without "(closed)" and not queued, so they stay in
                        // _purchases and remain candidates for ProcessLost.
                        needToShowError = true;
                        errorMessages += string.Format("{0}. {1}\n", index++, ValidationErrorMessage(purchase, result, false));
                        break;

                    case PurchaseValidationResult.InvalidUser:
                        // An invalid user adds no message line; it only raises the ban flag.
                        ban = true;
                        break;
                }
            }

            // A ban and listed errors can both occur in one response, giving two ProcessError
            // calls.
            if (ban)
            {
                ProcessError(new FaultDto { Code = -1003 });
            }
            if (needToShowError)
            {
                ProcessError(new FaultDto { Code = -1009 }, errorMessages);
            }
        }

        private string ValidationErrorMessage(Purchase purchase, PurchaseValidationResult result, bool isClosed)
        {
            // Uses the store title when the product is in the catalogue, else the raw product id;
            // isClosed appends " (closed)".
            var offer = Products.Find(p => purchase.ProductId == p.ProductId);
            var title = offer != null ? offer.ReferenceName : purchase.ProductId;

            return string.Format("{0} : {1}", title, result.ToString()) + (isClosed ? " (closed)" : string.Empty);
        }
    }
}
