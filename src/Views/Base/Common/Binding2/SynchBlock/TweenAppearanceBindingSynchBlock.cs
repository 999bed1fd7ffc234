/*
 * For each receiver, picks its appearance tweener for true or its disappearance tweener for false.
 * The boolean and the chosen tweener are then sent through the transport. Every receiver must be a
 * TweenAppearanceBindingReceiver.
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
    public class TweenAppearanceBindingSynchBlock : BooleanBindingSynchBlock
    {
        protected override void ApplyNewValue(bool newValue)
        {
            List<ReceiverBase> receivers = OuterBinding.ReceiverBlock.Receivers;
            for ( int i = 0; i < receivers.Count; ++i )
            {
                TweenAppearanceBindingReceiver bindingReceiver = receivers[i] as TweenAppearanceBindingReceiver;
                // On the first receiver of another type, it logs and returns. Earlier receivers
                // have already been updated and later ones are skipped.
                if (bindingReceiver == null)
                {
                    Debug.LogError("There have to be an ActivityBindingReceiver", OuterBinding);
                    return;
                }

                // Each receiver supplies its own tweeners, so each gets a tweener of its own.
                UITweener tweener = newValue ? bindingReceiver.AppearanceTweener : bindingReceiver.DisappearanceTweener;

                PropertyData propertyFrom = new PropertyData();
                propertyFrom.Property = new BoolProperty(newValue);
                propertyFrom.Params = new List<object> { tweener };

                OuterBinding.TransportBlock.TrySet(propertyFrom, bindingReceiver);
            }
        }
    }
}
