/*
 * Points one chosen side anchor of an NGUI panel at a target, sets its absolute offset and
 * refreshes the panel's anchors. It does nothing when the panel or target is null.
 */
using Assets.Views.Base.Common.Binding2.SynchBlock;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.ControlsEctensions
{
   public static class UIPanelExt
   {
      public static void PanelBottomAnchorBindingReceive(this UIPanel panel, int offset, GameObject targetObject, PanelBottomAnchorBindingSynchBlock.AnchorSides anchorSides)
      {
         if (panel == null || targetObject == null)
            return;

         // Stays null for any enum value not handled below, which makes the method return early.
         UIRect.AnchorPoint anchor = null;

         switch (anchorSides)
         {
            case PanelBottomAnchorBindingSynchBlock.AnchorSides.Bottom:
               anchor = panel.bottomAnchor;
               break;
            case PanelBottomAnchorBindingSynchBlock.AnchorSides.Top:
               anchor = panel.topAnchor;
               break;
            case PanelBottomAnchorBindingSynchBlock.AnchorSides.Left:
               anchor = panel.leftAnchor;
               break;
            case PanelBottomAnchorBindingSynchBlock.AnchorSides.Right:
               anchor = panel.rightAnchor;
               break;
         }

         if (anchor == null)
            return;

         // An anchor that already has a target keeps it; only the offset changes.
         if (anchor.target == null)
            anchor.target = targetObject.transform;

         anchor.absolute = offset;
         
         panel.UpdateAnchors();
      }
   }
}
