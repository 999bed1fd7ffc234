/*
 * Lets bindings set a sprite's Hsv through a method call.
 */
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.ControlsEctensions
{
   public static class UIBasicSpriteExt
   {
      public static void SetNewHsv(this UIBasicSprite sprite, Vector3 hsv)
      {
         sprite.Hsv = hsv;
      }
   }
}
