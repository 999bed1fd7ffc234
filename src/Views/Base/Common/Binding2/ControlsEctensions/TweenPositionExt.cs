using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.ControlsEctensions
{
   public static class TweenPositionExt
   {
      /// <summary>
      /// When the value turns true, puts the widget back at its start: StartAlpha, and
      /// StartPosition with y taken from lookAtObject when there is one.
      /// </summary>
      public static void SetStartValues(this TweenPosition tween, bool value, UIWidget widget, float startAlpha, Vector3 startPosition, UIWidget lookAtObject)
      {
         if (!value || widget == null)
            return;

         widget.alpha = startAlpha;
         tween.transform.localPosition = new Vector2(startPosition.x, lookAtObject == null ? startPosition.y : lookAtObject.transform.localPosition.y);
      }

      /// <summary>
      /// When the value turns true, plays the move from its beginning and fades the object to
      /// targetAlpha over duration seconds.
      /// </summary>
      public static void Receive(this TweenPosition tween, bool value, float duration, float targetAlpha)
      {
         if (!value)
            return;

         tween.ResetToBeginning();
         tween.PlayForward();
         TweenAlpha.Begin(tween.gameObject, duration, targetAlpha);
      }
   }
}
