/*
 * On click, reads SelectedDateTime from the nearest DateTimeCompoundPicker on this object or its
 * parents and passes it as the command's only argument; with no picker, nothing runs.
 */
using System;
using Assets.Views.Base.Controls.DateTimeSelector;
using Assets.Views.Common.Binding.Commands;

namespace Assets.Views.Base.Common.Binding.Commands
{
    [Obsolete]
    public class NguiOnClickWithDateTimeBinding : NguiCommandBinding
    {
        private void OnClick()
        {
            var dateTimePicker = gameObject.GetComponentInParent<DateTimeCompoundPicker>();
            if (dateTimePicker == null)
            {
                return;
            }

            var dateTime = dateTimePicker.SelectedDateTime;
            InvokeCommand(dateTime);
        }
    }
}
