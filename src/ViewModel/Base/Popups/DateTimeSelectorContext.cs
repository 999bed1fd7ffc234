/*
 * Time picker popup that shows the state's minute limit and passes a chosen span back through the
 * state's OnOkAction callback.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System;

namespace Assets.ViewModel.Base.Popups {
    public class DateTimeSelectorContext : PopupContext<DateTimeSelectorContext.State> {
        public readonly IntProperty MaxTimeValueInMinutes = new IntProperty();

        protected override void Set() {
            MaxTimeValueInMinutes.Set(CurrentState.MaxMinutesValue);
        }

        public void OnTimeSelected(object arg) {
            // A non-TimeSpan argument becomes null and skips the callback, though the popup still
            // closes.
            var date = arg as TimeSpan?;
            if (CurrentState.OnOkAction != null && date.HasValue) {
                CurrentState.OnOkAction(date);
            }

            OnCloseClick();
        }

        public void OnCloseClick() {
            Close(false);
        }

        public new class State {
            public Action<TimeSpan?> OnOkAction;
            public int MaxMinutesValue;
        }
    }
}
