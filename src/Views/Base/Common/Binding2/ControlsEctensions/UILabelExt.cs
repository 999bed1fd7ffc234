namespace Assets.Views.Base.Common.Binding2.ControlsEctensions
{
   public static class UILabelExt
   {
      private const string Dots = "...";

      /// <summary>
      /// Cuts a text that does not fit the label and ends it with dots, keeping as much of it as
      /// fits; a text that fits is left as it is.
      /// </summary>
      public static void AddDotsIfNeeded(this UILabel label, string text)
      {
         string fitted;
         if (string.IsNullOrEmpty(text) || label.Wrap(text, out fitted))
            return;

         var length = text.Length;
         while (length > 0 && !label.Wrap(text.Substring(0, length) + Dots, out fitted))
            length--;

         label.text = text.Substring(0, length) + Dots;
      }
   }
}
