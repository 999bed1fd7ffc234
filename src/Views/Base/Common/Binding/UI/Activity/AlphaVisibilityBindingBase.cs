/*
 * Turns a bound boolean into full or zero alpha on whatever UIRect the subclass exposes through
 * TargetRect, and activates an inactive GameObject when the value becomes true.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.UI;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI.Activity
{
    [Obsolete("Not used", true)]
    public abstract class AlphaVisibilityBindingBase : NguiBooleanBinding
    {

        protected abstract UIRect TargetRect { get; }

        protected override void ApplyNewValue(bool newValue)
        {
            if(!TargetRect)
                return;
            // An inactive object stays inactive on false, so hiding it never touches alpha;
            // showing it first activates the object and then sets alpha to 1.
            if (!TargetRect.gameObject.activeSelf)
            {
                if (newValue)
                {
                    TargetRect.gameObject.SetActive(true);
                }
                else
                {
                    return;
                }
            }
            TargetRect.alpha = newValue ? 1f : 0f;
        }
    }
}
