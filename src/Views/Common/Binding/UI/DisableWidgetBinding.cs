/*
 * Enables or disables the BoxCollider on the same GameObject according to the bound boolean, so
 * true makes the widget clickable. Awake throws when no BoxCollider is present.
 */
using System;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    [Serializable] 
    [AddComponentMenu("Braredex/Binding/Disable Widget Binding")]
    [Obsolete]
    public class DisableWidgetBinding : NguiBooleanBinding
    {
        private BoxCollider _boxCollider;

        protected override void OnAwake()
        {
            base.OnAwake();
            _boxCollider = GetComponent<BoxCollider>();

            if (_boxCollider == null)
            {
                throw new InvalidOperationException("DisableButtonBinding: Cannot find BoxCollider! (nothing to disable)");
            }
        }

        protected override void ApplyNewValue(bool newValue)
        {
            if (_boxCollider == null)
                return;

            if (_boxCollider != null)
            {
                _boxCollider.enabled = newValue;
            }
        }
    }
}
