namespace Assets.Views.Base.Common.Binding2.ControlsEctensions
{
   public static class UILabelExt
   {
      private const string Dots = "...";

      /// <summary>
      /// Shows the text on the label; a text that does not fit is cut and ended with dots,
      /// keeping as much of it as fits.
      /// </summary>
      public static void AddDotsIfNeeded(this UILabel label, string text)
      {
         string fitted;
         if (string.IsNullOrEmpty(text) || label.Wrap(text, out fitted))
         {
            label.text = text;
            return;
         }

         var length = text.Length;
         while (length > 0 && !label.Wrap(text.Substring(0, length) + Dots, out fitted))
            length--;

         label.text = text.Substring(0, length) + Dots;
      }
   }
}
