/*
 * Relays changes in both directions through the binding's TransportBlock. A context change goes to
 * every receiver and a control change to every property. The transport decides conversion and
 * whether each write happens.
 */
using System.Collections.Generic;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;

namespace Assets.Views.Base.Common.Binding2.SynchBlock
{
    [System.Serializable]
    public class SynchronizerBlock : SynchronizationBlockBase
    {
        protected override void OnContextPropertyChanged(PropertyData risedProp)
        {
            List<ReceiverBase> receivers = OuterBinding.ReceiverBlock.Receivers;
            for (int i = 0; i < receivers.Count; ++i)
            {
                // The same PropertyData goes to each receiver in list order.
                OuterBinding.TransportBlock.TrySet(risedProp, receivers[i]);
            }
        }

        protected override void OnControlPropertyChanged(ReceiverBase risedReceiver)
        {
            List<PropertyData> properties = OuterBinding.PropertyBlock.Properties;
            for (int i = 0; i < properties.Count; ++i)
            {
                // Every property gets the receiver's value, not only the first one.
                OuterBinding.TransportBlock.TrySet(risedReceiver, properties[i]);
            }
        }
    }
}
