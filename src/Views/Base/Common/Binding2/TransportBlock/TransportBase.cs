/*
 * Base for the objects that move values between properties and receivers. Both directions default
 * to doing nothing, so a subclass that overrides one direction ignores the other.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;

namespace Assets.Views.Base.Common.Binding2.TransportBlock
{
    [Serializable]
    public abstract class TransportBase
    {
        public virtual void TrySet(PropertyData propertyFrom, ReceiverBase receiverTo)
        {
        }

        public virtual void TrySet(ReceiverBase receiverFrom, PropertyData propertyTo)
        {
        }
    }
}
