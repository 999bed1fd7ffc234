using System;
using System.Collections.Generic;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;

namespace Assets.Views.Base.Common.Binding2.SynchBlock
{
    /// <summary>
    /// Sends the property's value with CompareWith and the comparator to every receiver, which
    /// switches camera zoom on or off by the comparison.
    /// </summary>
    [Serializable]
    public class CameraZoomDisableBindingSynchBlock : SynchronizationBlockBase
    {
        public enum ComparatorType
        {
            Boolean,
            Equal,
            Less,
            Greater
        }

        public ComparatorType Type;
        public string CompareWith;

        protected override void OnContextPropertyChanged(PropertyData risedProp)
        {
            if (risedProp.Property == null)
            {
                return;
            }

            foreach (ReceiverBase receiver in OuterBinding.ReceiverBlock.Receivers)
            {
                PropertyData propertyFrom = new PropertyData();
                propertyFrom.Property = risedProp.Property;
                // Read by position: the text to compare with, then the comparator.
                propertyFrom.Params = new List<object>() { CompareWith, Type };
                OuterBinding.TransportBlock.TrySet(propertyFrom, receiver);
            }
        }
    }
}
