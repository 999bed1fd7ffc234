using System;

namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    /// <summary>
    /// Carries no value: each Set always notifies OnChange and the pending bindings.
    /// </summary>
    public class TriggerProperty : Property
    {
        public override object GetRawValue()
        {
            return null;
        }

        public override Type GetNestedType()
        {
            return null;
        }

        public override void Set(object value)
        {
            Set();
        }

        public void Set()
        {
            OnValueChanged();
        }
    }
}
