/*
 * Switches the four anchor offsets of the UIWidget on the same GameObject between presets from
 * Anchors, chosen by a bound int index or bool flag. OnAwake finds the widget and throws if it is
 * missing; Bind subscribes to whichever property type matches; OnChange validates the index and
 * passes the chosen Vector4 to SetWidgetAnchor, which rewrites the anchors and applies them.
 */
using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    /// <summary>
    /// Do not use! comparison properties Types (Path: 'int', 'bool')
    /// </summary>
    [AddComponentMenu("Braredex/Bindings/Multi Anchors Binding"), Obsolete("Not used", true)]
    public class MultiAnchorsBinding : NguiBinding
    {
        /// <summary>
        /// List of anchors
        /// X = LeftAnchor
        /// Y = RightAnchor
        /// Z = BottomAnchor
        /// W = TopAnchor
        /// </summary>
        public List<Vector4> Anchors;

        protected Property<int> AnchorIndex;
        protected Property<bool> AnchorFlag;
        protected UIWidget WidgetReceiver;

        protected override void OnAwake()
        {
            this.WidgetReceiver = this.gameObject.GetComponent<UIWidget>();
            if (this.WidgetReceiver == null)
            {
                throw new NullReferenceException("WidgetReceiver == null");
            }
        }

        /// <summary>
        /// Uses plain type casts instead of PropertiesHelper; an int property is subscribed and
        /// returns at once, so AnchorFlag is only tried when the property is not an int property.
        /// </summary>
        protected override void Bind()
        {
            var findedProp = this.FindProperty(this.Path);
            this.AnchorIndex = findedProp as Property<int>;
            if (this.AnchorIndex != null)
            {
                this.AnchorIndex.OnChange += this.OnChange;
                return;
            }

            this.AnchorFlag = findedProp as Property<bool>;
            if (this.AnchorFlag != null)
            {
                this.AnchorFlag.OnChange += this.OnChange;
            }
        }

        protected override void Unbind()
        {
            this.Unsubscribe(ref this.AnchorIndex);
            this.Unsubscribe(ref this.AnchorFlag);
        }

        protected override void OnChange()
        {
            // Returns quietly when nothing is bound or no presets exist, so an empty Anchors list
            // never throws.
            if ((this.AnchorIndex == null && this.AnchorFlag == null) || this.Anchors == null || this.Anchors.Count == 0)
            {
                return;
            }

            int anchorIndex;

            if (this.AnchorIndex != null)
            {
                // Unlike MultiValueBinding there is no fallback index: any value outside 0 to
                // Count - 1 throws.
                anchorIndex = this.AnchorIndex.Value;
                if (anchorIndex < 0 || anchorIndex >= this.Anchors.Count)
                {
                    throw new IndexOutOfRangeException(string.Format("AnchorIndex is out of range! [value={0}] [count={1}]", anchorIndex, this.Anchors.Count));
                }
            }
            else
            {
                // true picks Anchors[0] and false picks Anchors[1], and the flag form requires
                // exactly two presets; a third entry makes it throw.
                anchorIndex = (bool)this.AnchorFlag ? 0 : 1;
                if (this.Anchors.Count != 2)
                {
                    throw new IndexOutOfRangeException("Anchor count != 2");
                }
            }
            this.SetWidgetAnchor(this.Anchors[anchorIndex]);

            base.OnChange();
        }

        /// <summary>
        /// Each side receives one component of the Vector4 as all three absolute offsets in
        /// SetToNearest, with 0, 0 and 1 as the relative values; UpdateAnchors then applies the
        /// four sides to the widget.
        /// </summary>
        protected virtual void SetWidgetAnchor(Vector4 anchors)
        {
            if (WidgetReceiver == null)
            {
                return;
            }
            WidgetReceiver.leftAnchor.SetToNearest(0.0f, 0.0f, 1.0f, anchors.x, anchors.x, anchors.x);
            WidgetReceiver.rightAnchor.SetToNearest(0.0f, 0.0f, 1.0f, anchors.y, anchors.y, anchors.y);
            WidgetReceiver.topAnchor.SetToNearest(0.0f, 0.0f, 1.0f, anchors.w, anchors.w, anchors.w);
            WidgetReceiver.bottomAnchor.SetToNearest(0.0f, 0.0f, 1.0f, anchors.z, anchors.z, anchors.z);
            WidgetReceiver.UpdateAnchors();
        }
    }
}
