/*
 * Forwards a boolean to every receiver with the configured flip direction as its only parameter.
 */
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;

namespace Assets.Views.Base.Common.Binding2.SynchBlock
{
    [System.Serializable]
    public class SpriteFlipBindingSynchBlock : BooleanBindingSynchBlock
    {
        public FlipDirection Direction;

        public enum FlipDirection
        {
            Horizontally,
            Vertically
        }

        protected override void ApplyNewValue(bool newValue)
        {
            PropertyData propertyFrom = new PropertyData();
            propertyFrom.Property = new BoolProperty(newValue);
            // The direction is always sent, even for false. The receiver decides what false means.
            propertyFrom.Params = new List<object>() { Direction };
            foreach (ReceiverBase receiver in OuterBinding.ReceiverBlock.Receivers)
            {
                OuterBinding.TransportBlock.TrySet(propertyFrom, receiver);
            }
        }
    }
}
