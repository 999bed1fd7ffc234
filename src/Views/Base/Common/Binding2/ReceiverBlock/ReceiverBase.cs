using System;

namespace Assets.Views.Base.Common.Binding2.ReceiverBlock
{
   /// <summary>
   /// One member of a view object that a binding writes to, reads back, or hears changes from.
   /// </summary>
   [Serializable]
   public abstract class ReceiverBase
   {
      /// <summary>
      /// Raised when the control itself changes the value (a toggle clicked, a text typed).
      /// </summary>
      public abstract event EventDelegate.Callback OnControlChange;

      /// <summary>
      /// The first parameter is the value; the rest are extra arguments a method receiver takes.
      /// </summary>
      public abstract void Receive(params object[] parameters);

      public abstract object GetReceiverValue();

      public abstract object GetTarget();

      /// <summary>
      /// Drops the target and member, so the receiver holds nothing of the view any more.
      /// </summary>
      public abstract void Reset();
   }
}
