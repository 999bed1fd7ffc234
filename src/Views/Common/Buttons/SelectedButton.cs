/*
 * Swaps a UISprite between normal, active and disabled sprite names based on a bound boolean and
 * the state of this object's Collider. ApplyNewValue picks the active or normal name, and
 * UpdateSprite shows it only while the collider is enabled, otherwise the disabled name. The
 * Obsolete attribute with true makes any reference to this type a compile error.
 */
using System;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.UI;
using UnityEngine;

namespace Assets.Views.Common.Buttons
{
    [AddComponentMenu("Braredex/Binding/Selected Button Binding")]
    [Obsolete("Not used", true)]
    public class SelectedButton : NguiBooleanBinding
    {
        public UISprite Target;
        public string NormalSprite = "main_button";
        public string ActiveSprite = "main_button_pressed";
        public string DisableSprite = "main_button_disabled";

        /// <summary>
        /// Without a Collider the button reads as disabled and the setter does nothing. The sprite
        /// is refreshed only when the enabled state actually changes.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                var c = GetComponent<Collider>(); return c != null && c.enabled;
            }
            set
            {
                var c = GetComponent<Collider>();
                if (c == null)
                    return;

                if (c.enabled != value)
                {
                    c.enabled = value;
                    UpdateSprite();
                }
            }
        }

        private string _currentSprite = "main_button";

        protected override void OnAwake()
        {
            base.OnAwake();
            if (Target == null)
            {
                Target = GetComponentInChildren<UISprite>();
            }
            UpdateSprite();
        }

        private void UpdateSprite()
        {
            if (Target != null)
            {

                Target.spriteName = IsEnabled ? _currentSprite : DisableSprite;
                Target.MakePixelPerfect();
            }
        }

        protected override void ApplyNewValue(bool newValue)
        {
            _currentSprite = newValue ? ActiveSprite : NormalSprite;
            UpdateSprite();
        }
    }
}
