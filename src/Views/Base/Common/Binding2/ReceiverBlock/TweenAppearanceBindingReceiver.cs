using System;
using Assets.Views.Base.Common.Binding2.Core;

namespace Assets.Views.Base.Common.Binding2.ReceiverBlock
{
   /// <summary>
   /// A game object method receiver that also names the tweeners to play when the object appears
   /// and when it disappears.
   /// </summary>
   [Serializable]
   public class TweenAppearanceBindingReceiver : GameObjectMethodReference
   {
      public UITweener AppearanceTweener;
      public UITweener DisappearanceTweener;
   }
}
