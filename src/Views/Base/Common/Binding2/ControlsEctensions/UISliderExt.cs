using Assets.Views.Controls.Bindings;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.ControlsEctensions
{
   public static class UISliderExt
   {
      /// <summary>
      /// True fills the slider right to left, with the thumb flipped and the thumb and container
      /// pivoted to the right; false restores left to right. The slider and its animator redraw at
      /// once.
      /// </summary>
      public static void Receive(this UISlider slider, bool rightToLeft, ProgressAnimator animator, UISprite thumb, UIWidget container)
      {
         slider.fillDirection = rightToLeft ? UIProgressBar.FillDirection.RightToLeft : UIProgressBar.FillDirection.LeftToRight;

         if (thumb != null)
         {
            // Changing a pivot moves the widget, so the thumb's position is kept.
            Vector3 pos = thumb.transform.localPosition;
            thumb.flip = rightToLeft ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
            thumb.pivot = rightToLeft ? UIWidget.Pivot.Right : UIWidget.Pivot.Left;
            thumb.transform.localPosition = pos;
         }

         if (container != null)
            container.pivot = rightToLeft ? UIWidget.Pivot.Right : UIWidget.Pivot.Left;

         slider.ForceUpdate();

         if (animator != null)
            animator.ForceUpdate();
      }
   }
}
