using Assets.Views.Common.Layouts;

namespace Assets.Views.Base.Common.Binding2.ControlsEctensions
{
   public static class LayoutSortByNameExt
   {
      /// <summary>
      /// True sorts the layout's items in reverse order.
      /// </summary>
      public static void Reverse(this LayoutSortByName sort, bool reverse)
      {
         sort.Reverse = reverse;
      }
   }
}
