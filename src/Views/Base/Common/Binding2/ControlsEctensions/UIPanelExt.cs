using Assets.Views.Base.Common.Binding2.SynchBlock;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.ControlsEctensions
{
   public static class UIPanelExt
   {
      /// <summary>
      /// anchorSides chooses which panel side gets the offset, whatever the method name says.
      /// </summary>
      public static void PanelBottomAnchorBindingReceive(this UIPanel panel, int offset, GameObject targetObject, PanelBottomAnchorBindingSynchBlock.AnchorSides anchorSides)
      {
         if (panel == null || targetObject == null)
            return;

         UIRect.AnchorPoint anchorBottom = null;

         switch (anchorSides)
         {
            case PanelBottomAnchorBindingSynchBlock.AnchorSides.Bottom:
               anchorBottom = panel.bottomAnchor;
               break;
            case PanelBottomAnchorBindingSynchBlock.AnchorSides.Top:
               anchorBottom = panel.topAnchor;
               break;
            case PanelBottomAnchorBindingSynchBlock.AnchorSides.Left:
               anchorBottom = panel.leftAnchor;
               break;
            case PanelBottomAnchorBindingSynchBlock.AnchorSides.Right:
               anchorBottom = panel.rightAnchor;
               break;
         }

         if (anchorBottom == null)
            return;

         // An existing anchor target is kept; targetObject is used only when none is set.
         if (anchorBottom.target == null)
            anchorBottom.target = targetObject.transform;

         // The offset becomes the anchor's absolute pixel offset, and the anchors are recalculated
         // immediately.
         anchorBottom.absolute = offset;
         
         panel.UpdateAnchors();
      }
   }
}
