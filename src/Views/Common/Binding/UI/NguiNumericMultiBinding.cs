/*
 * Numeric multi-property binding that gathers double values through a NumericPropertiesHelper and
 * passes the current array to the subclass's ApplyNewValue on every change.
 */
using System;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;

namespace Assets.Views.Common.Binding.UI
{
    [Serializable]
    public abstract class NguiNumericMultiBinding : NguiMultiPropertiesBinding<double>
    {
        protected NguiNumericMultiBinding() {}

        protected override PropertiesHelper<double> CreateHelper()
        {
            return new NumericPropertiesHelper();
        }
        protected abstract void ApplyNewValue(double[] values);
        protected override void OnChange()
        {
            // Subclasses get the values before the base change handling runs.
            ApplyNewValue(Values);
            BaseOnChange();
        }
    }
}
