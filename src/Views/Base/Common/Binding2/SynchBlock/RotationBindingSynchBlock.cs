/*
 * Turns an integer context value into a rotation about the Z axis, then hands it to
 * SynchronizerBlock to send to every receiver.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.SynchBlock
{
    [Serializable]
    public sealed class RotationBindingSynchBlock : SynchronizerBlock
    {
        protected override void OnContextPropertyChanged(PropertyData risedProp)
        {
            var property = risedProp.Property as IntProperty;
            if (property == null)
            {
                Debug.LogError("The IntProperty have to be here", OuterBinding);
                return;
            }
            var proxyData = new PropertyData();
            // For example, 90 becomes (0, 0, 90). A source that is not an IntProperty is logged
            // and nothing is sent.
            proxyData.Property = new Property<Vector3>(new Vector3(0, 0, property.Value));

            base.OnContextPropertyChanged(proxyData);
        }
    }
}
