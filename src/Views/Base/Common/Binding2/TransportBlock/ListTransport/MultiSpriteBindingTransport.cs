/*
 * List transport of sprite names. It adds a referenced sprite and a link to the owning binding.
 */
using System;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;
using Assets.Views.Controls.Helpers;

namespace Assets.Views.Base.Common.Binding2.TransportBlock.ListTransport
{
    [Serializable]
    public class MultiSpriteBindingTransport : ListTransportBase<string>
    {
        public UISprite ReferencedSprite;

        /// <summary>
        /// Not serialized, so the binding must be assigned at runtime after loading.
        /// </summary>
        [NonSerialized] 
        private Binding _outerBinding;

        public Binding OuterBinding
        {
            get { return _outerBinding; }
            set
            {
                _outerBinding = value;
            }
        }
    }
}
