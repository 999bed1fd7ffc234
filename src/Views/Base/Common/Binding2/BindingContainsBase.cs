/*
 * Base for serializable helper blocks that reach back to their owning Binding through
 * OuterBinding.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.Views.Base.Common.Binding2
{
   [Serializable]
   public abstract class BindingContainsBase
   {
      protected BindingContainsBase()
      {
      }

      public Binding OuterBinding { get; set; }

   }
}
