/*
 * Turns an integer index from a property into the item at that index and sends it to the receiver
 * with the property's parameters. Only the property-to-receiver direction is overridden; the
 * reverse uses the empty base method.
 */
using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;

namespace Assets.Views.Base.Common.Binding2.TransportBlock.ListTransport
{
    [Serializable]
    public abstract class ListTransportBase<T> : TransportBase
    {
        public List<T> Items = new List<T>();

        public override void TrySet(PropertyData propertyFrom, ReceiverBase receiverTo)
        {
            // Sources other than Property<int> are ignored without error.
            if ( !(propertyFrom.Property is Property<int>))
            {
                return;
            }

            int lastUsedIndex = (int) propertyFrom.Property.GetRawValue();
            // With 3 items, indexes 0 to 2 are valid and 3 or -1 throws.
            if (lastUsedIndex < 0 || lastUsedIndex >= Items.Count)
            {
                throw new IndexOutOfRangeException(string.Format("ParamIndex is out of range! [value={0}] [count={1}]",lastUsedIndex,Items.Count));
            }

            object oldVal = propertyFrom.Property.GetRawValue();
            object newVal = receiverTo.GetReceiverValue();
            if (newVal == null || !newVal.Equals(oldVal))
            {
                // The receiver gets the item, not the index.
                receiverTo.Receive(Items[lastUsedIndex], propertyFrom.Params);
            }
        }
    }
}
