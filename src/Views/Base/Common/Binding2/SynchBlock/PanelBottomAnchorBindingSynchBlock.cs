/*
 * Maps a boolean to one of two integer offsets and sends it to each receiver. The offset goes out
 * as an IntProperty, with TargetObject and Anchor as parameters. OnAwake must cache the binding
 * object's UIPanel first. Without that panel or without TargetObject, ApplyNewValue sends nothing.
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
    public class PanelBottomAnchorBindingSynchBlock : BooleanBindingSynchBlock
    {
        /// <summary>
        /// Side passed to receivers; defaults to Bottom.
        /// </summary>
        public AnchorSides Anchor = AnchorSides.Bottom;

        /// <summary>
        /// Offset1 is sent for true, Offset2 for false.
        /// </summary>
        public int Offset1;
        public int Offset2;

        public GameObject TargetObject;

        /// <summary>
        /// Only checked for presence; it is never passed on.
        /// </summary>
        private UIPanel _uiPanel;

        public enum AnchorSides
        {
            Left,
            Right,
            Top,
            Bottom
        }

        public override void OnAwake()
        {
            _uiPanel = OuterBinding.gameObject.GetComponent<UIPanel>();
        }

        protected override void ApplyNewValue(bool newValue)
        {
            if (_uiPanel == null || TargetObject == null)
            {
                return;
            }

            foreach (ReceiverBase receiver in OuterBinding.ReceiverBlock.Receivers)
            {
                int offsetVal = newValue ? Offset1 : Offset2;
                PropertyData propertyFrom = new PropertyData();
                propertyFrom.Property = new IntProperty(offsetVal);
                // Parameter order is fixed: the object first, the side second.
                propertyFrom.Params = new List<object>() { TargetObject, Anchor };

                OuterBinding.TransportBlock.TrySet(propertyFrom, receiver);
            }
        }
    }
}
