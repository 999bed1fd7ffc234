/*
 * Carries a control change to a command delegate instead of a value. The receiver's value is
 * passed as the argument when the command takes one.
 */
using System;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;

namespace Assets.Views.Base.Common.Binding2.TransportBlock.CommandTransport
{
    [Serializable]
    public sealed class CommandTransport : TransportBase
    {
        public override void TrySet(ReceiverBase receiverFrom, PropertyData propertyTo)
        {
            if ( propertyTo.Command == null )
            {
                return;
            }
            // The delegate's parameter count chooses the call. Commands with two or more
            // parameters are not invoked at all.
            switch (propertyTo.Command.Method.GetParameters().Length)
            {
                case 0:
                    propertyTo.Command.DynamicInvoke();
                    break;
                case 1:
                    propertyTo.Command.DynamicInvoke(receiverFrom.GetReceiverValue());
                    break;
            }
        }
    }
}
