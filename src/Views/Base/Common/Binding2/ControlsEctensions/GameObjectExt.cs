/*
 * GameObject extensions that show or hide an object, optionally through an NGUI tweener. A hide
 * that waits for a tweener is queued as a one-shot callback on its onFinished and then the tweener
 * is restarted. SetActiveWithPreEvent notifies child handlers before the active state actually
 * changes.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.Core;
using Assets.Views.Base.Common.Binding2.TransportBlock;
using Assets.Views.Common.Utils;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.ControlsEctensions
{
   public static class GameObjectExt
   {
      public static void ActivateTweenAppearance(this GameObject @this, bool propValue, UITweener tweener)
      {
         if (tweener == null)
            return;

         tweener.ResetToBeginning();

         tweener.PlayForward();
      }

      public static void ActivateTarget(this GameObject @this, bool value,
         Assets.Views.Base.Common.Binding2.SynchBlock.ActivityBindingSynchBlock.ActivateModeType activateMode,
         UITweener tweener)
      {
         switch (activateMode)
         {
            case Assets.Views.Base.Common.Binding2.SynchBlock.ActivityBindingSynchBlock.ActivateModeType.Activate:
               // Showing, or having no tweener, switches the object at once; hiding with a tweener
               // deactivates it only when the tween finishes.
               if (value || tweener == null)
               {
                  @this.SetActive(value);
               }
               else
               {
                  EventDelegate.Add(tweener.onFinished, () => { @this.SetActive(false); }, true);
               }
               break;
            case
               Assets.Views.Base.Common.Binding2.SynchBlock.ActivityBindingSynchBlock.ActivateModeType.Visibility:
               EventDelegate.Callback method = () =>
               {
                  var w = @this.GetComponent<UIWidget>();
                  var clr = w.color;
                  clr.a = value ? 1 : 0;
                  w.color = clr;
               };

               if (tweener == null)
               {
                  method();
               }
               else
               {
                  EventDelegate.Add(tweener.onFinished, method, true);
               }
               break;
         }

         // The tweener is restarted after any callback is queued, so that callback fires at the
         // end of this play.
         if (tweener != null)
         {
            tweener.ResetToBeginning();
            tweener.PlayForward();
         }
      }

      public static void SetActiveWithPreEvent(this GameObject thisObj, bool active)
      {
         // Does nothing when the state already matches, and then no handler is notified.
         if (thisObj.activeSelf == active) return;

         // Inactive children are included only when activating, so deactivation reaches only
         // handlers on active children.
         var components = thisObj.GetComponentsInChildren(typeof (IActivatingPreEvent), active);
         foreach (var component in components)
         {
            var handler = component as IActivatingPreEvent;
            // The Equals(null) test also skips Unity components that have been destroyed.
            if (handler == null || handler.Equals(null))
            {
               continue;
            }
            if (active)
            {
               handler.OnPreEnable();
            }
            else
            {
               handler.OnPreDisable();
            }
         }

         thisObj.SetActive(active);
      }
   }
}
