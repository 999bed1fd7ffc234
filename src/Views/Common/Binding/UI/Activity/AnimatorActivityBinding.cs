/*
 * Enables or disables an Animator according to the bound boolean, taking the Animator from the
 * same GameObject when none is assigned. With no Animator at all, values are ignored.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI.Activity
{
    [Obsolete("Not used", true)]
    public class AnimatorActivityBinding : NguiBooleanBinding
    {
        public Animator Animator;

        protected override void OnAwake()
        {
            if (Animator == null)
            {
                Animator = GetComponent<Animator>();
            }
        }

        protected override void ApplyNewValue(bool newValue)
        {
            if (Animator != null)
            {
                Animator.enabled = newValue;
            }
        }
    }
}
