/*
 * Sends one boolean to exactly two receivers, each with a different parameter set. The first
 * receiver gets the widget, start alpha, start position and look-at target. The second gets the
 * duration and target alpha.
 */
using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using UnityEngine;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;

namespace Assets.Views.Base.Common.Binding2.SynchBlock
{
    [Serializable]
    public class TweenPositionBindingSynchBlock : BooleanBindingSynchBlock
    {
        public float StartAlpha;
        public Vector3 StartPosition;
        public UIWidget Widget;
        public UIWidget LookAtObject;
        public float Duration;
        public float TargetAlpha;

        protected override void ApplyNewValue(bool newValue)
        {
            List<ReceiverBase> receivers = OuterBinding.ReceiverBlock.Receivers;

            // Receiver order matters: index 0 takes the setup parameters and index 1 the timing.
            // Any other count logs and sends nothing.
            if (receivers.Count != 2)
            {
                Debug.LogError("receivers.Count != 2");
                return;
            }

            PropertyData propertyFrom1 = new PropertyData();
            propertyFrom1.Property = new BoolProperty(newValue);
            // Fixed order: Widget, StartAlpha, StartPosition, LookAtObject.
            propertyFrom1.Params = new List<object>() { Widget, StartAlpha, StartPosition, LookAtObject };
            OuterBinding.TransportBlock.TrySet(propertyFrom1, receivers[0]);

            PropertyData propertyFrom2 = new PropertyData();
            propertyFrom2.Property = new BoolProperty(newValue);
            // Fixed order: Duration, TargetAlpha.
            propertyFrom2.Params = new List<object>() { Duration, TargetAlpha };
            OuterBinding.TransportBlock.TrySet(propertyFrom2, receivers[1]);
        }
    }
}
