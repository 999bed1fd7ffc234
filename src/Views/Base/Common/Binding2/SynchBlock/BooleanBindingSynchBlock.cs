using System;
using Assets.Views.Base.Common.Binding2.PropertyBlock;

namespace Assets.Views.Base.Common.Binding2.SynchBlock
{
    /// <summary>
    /// Reads a boolean property and hands its value to ApplyNewValue; a property that is missing
    /// or not boolean counts as false.
    /// </summary>
    [Serializable]
    public abstract class BooleanBindingSynchBlock : SynchronizationBlockBase
    {
        /// <summary>
        /// Applies the first property after each bind, so the view starts from the model's value.
        /// </summary>
        public override void OnChange()
        {
            if (OuterBinding.PropertyBlock.Properties.Count == 0)
            {
                return;
            }
            OnContextPropertyChanged(OuterBinding.PropertyBlock.Properties[0]);
        }

        protected override void OnContextPropertyChanged(PropertyData risedProp)
        {
            object rawValue = risedProp.Property == null ? null : risedProp.Property.GetRawValue();
            ApplyNewValue(rawValue is bool && (bool) rawValue);
        }

        protected abstract void ApplyNewValue(bool newValue);
    }
}
