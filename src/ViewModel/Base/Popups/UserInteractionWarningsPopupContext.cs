/*
 * Lists the warnings of a user-interaction check as numbered rows and reports the answer back
 * through a callback. Set turns each warning into a short text row, numbered from 1, with IsLast
 * marking the final row. Both buttons close the popup before they invoke the optional callback
 * with Ok or Cancel.
 */
namespace Assets.ViewModel.Base.Popups
{
    using System;
    using System.Collections.Generic;
    using Assets.Model.Base.Gameplay.UserInteractions;
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;

    public class WarningItemContext : SimpleContext
    {
        public readonly IntProperty Index = new IntProperty();
        public readonly StringProperty Message = new StringProperty();
        public readonly BoolProperty IsLast = new BoolProperty();

        public WarningItemContext()
        { }

        public WarningItemContext Set(int index, string message, bool isLast)
        {
            // The stored index is 1-based for display, while the caller passes a 0-based one.
            Index.Set(index + 1);
            Message.Set(message);
            IsLast.Set(isLast);
            return this;
        }
    }

    public class UserInteractionWarningsPopupContext : PopupContext<UserInteractionWarningsPopupContext.State>
    {
        public readonly Collection<WarningItemContext> Warnings = new Collection<WarningItemContext>();

        public UserInteractionWarningsPopupContext()
        { }

        protected override void Set()
        {
            var warnings = new List<WarningItemContext>(CurrentState.Result.Warnings.Count);
            int index = 0;
            foreach (var w in CurrentState.Result.Warnings)
            {
                // With 3 warnings, the rows are numbered 1, 2 and 3, and only the third has IsLast
                // set.
                warnings.Add(new WarningItemContext().Set(index, UserInteractionsWarningResult.GetWarningTextShort(w), index + 1 == CurrentState.Result.Warnings.Count));
                ++index;
            }
            Warnings.Set(warnings);
        }

        public void OnOkButton()
        {
            // The popup is closed before the callback runs; a null callback just closes it.
            ClosePopup();
            if (CurrentState.Callback != null)
                CurrentState.Callback(DialogResult.Ok);
        }

        public void OnCancelButton()
        {
            ClosePopup();
            if (CurrentState.Callback != null)
                CurrentState.Callback(DialogResult.Cancel);
        }

        public void ClosePopup()
        {
            Close(true);
        }

        public class State
        {
            public UserInteractionsWarningResult Result;
            public Action<DialogResult> Callback;
        }
    }
}
