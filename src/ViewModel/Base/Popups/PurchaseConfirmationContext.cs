/*
 * Shows a purchase confirmation with missing resources, a text and a button label taken from
 * State. OnClick runs the caller's OnOkClick only when one is set and MiniBankHelper's crystal
 * check returns true, then closes the popup in every case.
 */
namespace Assets.ViewModel.Base.Popups
{
    using Assets.Model.Base.Common.Localization;
    using Assets.Model.Base.Gameplay.Common;
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;
    using Assets.ViewModel.Base.Common.Misc;
    using Assets.ViewModel.Base.Controls;
    using System;
    using Assets.Model.Base.Common.Misc;

    public class PurchaseConfirmationContext : PopupContext<PurchaseConfirmationContext.State>
    {
        public readonly ResourcesContext MissingResources = new ResourcesContext();
        public readonly StringProperty Text = new StringProperty();
        public readonly StringProperty ButtonText = new StringProperty();

        public PurchaseConfirmationContext()
        { }

        protected override void Set()
        {
            MissingResources.Set(CurrentState.Resources, string.Empty);
            Text.Set(CurrentState.Text);
            ButtonText.Set(CurrentState.ButtonText);
        }

        public void ClosePopup()
        {
            Close(false);
        }

        public void OnClick()
        {
            // The check runs only when a callback exists, and the popup closes whether or not the
            // callback ran.
            if ((CurrentState.OnOkClick != null) && MiniBankHelper.CheckAndShowMissingCrystalsPopup(CurrentState.Resources))
                CurrentState.OnOkClick();
            ClosePopup();
        }

        public class State
        {
            public Resources Resources;
            public String Text;
            public String ButtonText;
            public Action OnOkClick;

            /// <summary>
            /// Text and button label get localized defaults at construction, which callers may
            /// overwrite; Resources and OnOkClick start null.
            /// </summary>
            public State()
            {
                ButtonText = Localizer.Instance.Localize("global-app_ok");
                Text = Localizer.Instance.Localize("popup-purchaseConformation-generalDescription");
            }
        }
    }
}
