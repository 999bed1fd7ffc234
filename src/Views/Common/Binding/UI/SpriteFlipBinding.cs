/*
 * Turns one axis of flipping on this object's UISprite on or off according to a bound boolean,
 * leaving the other axis as it is. Direction picks the axis, and the new state is derived from the
 * current flip. Two bindings on the same sprite, one per axis, therefore combine into Both.
 * OnAwake throws if the object has no UISprite.
 */
using System;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
	[Obsolete]
	[AddComponentMenu("Braredex/Bindings/Sprite Flip Binding")]
	public class SpriteFlipBinding : NguiBooleanBinding
	{		
		public FlipDirection Direction;
		
		public enum FlipDirection
		{
			Horizontally,
			Vertically
		}

		protected UISprite Sprite;

		protected override void OnAwake ()
		{
			this.Sprite = this.gameObject.GetComponent<UISprite>();
		    if (this.Sprite == null)
		    {
                throw new NullReferenceException("SpriteReceiver == null");
            }
		}

		protected override void ApplyNewValue(bool newValue)
		{
			// For example, with Direction set to Vertically, a sprite flipped Horizontally becomes
			// Both on true and stays Horizontally on false. A sprite at Both becomes Horizontally
			// on false.
			switch (this.Sprite.flip)
			{
				case UIBasicSprite.Flip.Nothing:
					this.Sprite.flip = this.Direction == FlipDirection.Horizontally ? (newValue ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing) : (newValue ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing);
					break;
				case UIBasicSprite.Flip.Horizontally:
					this.Sprite.flip = this.Direction == FlipDirection.Horizontally ? (newValue ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing) : (newValue ? UIBasicSprite.Flip.Both : UIBasicSprite.Flip.Horizontally);
					break;
				case UIBasicSprite.Flip.Vertically:
					this.Sprite.flip = this.Direction == FlipDirection.Horizontally ? (newValue ? UIBasicSprite.Flip.Both : UIBasicSprite.Flip.Vertically) : (newValue ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing);
					break;
				case UIBasicSprite.Flip.Both:
					this.Sprite.flip = this.Direction == FlipDirection.Horizontally ? (newValue ? UIBasicSprite.Flip.Both : UIBasicSprite.Flip.Vertically) : (newValue ? UIBasicSprite.Flip.Both : UIBasicSprite.Flip.Horizontally);
					break;
				default:
					// Any flip value other than the four handled ones throws.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
