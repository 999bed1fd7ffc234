/*
 * Cross-promotion popup showing the promo's call-to-action text and image URL; proceeding opens
 * the destination link and closes the popup.
 */
using Assets.Model.Base.Common.CrossPromo;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.ViewModel.Base.Popups {
    public class CrossPromoPopupContext : PopupContext<CrossPromoPopupContext.State> {
        public readonly StringProperty CallToAction = new StringProperty();
        public readonly StringProperty TextureUrl = new StringProperty();

        protected override void Set() {
            // Both values come from the state's CrossPromo, so the state and its CrossPromo must
            // be non-null when the popup is set.
            CallToAction.Set(CurrentState.CrossPromo.CallToAction);
            TextureUrl.Set(CurrentState.CrossPromo.TextureUrl);
        }

        public void OnProceedClick() {
            // Unity's Application.OpenURL opens the link outside the game before the popup closes.
            Application.OpenURL(CurrentState.CrossPromo.DestinationUrl);
            ClosePopup();
        }

        public void ClosePopup() {
            Close(false);
        }

        public new class State {
            public CrossPromo CrossPromo;
        }
    }
}
