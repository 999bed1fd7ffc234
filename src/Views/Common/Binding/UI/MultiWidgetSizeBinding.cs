/*
 * Resizes the NGUI widget on the same GameObject from a bound property. An int property picks an
 * entry of Sizes by index; a bool property picks entry 1 for true and 0 for false. OnAwake caches
 * the widget and throws if there is none. Bind looks up the property at Path and subscribes only
 * if it holds an int or a bool. Unbind releases both.
 */
using System;
using System.Collections.Generic;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    [AddComponentMenu("Braredex/Bindings/Multi Widget Size Binding")]
    [Obsolete("Not used", true)]
    public class MultiWidgetSizeBinding : NguiBinding
    {
        protected UIWidget WidgetReceiver;
        protected Property<int> SizeIndex;
        protected Property<bool> SizeFlag;

        /// <summary>
        /// The two zero entries give the bool case its indexes 0 and 1 from the start.
        /// </summary>
        public List<Vector2> Sizes = new List<Vector2>(2) { Vector2.zero, Vector2.zero };

        protected void Reset()
        {
            WidgetReceiver = gameObject.GetComponent<UIWidget>();

            // Reset seeds the first two sizes from the widget's current size, and only when the
            // list holds at least two entries.
            if (Sizes.Count > 1)
            {
                Sizes[0] = new Vector2(WidgetReceiver.width, WidgetReceiver.height);
                Sizes[1] = new Vector2(WidgetReceiver.width, WidgetReceiver.height);
            }
        }
        protected override void OnAwake()
        {
            WidgetReceiver = gameObject.GetComponent<UIWidget>();
            
            if(WidgetReceiver == null)
                throw new NullReferenceException("WidgetReceiver == null");
        }
        protected override void Bind()
        {
            Property property = FindProperty(Path);
            if (property == null) 
                return;

            // The int lookup runs first; when it succeeds the bool lookup is skipped, so SizeFlag
            // stays null.
            if(!property.TryGetProperty(out SizeIndex) && !property.TryGetProperty(out SizeFlag)) 
                return;

            property.OnChange += OnChange;
        }
        protected override void Unbind()
        {
            Unsubscribe(ref SizeIndex);
            Unsubscribe(ref SizeFlag);
        }
        protected override void OnChange()
        {
            int sizeIndex;
            if(SizeIndex != null)
            {
                sizeIndex = SizeIndex.Value;
                // For example, with three sizes a value of 2 uses Sizes[2], while 3 or -1 throws.
                if(sizeIndex < 0 || sizeIndex >= Sizes.Count)
                    throw new IndexOutOfRangeException(string.Format("SizeIndex is out of range! [value={0}] [count={1}]", sizeIndex, Sizes.Count));

                SetWidgetSize(Sizes[sizeIndex]);
            }
            else if(SizeFlag != null)
            {
                // True maps to Sizes[1] and false to Sizes[0].
                sizeIndex = SizeFlag.Value ? 1 : 0;
                if (Sizes.Count < 2) 
                    throw new IndexOutOfRangeException(
                        string.Format("Sizes count < 2! [value={0}] [count={1}]", sizeIndex, Sizes.Count));

                SetWidgetSize(Sizes[sizeIndex]);
            }

            base.OnChange();
        }
        protected virtual void SetWidgetSize(Vector2 size)
        {
            if (WidgetReceiver == null) 
                return;
            
            // The casts drop fractions, so a width of 120.7 becomes 120.
            WidgetReceiver.width = (int)size.x;
            WidgetReceiver.height = (int)size.y;
        }
    }
}
