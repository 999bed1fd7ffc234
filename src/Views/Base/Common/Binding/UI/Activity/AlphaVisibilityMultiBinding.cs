/*
 * Applies the base alpha-visibility rule to each UIRect in Targets in turn, pointing TargetRect at
 * one rect per pass.
 */
using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.UI;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI.Activity
{
    [Obsolete("Not used", true)]
    public class AlphaVisibilityMultiBinding : AlphaVisibilityBindingBase
    {
        public List<UIRect> Targets;

        private UIRect _curRect;

        protected override UIRect TargetRect
        {
            get { return _curRect; }
        }

        protected override void ApplyNewValue(bool newValue)
        {
            if (Targets == null || Targets.Count == 0)
                return;
            foreach (UIRect rect in Targets)
            {
                // TargetRect returns only _curRect, so it is set before each base call; a null
                // entry in Targets makes the base call return early, and the field is cleared to
                // null once the loop ends.
                _curRect = rect;
                base.ApplyNewValue(newValue);
            }
    
            _curRect = null;
        }
    }
}
