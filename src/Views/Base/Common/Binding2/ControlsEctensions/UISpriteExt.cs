using Assets.Views.Base.Common.Binding2.SynchBlock;

namespace Assets.Views.Base.Common.Binding2.ControlsEctensions
{
   public static class UISpriteExt
   {
      /// <summary>
      /// Flips the sprite along the given axis, or unflips it; the flip along the other axis is
      /// kept, so horizontal true on a vertically flipped sprite gives Both.
      /// </summary>
      public static void Receive(this UISprite sprite, bool flipped, SpriteFlipBindingSynchBlock.FlipDirection direction)
      {
         bool horizontally = sprite.flip == UIBasicSprite.Flip.Horizontally || sprite.flip == UIBasicSprite.Flip.Both;
         bool vertically = sprite.flip == UIBasicSprite.Flip.Vertically || sprite.flip == UIBasicSprite.Flip.Both;

         if (direction == SpriteFlipBindingSynchBlock.FlipDirection.Horizontally)
            horizontally = flipped;
         else
            vertically = flipped;

         sprite.flip = horizontally
            ? (vertically ? UIBasicSprite.Flip.Both : UIBasicSprite.Flip.Horizontally)
            : (vertically ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing);
      }

      public static void SetNewSpriteName(this UISprite sprite, string spriteName)
      {
         sprite.spriteName = spriteName;
      }
   }
}
