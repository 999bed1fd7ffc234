/*
 * Backs an optional checkbox in a dialog, filled from a Data object.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using JetBrains.Annotations;

namespace Assets.ViewModel.Base.Popups
{
    public class CheckBoxContext: SimpleContext,
        ISettableContext<CheckBoxContext.Data>
    {
        public readonly BoolProperty Usable       = new BoolProperty();
        public readonly BoolProperty IsChecked    = new BoolProperty();
        public readonly StringProperty Text       = new StringProperty();

        /// <summary>
        /// OnDialogResult is not called here; AlertPopupContext calls it with the clicked result
        /// and the checkbox state at click time.
        /// </summary>
        public class Data
        {
            public bool IsChecked;
            public string Text;
            public Action<DialogResult, bool> OnDialogResult;
        }

        public void Set(Data value)
        {
            // The checkbox is usable only when data exists, its text is non-empty and a result
            // callback is set. Otherwise IsChecked and Text keep whatever values they held before.
            Usable.Set(value != null && !string.IsNullOrEmpty(value.Text) && value.OnDialogResult != null);
            if (!Usable.Value)
                return;
            IsChecked.Set(value.IsChecked);
            Text.Set(value.Text);
        }
    }
}
