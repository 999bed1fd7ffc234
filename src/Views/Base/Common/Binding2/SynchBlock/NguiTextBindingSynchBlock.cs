/*
 * Turns the first bound property's value into formatted text and sends it to every receiver as a
 * string. OnContextPropertyChanged builds the text and ApplyNewValue delivers it through the
 * transport. OnControlPropertyChanged writes a receiver's value back into a string property. While
 * it does, the _ignoreChanges flag stops context notifications from being handled.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;
using Assets.Views.Common.Binding.Utils;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.SynchBlock
{
    [Serializable]
    public class NguiTextBindingSynchBlock : SynchronizationBlockBase
    {
        /// <summary>
        /// Composite format in which {0} takes the value's text. It goes through
        /// NguiUtils.LocalizeFormat before use. With "{0}" and a value of 12, receivers get "12".
        /// </summary>
        public string Format = "{0}";

        public bool Escape;
        public bool IsLabelReceiverSupportEncoding;

        private string _notNotifiedValue;
        private bool _canSet;
        private bool _ignoreChanges;

        public override void OnChange()
        {
            // Reads index 0, so PropertyBlock must hold at least one property. After re-pushing
            // it, the binding's own BaseOnChange runs.
            OnContextPropertyChanged(OuterBinding.PropertyBlock.Properties[0]);
            OuterBinding.BaseOnChange();
        }

        protected virtual string LocalizedFormat
        {
            get { return NguiUtils.LocalizeFormat(Format); }
        }

        protected override void OnContextPropertyChanged(PropertyData risedProp)
        {
            if (_ignoreChanges)
            {
                return;
            }

            // A missing property or a null raw value gives an empty string, so receivers get
            // Format with nothing in place of {0}.
            string result = string.Empty;

            if (risedProp.Property != null && risedProp.Property.GetRawValue() != null)
            {
                result = risedProp.Property.GetRawValue().ToString();
            }
            // Escaping happens only when both flags are set.
            if (Escape && IsLabelReceiverSupportEncoding)
            {
                result = NGUIText.EscapeString(result);
            }

            ApplyNewValue(string.Format(LocalizedFormat, result));
        }

        protected override void OnControlPropertyChanged(ReceiverBase risedReceiver)
        {
            // Set before writing so that the property's change notification, raised by the write,
            // is not pushed straight back to the receivers.
            _ignoreChanges = true;
            PropertyData bindwaleProps = OuterBinding.PropertyBlock.Properties[0];
            Property bindableProp = bindwaleProps.Property;
            // Write-back goes through the transport only when the property exists, is not a
            // NotFoundProperty and holds a string.
            if (bindableProp == null  || bindwaleProps.Property is NotFoundProperty || bindableProp.GetNestedType() != typeof(string))
            {
                PropertyData propertyData = new PropertyData();
                propertyData.Property = new StringProperty(risedReceiver.GetReceiverValue().ToString());
                OnContextPropertyChanged(propertyData);
            }
            else
            {
                OuterBinding.TransportBlock.TrySet(risedReceiver, bindwaleProps);
            }
            _ignoreChanges = false;
        }

        /// <summary>
        /// Virtual so subclasses can change delivery. One StringProperty wrapper is built and
        /// shared by all receivers in the loop.
        /// </summary>
        protected virtual void ApplyNewValue(string newValue)
        {
            PropertyData propertyFrom = new PropertyData();
            propertyFrom.Property = new StringProperty(newValue);
            foreach (ReceiverBase receiver in OuterBinding.ReceiverBlock.Receivers)
            {
                OuterBinding.TransportBlock.TrySet(propertyFrom, receiver); 
            }
        }
    }
}
