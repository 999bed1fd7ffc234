/*
 * Turns a button's interactivity on or off with the bound boolean. It enables or disables the
 * BoxCollider together with any NguiOnClickBinding and every ButtonHsv on the same GameObject.
 * These components are collected once in OnAwake, so ones added later are not affected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Commands;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Buttons;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    [Serializable]
    [AddComponentMenu("Braredex/Binding/Disable Button Binding")]
    public class DisableButtonBinding : NguiBooleanBinding
    {
        private BoxCollider _boxCollider;
        private List<ButtonHsv> _hsvButton;
        private NguiOnClickBinding _onClickBinding;

        protected override void OnAwake()
        {
            base.OnAwake();
            _boxCollider = GetComponent<BoxCollider>();
            _hsvButton = GetComponents<ButtonHsv>().ToList();
            _onClickBinding = GetComponent<NguiOnClickBinding>();
            // Only the BoxCollider is required, and a missing one throws during Awake; the click
            // binding and HSV components are optional.
            if (_boxCollider == null)
            {
                throw new InvalidOperationException("DisableButtonBinding: Cannot find BoxCollider! (nothing to disable)");
            }
        }

        protected override void ApplyNewValue(bool newValue)
        {
            if (_boxCollider == null)
                return;

            // A true value enables and a false value disables all of them together, so the
            // collider and click handling always share one state.
            _boxCollider.enabled = newValue;

            if (_onClickBinding != null)
            {
                _onClickBinding.enabled = newValue;
            }

            if (_hsvButton != null)
            {
                foreach (var item in _hsvButton)
                {
                    item.enabled = newValue;
                }
            }
        }
    }
}
