/*
 * Forwards a boolean to every receiver together with the animator, thumb sprite and container, so
 * receivers can change a slider's direction.
 */
using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;
using Assets.Views.Controls.Bindings;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.SynchBlock
{
    [Serializable]
    public class SliderDirectionBindingSynchBlock : BooleanBindingSynchBlock
    {
        public UIWidget Container;
        public UISprite Thumb;
        public ProgressAnimator Animator;

        protected override void ApplyNewValue(bool newValue)
        {
            PropertyData propertyFrom = new PropertyData();
            propertyFrom.Property = new BoolProperty(newValue);
            // A single PropertyData is shared by all receivers. Its parameter order is Animator,
            // Thumb, Container, and any of them may be unassigned.
            propertyFrom.Params = new List<object>() {Animator, Thumb, Container};
            foreach (ReceiverBase receiver in OuterBinding.ReceiverBlock.Receivers)
            {
                OuterBinding.TransportBlock.TrySet(propertyFrom, receiver);
            }
        }
    }
}
