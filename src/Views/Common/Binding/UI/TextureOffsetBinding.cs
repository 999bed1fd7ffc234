/*
 * Copies a bound Rect into the UITexture's uvRect, keeping the current component for each Ignore
 * flag that is set. The Obsolete attribute passes true, so any code referencing this type fails to
 * compile.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    [Serializable]
    [RequireComponent(typeof (UITexture))]
    [AddComponentMenu("Braredex/Bindings/Texture Offset Binding")]
    [Obsolete("Not used", true)]
    public class TextureOffsetBinding : NguiBinding
    {
        public bool IgnoreX;
        public bool IgnoreY;
        public bool IgnoreWidth;
        public bool IgnoreHeight;
        protected UITexture Texture;
        protected Property<Rect> UvRect;

        /// <summary>
        /// Throws if there is no UITexture, or if the property found is not a Rect property. It
        /// returns quietly if the property does not exist yet, and OnChange then does nothing.
        /// </summary>
        protected override void Bind()
        {
            Texture = GetComponent<UITexture>();
            if (Texture == null)
                throw new NullReferenceException("Texture is not found");

            var property = FindProperty(Path);

            // property is not exists yet
            if (property == null)
                return;

            if (!PropertiesHelper.TryGetProperty(property, out UvRect))
                throw new NullReferenceException("Property is not found");

            property.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            Unsubscribe(ref UvRect);
        }

        protected override void OnChange()
        {
            // is not exists yet
            if (UvRect == null)
                return;

            // Example: with IgnoreX set, a current uvRect of (0.2,0,1,1) and a bound value of
            // (0.5,0.1,1,1), the result is (0.2,0.1,1,1).
            Texture.uvRect = new Rect(
                IgnoreX ? Texture.uvRect.x : UvRect.Value.x,
                IgnoreY ? Texture.uvRect.y : UvRect.Value.y,
                IgnoreWidth ? Texture.uvRect.width : UvRect.Value.width,
                IgnoreHeight ? Texture.uvRect.height : UvRect.Value.height
                );

            base.OnChange();
        }
    }
}
