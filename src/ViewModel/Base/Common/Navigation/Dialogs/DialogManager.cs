using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Common.Navigation.Dialogs
{
    /// <summary>
    /// Message boxes and the shortage prompts, all shown as the alert popup of the alerts layer, so
    /// a box opened while another is up waits behind it.
    /// </summary>
    public class DialogManager
    {
        private const string NotEnoughKey = "model-logic-errorManager-notEnoughResources";

        private readonly PopupManager _alerts;

        public DialogManager(PopupManager alerts)
        {
            _alerts = alerts;
        }

        /// <summary>
        /// buttons is a set of flags, shown in enum order. With skipSingleButton a lone button is
        /// left out, so such a box is only closed by its cross or a touch outside.
        /// </summary>
        public void OpenMessageBox(string message, DialogResult buttons = DialogResult.Ok, bool cancelableByCross = true,
            Action<DialogResult> callback = null, string additionalMessage = null, bool cancelableByOutOfFrameTouch = true,
            bool skipSingleButton = false)
        {
            if (skipSingleButton && buttons.FetchButtons().Length == 1)
            {
                buttons = DialogResult.None;
            }

            Open(new AlertPopupContext.State
            {
                MainMessage = message,
                AdditionalMessage = additionalMessage,
                Buttons = buttons,
                CancelableByCross = cancelableByCross,
                CancelableByOutOfFrameTouch = cancelableByOutOfFrameTouch,
                OnDialogResult = callback
            });
        }

        /// <summary>
        /// Buttons are shown in the given order. resources is the price block and missingResources
        /// the part of it the player lacks; onRefresh runs on each normalization while the box is up.
        /// </summary>
        public void OpenMessageBox(string message, ButtonContext.AlertButtonData[] buttons, Action<DialogResult> callback = null,
            Resources resources = null, string additionalMessage = null, bool cancelableByCross = true,
            bool cancelableByOutOfFrameTouch = true, CheckBoxContext.Data checkBoxData = null, int constractionItems = 0,
            int techResearchItems = 0, string title = "", Action<AlertPopupContext, UserReadContext> onRefresh = null,
            Resources missingResources = null)
        {
            Open(new AlertPopupContext.State
            {
                TitleText = title,
                MainMessage = message,
                AdditionalMessage = additionalMessage,
                OrderedButtons = buttons,
                CancelableByCross = cancelableByCross,
                CancelableByOutOfFrameTouch = cancelableByOutOfFrameTouch,
                CheckBoxData = checkBoxData,
                ConstractionItems = constractionItems,
                TechResearchItems = techResearchItems,
                Resources = resources,
                MissingResources = missingResources,
                OnNormalize = onRefresh,
                OnDialogResult = callback
            });
        }

        public void OpenMessageBox(string message, ButtonContext.AlertButtonData first, ButtonContext.AlertButtonData second, Action<DialogResult> callback)
        {
            OpenMessageBox(message, new[] { first, second }, callback);
        }

        /// <summary>
        /// There is no system dialog here, so the box is the game's own alert with the header as its
        /// title; like a system dialog it ignores touches outside it.
        /// </summary>
        public void OpenNativeMessageBox(string header, string message, DialogResult buttons, Action<DialogResult> callback = null)
        {
            var buttonsData = buttons.FetchButtons().Select(b => new ButtonContext.AlertButtonData { Type = b }).ToArray();
            OpenNativeMessageBox(header, message, buttonsData, callback);
        }

        public void OpenNativeMessageBox(string header, string message, ButtonContext.AlertButtonData[] buttons, Action<DialogResult> callback = null)
        {
            OpenMessageBox(message, buttons, callback, cancelableByOutOfFrameTouch: false, title: header);
        }

        /// <summary>
        /// Offers the missing resources for crystals at the black market rate: only what is really
        /// missing, as a resource held beyond the price comes in negative. On agreement the
        /// crystals are checked again and the callback gets the missing resources and their price,
        /// or the crystals prompt comes up instead.
        /// </summary>
        public void ShowMissingResourcesPopup(Resources missingResources, Action<Resources, Resources> callback)
        {
            missingResources = missingResources.GetRealMissingResources();
            Resources price;
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                price = user.BlackMarket.GetResourcesPrice(missingResources);
            }

            var buttons = new[]
            {
                new ButtonContext.AlertButtonData { Type = DialogResult.ByForCrystals, ColorType = ButtonContext.ButtonColorType.Crystal, GoldMoney = price.GoldMoney },
                new ButtonContext.AlertButtonData { Type = DialogResult.Cancel }
            };
            OpenMessageBox(Localizer.Instance.Localize(NotEnoughKey), buttons, result =>
            {
                if (result == DialogResult.ByForCrystals && MiniBankHelper.CheckAndShowMissingCrystalsPopup(price))
                {
                    callback(missingResources, price);
                }
            }, missingResources, missingResources: missingResources);
        }

        public void ShowMissingCrystalsPopup(Resources missingResources)
        {
            OpenShortage(DialogResult.GoToBank, FormType.BankFormTDR, missingResources, 0, 0);
        }

        /// <summary>
        /// Work permits and booklets are shown in the items block of the alert; both are sold at the
        /// black market.
        /// </summary>
        public void ShowMissingItemsPopup(int count, ItemTypeId itemType)
        {
            OpenShortage(DialogResult.GoToBlackMarket, FormType.BlackMarketForm, null,
                itemType == ItemTypeId.ConstractionItem ? count : 0,
                itemType == ItemTypeId.TechResearchItem ? count : 0);
        }

        public void ShowIsNotEnoughMissilesPopup()
        {
            OpenShortage(DialogResult.GoToBlackMarket, FormType.BlackMarketForm, null, 0, 0);
        }

        private void OpenShortage(DialogResult goTo, FormType form, Resources missingResources, int constractionItems, int techResearchItems)
        {
            var buttons = new[]
            {
                new ButtonContext.AlertButtonData { Type = goTo },
                new ButtonContext.AlertButtonData { Type = DialogResult.Cancel }
            };
            OpenMessageBox(Localizer.Instance.Localize(NotEnoughKey), buttons, result =>
            {
                if (result == goTo)
                {
                    AppViewModel.Forms.Open(form);
                }
            }, missingResources, missingResources: missingResources, constractionItems: constractionItems, techResearchItems: techResearchItems);
        }

        private void Open(AlertPopupContext.State state)
        {
            _alerts.Open(PopupType.AlertPopup, state);
        }
    }
}
