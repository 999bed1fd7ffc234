/*
 * Starts in-app purchases through the payments model and turns their outcomes into dialogs. A
 * product is looked up by id or bundle id. TryPurchaseItem then receives two callbacks: one
 * reporting success with a granted flag, and one that shows a ban, busy or temporarily-unavailable
 * message.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Popups;
using static Assets.ViewModel.Base.Popups.ButtonContext;

namespace Assets.ViewModel.Base.Common.Misc
{
    public static class PurchaseHelper
    {
        /// <summary>
        /// An id with no case-insensitive match ends here with no dialog.
        /// </summary>
        public static void TryPurchase(string productId)
        {
            var product = FindProduct(productId);
            if (product == null)
            {
                return;
            }

            TryPurchase(product);
        }

        public static void TryPurchase(IapProduct product)
        {
            if (product == null)
            {
                return;
            }

            AppModel.Payments.TryPurchaseItem(product,
                (success, granted) =>
                {
                    // Only a failure shows a dialog, and the granted flag picks which of two
                    // localized messages it shows.
                    if (!success)
                    {
                        AppViewModel.Dialogs.OpenMessageBox(granted ? Localizer.Instance.Localize("forms-settings-profile-googlePlayServiceLoginError")
                                                                                        : Localizer.Instance.Localize("forms-settings-profile-googlePlayServiceNotGranted"),
                                                                                        DialogResult.Ok);
                    }
                },
                               () =>
                               {
                                   // A ban time takes priority. The message shows the time still
                                   // remaining, the ban time minus the server's UTC now, in the
                                   // three-value date format.
                                   var banTime = AppModel.Payments.BanUntilTime;
                                   if (banTime != null)
                                   {
                                       AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms–formBank_buyControl_depositsWasBlocked_error", DateFormatHelper.GetDateTimeString(banTime.Value - AppModel.ServerTime.UtcNow, DateFormatModes.ThreeValues)),
                                                                                DialogResult.Ok,
                                                                                false,
                                                                                null,
                                                                                null,
                                                                                false);
                                   }
                                   else
                                   {
                                       // While payments are busy, a server-error notification is
                                       // pushed instead of any dialog.
                                       if (AppModel.Payments.IsBusy)
                                       {
                                           AppModel.Notifications.Push("error_request_not_processed_text",
                                               NotificationGroupId.ServerError);
                                           return;
                                       }

                                       // Otherwise a Continue/Support dialog is shown, and
                                       // choosing Support opens the support form.
                                       AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-formBank-temporarily_unavailable"), new[]
            {
                new AlertButtonData
                {
                    Type = DialogResult.Continue
                },
                new AlertButtonData
                {
                    Type = DialogResult.Support
                }
            },  result =>
            {
                if (result == DialogResult.Support)
                {
                    AppViewModel.KayakoSupport.OpenSupportForm();
                }
            });
                                   }
                               });
        }

        /// <summary>
        /// Returns the first product whose id matches under ordinal, case-ignoring comparison, or
        /// null when none does.
        /// </summary>
        public static IapProduct FindProduct(string id)
        {
            return AppModel.Payments.Products.FirstOrDefault(p => string.Compare(p.ProductId, id, StringComparison.OrdinalIgnoreCase) == 0);
        }


        /// <summary>
        /// Matches the bundle id exactly and returns null when no product has it.
        /// </summary>
        public static IapProduct FindProduct(int paymentBundleId)
        {
            return AppModel.Payments.Products.FirstOrDefault(p => p.PaymentBundleId == paymentBundleId);
        }
    }
}
