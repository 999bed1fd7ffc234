/*
 * Picks a sprite name from SpriteNames by the bound int or bool property, through
 * MultiValueBinding, and applies it to the UISprite on the same GameObject. OnAwake shares the
 * list with Values and throws if no UISprite is present. After the name is set, the sprite is
 * either resized with MakePixelPerfect or only looked up with GetAtlasSprite, whose result is
 * discarded.
 */
using System;
using System.Collections.Generic;
using Assets.Views.Controls.Helpers;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
    [Obsolete]
    [AddComponentMenu("Braredex/Bindings/Multi Sprite Binding")]
    public class MultiSpriteBinding : MultiValueBinding<string>
    {
        public bool PixelPerfect;

        public List<string> SpriteNames;

        protected UISprite SpriteReceiver;

        protected override void OnAwake()
        {
            this.Values = this.SpriteNames;

            this.SpriteReceiver = this.gameObject.GetComponent<UISprite>();
            if (this.SpriteReceiver == null)
            {
                throw new NullReferenceException("SpriteReceiver == null");
            }
        }

        protected override void SetNewValue(string value)
        {
            if (this.SpriteReceiver == null)
            {
                return;
            }

            this.SpriteReceiver.spriteName = value;
            if (this.PixelPerfect)
            {
                this.SpriteReceiver.MakePixelPerfect();
            }
            else
            {
                this.SpriteReceiver.GetAtlasSprite();
            }
        }
    }
}
