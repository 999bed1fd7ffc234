/*
 * Copies values as they are between a property and a receiver, in either direction. It writes only
 * when the target's current value differs from the source.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;

namespace Assets.Views.Base.Common.Binding2.TransportBlock
{
    [Serializable]
    public sealed class DirectTransport : TransportBase
    {
        public override void TrySet(PropertyData propertyFrom, ReceiverBase receiverTo)
        {
            // Here oldVal holds the source property's value and newVal the receiver's current
            // value.
            object oldVal = propertyFrom.Property.GetRawValue();
            object newVal = receiverTo.GetReceiverValue();
            // A null receiver value always forwards. An equal value is skipped.
            if (newVal == null || !newVal.Equals(oldVal))
            {
                receiverTo.Receive( oldVal, propertyFrom.Params );
            }
        }

        public override void TrySet(ReceiverBase receiverFrom, PropertyData propertyTo)
        {
            object oldVal = propertyTo.Property.GetRawValue();
            object newVal = receiverFrom.GetReceiverValue();

            // A null property value always accepts the receiver's value.
            if (oldVal == null || !oldVal.Equals(newVal))
            {
                propertyTo.Property.Set(newVal);
            }
        }
    }
}
