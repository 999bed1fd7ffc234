/*
 * Turns DialogResult values into localized button captions and back, and splits a flag combination
 * of results into single buttons. TextsPreset maps each result to a localization key, and Name
 * localizes that key. FetchButtons splits flags, FetchButtonsName combines both steps, and
 * FetchErrorDialogResultByButtonText searches the captions for a matching result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;

namespace Assets.ViewModel.Base.Popups
{
    public static class DialogResultExt
    {
        /// <summary>
        /// The field is public and not readonly, so changing its entries at run time affects every
        /// caption built afterwards.
        /// </summary>
        public static   Dictionary<DialogResult, string> TextsPreset =
            new Dictionary<DialogResult, string>
            {
                {DialogResult.None, string.Empty},
                {DialogResult.Ok, "global-app_ok"},
                {DialogResult.Cancel, "global-app_cancel"},
                {DialogResult.Yes, "global-app_yes"},
                {DialogResult.No, "global-app_no"},
                {DialogResult.BuyBoosts, "forms-boost-buyBoosts"},
                {DialogResult.GoToBuildingShop, "forms-radar-radarMissingGoToBuildingShop"}, //текст кнопки
                {DialogResult.Retry, "global-app_retry"},
                {DialogResult.Continue, "forms-login-continueGame"},
                {DialogResult.Abort, "global-app_abort"},
                {DialogResult.Relogin, "global-app_relogin"},
                {DialogResult.Support, "forms-login-support"},
                {DialogResult.Download, "global-app_download"},
                {DialogResult.ByForCrystals, "forms-formBlackMarket-specialOfferItemRendererView-buy"},
                {DialogResult.GoToBlackMarket, "forms-common_black_market"},
                {DialogResult.GoToDepository, "forms-ItemsStorageForm"},
                {DialogResult.GoToBank, "forms-formBank_bank"},
                {DialogResult.RateNo, "appRater-rateAlert_cancelText" },
                {DialogResult.RateYes, "appRater-rateAlert_okText" },
                {DialogResult.RateDislikeNo, "appRater-dislikeAlert_cancelText" },
                {DialogResult.RateDislikeYes, "appRater-dislikeAlert_okText" },
                {DialogResult.RateEnjoyNo, "appRater-enjoyAlert_cancelText" },
                {DialogResult.RateEnjoyYes, "appRater-enjoyAlert_okText" },
                {DialogResult.ConntectToFb, "forms-settingsForm-connet_with_facebook" },
                {DialogResult.GoToGlobalMissions, "forms-formGlobalMissions"}

            };

        /// <summary>
        /// Uses the dictionary indexer, so a result with no entry in TextsPreset throws
        /// KeyNotFoundException.
        /// </summary>
        public static string Name(this DialogResult result)
        {
            return Localization.Get(TextsPreset[result]);
        }

        public static DialogResult[] FetchButtons(this DialogResult buttons)
        {
            var list = new List<DialogResult>();
            // Enum.GetValues returns the values sorted by magnitude, which fixes the button order.
            var values = Enum.GetValues(typeof (DialogResult)) as DialogResult[];

            foreach (DialogResult v in values)
            {
                if (v == DialogResult.None)
                    continue;

                // A value is added when it shares any bit with buttons, so Ok | Cancel returns
                // both Ok and Cancel. None is skipped explicitly.
                if ((buttons & v) > 0)
                    list.Add(v);
            }

            return list.ToArray();
        }

        public static string[] FetchButtonsName(this DialogResult buttons)
        {
            return FetchButtons(buttons).Select(Name).ToArray();
        }

        /// <summary>
        /// Compares against captions in the current language and returns the first match in value
        /// order, or None if nothing matches. Because Name is called for every enum value in turn,
        /// a value missing from TextsPreset throws before the search can finish.
        /// </summary>
        public static DialogResult FetchErrorDialogResultByButtonText(string buttonText)
        {
            var values = Enum.GetValues(typeof(DialogResult)) as DialogResult[];

            foreach (DialogResult v in values)
            {
                if (v.Name() == buttonText)
                    return v;
            }

            return DialogResult.None;
        }
    }
}
