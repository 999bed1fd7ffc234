/*
 * Picks one of the StartOffsets vectors by the bound int or bool property, through
 * MultiValueBinding, and writes it to the assigned LineLayout's StartOffset. OnAwake hands the
 * list to Values and throws if Layout is unassigned, so a missing layout fails at startup instead
 * of on the first change.
 */
using System;
using System.Collections.Generic;
using Assets.Views.Common.Layouts;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
    [AddComponentMenu("Braredex/Bindings/Multi Layout Start Offset Binding"), Obsolete("Not used", true)]
    public class MultiLayoutStartOffsetBinding : MultiValueBinding<Vector2>
    {
        public List<Vector2> StartOffsets;
        public LineLayout Layout;

        protected override void OnAwake()
        {
            this.Values = this.StartOffsets;

            if (this.Layout == null)
            {
                throw new NullReferenceException("LineLayout == null");
            }
        }

        protected override void SetNewValue(Vector2 value)
        {
            if (this.Layout == null)
            {
                return;
            }

            this.Layout.StartOffset = value;
        }
    }
}
