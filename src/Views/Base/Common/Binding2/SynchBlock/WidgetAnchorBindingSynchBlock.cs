/*
 * Sends a boolean to every receiver with the target's transform, the anchor side and an offset
 * chosen by the boolean.
 */
using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.SynchBlock
{
    [Serializable]
    public class WidgetAnchorBindingSynchBlock : BooleanBindingSynchBlock
    {
        public AnchorType Anchor;
        public int Offset1;
        public int Offset2;

        public GameObject TargetObject;

        public enum AnchorType
        {
            TopAnchor,
            BottomAnchor,
            LeftAnchor,
            RightAnchor,
        }

        protected override void ApplyNewValue(bool newValue)
        {
            foreach (ReceiverBase receiver in OuterBinding.ReceiverBlock.Receivers)
            {
                PropertyData propertyFrom = new PropertyData();
                propertyFrom.Property = new BoolProperty(newValue);
                // TargetObject must be assigned, because its transform is read for every receiver.
                // Offset1 is sent for true, Offset2 for false.
                propertyFrom.Params = new List<object>() {TargetObject.transform, Anchor, newValue ? Offset1 : Offset2};
                OuterBinding.TransportBlock.TrySet(propertyFrom, receiver);
            }
        }
    }
}
