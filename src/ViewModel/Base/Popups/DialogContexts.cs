using System;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms;
using JetBrains.Annotations;
using System.Collections.Generic;

namespace Assets.ViewModel.Base.Popups
{
    /// <summary>
    /// One alert button. A click reports the DialogResult it was built with.
    /// </summary>
    public class ButtonContext: SimpleContext
    {
        public enum ButtonColorType
        {
            Orange,
            Crystal
        }

        public class AlertButtonData
        {
            public DialogResult Type;
            public ButtonColorType ColorType;
            public double GoldMoney;
            public string ButtonCaption = null;
            public bool WarningBadge = false;
        }

        public Action<DialogResult> OnClicked;

        public readonly StringProperty Text = new StringProperty();
        public ButtonColorType ColorType = ButtonColorType.Orange;
        public readonly BoolProperty WarningBadge = new BoolProperty();

        public readonly ResourceContext GoldMoney = new ResourceContext(true);

        readonly DialogResult _type;

        public ButtonContext(DialogResult type)
        {
            Text.Set(type.Name());
            _type = type;
        }

        public ButtonContext(AlertButtonData data)
        {
            // A custom caption takes precedence; without one the localized name of the type is
            // used.
            Text.Set(string.IsNullOrEmpty(data.ButtonCaption) ? data.Type.Name() : data.ButtonCaption);
            _type = data.Type;
            ColorType = data.ColorType;
            GoldMoney.SetValue(data.GoldMoney, true, string.Empty);
            WarningBadge.Set(data.WarningBadge);
        }

        public void OnClick()
        {
            if (OnClicked != null)
                OnClicked(_type);
        }
    }

    /// <summary>
    /// Generic alert popup with a title, messages, buttons, an optional checkbox and resource
    /// costs.
    /// </summary>
    public class AlertPopupContext : PopupContextRefreshable<AlertPopupContext.State>
    {
        public class State
        {
            public string TitleText     = string.Empty;
            public string MainMessage   = string.Empty;
            public string AdditionalMessage = null;

            public CheckBoxContext.Data CheckBoxData = null;

            /// <summary>
            /// Flag set used only when OrderedButtons is empty.
            /// </summary>
            public DialogResult Buttons = DialogResult.Ok;
            public ButtonContext.AlertButtonData[]  OrderedButtons = new ButtonContext.AlertButtonData[0];
            public bool CancelableByCross = true;
            public bool CancelableByOutOfFrameTouch = true;

            public System.Action<DialogResult> OnDialogResult  = null;

            public int              ConstractionItems           = 0;
            public int              TechResearchItems           = 0;
            public Resources        Resources                   = null;
            public Resources        MissingResources            = null;
            public Action<AlertPopupContext,UserReadContext>  OnNormalize             = null;

        }

        public readonly BoolProperty CancelableByCross = new BoolProperty();
        public readonly BoolProperty CancelableByOutOfFrameTouch = new BoolProperty();

        public readonly StringProperty TitleText = new StringProperty();
        public readonly StringProperty MainMessage = new StringProperty();
        public readonly StringProperty AdditionalMessage = new StringProperty();
        public readonly BoolProperty AdditionalMessageExist = new BoolProperty(false);

        public readonly Collection<ButtonContext> Buttons = new Collection<ButtonContext>();

        public readonly ResourcesContext Resources  = new ResourcesContext();
        public readonly CheckBoxContext CheckBox    = new CheckBoxContext();

        protected override void Set()
        {
            CancelableByCross.Set(CurrentState.CancelableByCross);
            CancelableByOutOfFrameTouch.Set(CurrentState.CancelableByOutOfFrameTouch);

            TitleText.Set(CurrentState.TitleText);
            MainMessage.Set(CurrentState.MainMessage);
            // Null is shown as empty text and also hides the additional message block.
            AdditionalMessage.Set(CurrentState.AdditionalMessage ?? string.Empty);
            AdditionalMessageExist.Set(!string.IsNullOrEmpty(CurrentState.AdditionalMessage));
            Buttons.Set(FetchButtonsContexts());
            Resources.Set(CurrentState.Resources ,string.Empty, CurrentState.MissingResources);
            CheckBox.Set(CurrentState.CheckBoxData);
            Resources.SetConstructionItems(CurrentState.ConstractionItems, true, string.Empty);
            Resources.SetTechResearchItems(CurrentState.TechResearchItems, true, string.Empty);
        }

        protected override void Subscribe(UserReadContext user)
        {
            // Normalize events are subscribed only when a handler is supplied, so OnNormalize is
            // not null when RefreshOnNormalized runs.
            if(CurrentState.OnNormalize != null)
                Subscriber.EnableOnNormalized();
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            CurrentState.OnNormalize.NullSafeInvoke(this, user);
        }

        List<ButtonContext> FetchButtonsContexts()
        {
            var list = new List<ButtonContext>();

            // Explicit ordered buttons take precedence over the Buttons flags.
            if (CurrentState.OrderedButtons.Length > 0)
            {
                foreach (var b in CurrentState.OrderedButtons)
                {
                    var cxt = new ButtonContext(b);
                    // Reads the checkbox when the button is clicked, not when it is created, so
                    // the user's latest choice is passed on.
                    cxt.OnClicked += result => OnButtonClicked(result, CheckBox.IsChecked);
                    list.Add(cxt);
                }
            }
            else
            {
                var buttons = CurrentState.Buttons.FetchButtons();

                foreach (var b in buttons)
                {
                    var cxt = new ButtonContext(b);
                    cxt.OnClicked += (result => OnButtonClicked(result, CheckBox.IsChecked));
                    list.Add(cxt);
                }
            }

            return list;
        }

        private void OnButtonClicked(DialogResult type, bool isChecked)
        {
            // The popup closes before any callback runs. The checkbox callback runs before the
            // main result callback.
            Close(true);

            if (CurrentState.CheckBoxData != null && CurrentState.CheckBoxData.OnDialogResult != null)
                CurrentState.CheckBoxData.OnDialogResult(type, isChecked);
            if (CurrentState.OnDialogResult != null)
                CurrentState.OnDialogResult(type);
        }

        [PublicAPI]
        public void ClosePopup()
        {
            // CancelAlert reports None only when the popup can be cancelled by the cross;
            // otherwise it just closes without a result.
            Close(true);
            CancelAlert();
        }

        public void CancelAlert()
        {
            if(CancelableByCross)
                OnButtonClicked(DialogResult.None, CheckBox.IsChecked);
        }

        /// <summary>
        /// A touch outside the frame counts as None only when that kind of cancel is allowed.
        /// </summary>
        public void OutOfFrameClicked()
        {
            if (CancelableByOutOfFrameTouch)
                OnButtonClicked(DialogResult.None, CheckBox.IsChecked);
        }
    }
}
