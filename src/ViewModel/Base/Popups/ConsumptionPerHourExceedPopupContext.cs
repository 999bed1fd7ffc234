/*
 * Confirmation popup saying hourly consumption is exceeded. OK and Cancel report true or false to
 * the caller's SetChoice callback and then close.
 */
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System;

namespace Assets.ViewModel.Base.Popups {
    public class ConsumptionPerHourExceedPopupContext : PopupContext<ConsumptionPerHourExceedPopupContext.State> {
        public readonly StringProperty ConsuptionExceeded = new StringProperty();

        protected override void Set() {
            ConsuptionExceeded.Set(Localizer.Instance.Localize("popups-ConsumptionPerHourExceedPopup-message"));
        }

        public void OnOkClick() {
            // The callback is optional; the popup closes whether or not one was supplied.
            if (CurrentState.SetChoice != null) {
                CurrentState.SetChoice(true);
            }
            ClosePopup();
        }

        public void OnCancelClick() {
            if (CurrentState.SetChoice != null) {
                CurrentState.SetChoice(false);
            }
            ClosePopup();
        }

        public void ClosePopup() {
            Close(false);
        }

        /// <summary>
        /// Hides the base State name so this popup has its own state type.
        /// </summary>
        public new class State {
            public Action<bool> SetChoice;
        }
    }
}
