/*
 * Supplies a single UIRect to the shared alpha-visibility logic in its base class, taking a UIRect
 * from the same GameObject when none is assigned in the inspector.
 */
using System;
using Assets.Views.Common.Binding;
using Assets.Views.Common.Binding.UI;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI.Activity
{
    [Obsolete("Not used", true)]
    public class AlphaVisibilityBinding : AlphaVisibilityBindingBase
    {
        public UIRect Target;

        protected override UIRect TargetRect
        {
            get { return Target; }
        }

        protected override void OnAwake()
        {
            if (!Target)
                Target = GetComponent<UIRect>();
        }
    }
}
