namespace Assets.Views.Base.Common.Binding2.ControlsEctensions
{
   public static class UITweenerExt
   {
      /// <summary>
      /// Plays the tween again from its beginning on every change, whatever the value.
      /// </summary>
      public static void Receive(this UITweener tweener, bool value)
      {
         tweener.ResetToBeginning();
         tweener.PlayForward();
      }

      /// <summary>
      /// Plays the tween again from its beginning when the value turns true.
      /// </summary>
      public static void TryReceive(this UITweener tweener, bool value)
      {
         if (!value)
            return;

         tweener.ResetToBeginning();
         tweener.PlayForward();
      }
   }
}
