using System;
using System.Collections.Generic;

namespace Assets.Views.Base.Common.Binding2.ReceiverBlock
{
   /// <summary>
   /// The view side of a binding: the members of view objects it keeps in step with the
   /// view model.
   /// </summary>
   [Serializable]
   public sealed class ReceiverBlock
   {
      public List<ReceiverBase> Receivers = new List<ReceiverBase>();

      public void Reset()
      {
         foreach (ReceiverBase receiver in Receivers)
         {
            receiver.Reset();
         }
      }
   }
}
