/*
 * Maps a boolean to one of two colours and sends it to every receiver as a Color property.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.SynchBlock
{
    [Serializable]
    public class TextColorBindingSynchBlock : BooleanBindingSynchBlock
    {
        /// <summary>
        /// FirstColor is used for true and SecondColor for false. A Vector4 converts to Color as
        /// (r, g, b, a).
        /// </summary>
        public Color FirstColor = new Vector4(1f, 0.95f, 0.79f, 1f);
        public Color SecondColor = new Vector4(0.42f, 0.69f, 0.23f, 1f);

        protected override void ApplyNewValue(bool newValue)
        {
            foreach (ReceiverBase receiver in OuterBinding.ReceiverBlock.Receivers)
            {
                // A fresh PropertyData is built for each receiver.
                OuterBinding.TransportBlock.TrySet(new PropertyData() { Property = new Property<Color>(newValue ? FirstColor : SecondColor) }, receiver);
            }
        }
    }
}
