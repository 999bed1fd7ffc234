/*
 * Switches the UISprite's sprite name between Texture_1 when true and Texture_2 when false. The
 * Obsolete error flag makes any reference to this type a compile error.
 */
using System;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    [System.Serializable]
    [Obsolete("Not used", true)]
    [AddComponentMenu("Braredex/Binding/Toogle Texture Binding")]
    public class ToogleTextureBinding : NguiBooleanBinding
    {
        public string Texture_1;
        public string Texture_2;

        private UISprite _uiSprite;

        protected override void OnAwake()
        {
            base.OnAwake();
            _uiSprite = gameObject.GetComponent<UISprite>();
        }

        protected override void ApplyNewValue(bool newValue)
        {
            if (_uiSprite == null) return;
            _uiSprite.spriteName = newValue ? Texture_1 : Texture_2;
        }
    }
}
