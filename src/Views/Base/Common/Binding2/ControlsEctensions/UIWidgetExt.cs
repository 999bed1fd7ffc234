using System.Runtime.CompilerServices;
using Assets.Views.Base.Common.Binding2.SynchBlock;
using Assets.Views.Common.Animations.Tweens;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.ControlsEctensions
{
   public static class UIWidgetExt
   {
      private const float HsvDuration = 0.1f;
      private static readonly Vector3 DisabledHsv = new Vector3(0f, 0f, 1f);
      private static readonly Color DisabledLabelColor = Color.black;

      /// <summary>
      /// The look a widget had before SetChildrenHsv greyed it out, to give back on enabling.
      /// </summary>
      private class SavedLook
      {
         public Color LabelColor;
         public Vector3 Hsv;
      }

      private static readonly ConditionalWeakTable<UIWidget, SavedLook> SavedLooks = new ConditionalWeakTable<UIWidget, SavedLook>();

      public static void SetNewAlpha(this UIWidget widget, float alpha)
      {
         widget.alpha = alpha;
      }

      /// <summary>
      /// True disables the box colliders of the widget and its children and greys them out:
      /// labels turn black, other widgets fade to a colourless tone. False gives each widget back
      /// the look it had before. Black labels are left as they are.
      /// </summary>
      public static void SetChildrenHsv(this UIWidget widget, bool isDisabled)
      {
         foreach (var child in widget.GetComponentsInChildren<UIWidget>())
         {
            var collider = child.GetComponent<BoxCollider>();
            if (collider != null)
               collider.enabled = !isDisabled;

            var label = child as UILabel;
            if (label != null && label.color == Color.black)
               continue;

            SavedLook saved;
            var hasSaved = SavedLooks.TryGetValue(child, out saved);
            if (isDisabled)
            {
               if (!hasSaved)
                  SavedLooks.Add(child, new SavedLook { LabelColor = child.color, Hsv = child.Hsv });

               if (label != null)
                  label.color = DisabledLabelColor;
               else
                  TweenHsv.Begin(child.gameObject, HsvDuration, DisabledHsv);
            }
            else if (hasSaved)
            {
               SavedLooks.Remove(child);

               if (label != null)
                  label.color = saved.LabelColor;
               else
                  TweenHsv.Begin(child.gameObject, HsvDuration, saved.Hsv);
            }
         }
      }

      /// <summary>
      /// Points the chosen anchor of the widget at target with the given offset, and applies its
      /// anchors at once.
      /// </summary>
      public static void WidgetAnchorBindingReceive(this UIWidget widget, bool value, Transform target, WidgetAnchorBindingSynchBlock.AnchorType anchorType, int offset)
      {
         UIRect.AnchorPoint anchor;
         switch (anchorType)
         {
            case WidgetAnchorBindingSynchBlock.AnchorType.TopAnchor:
               anchor = widget.topAnchor;
               break;
            case WidgetAnchorBindingSynchBlock.AnchorType.LeftAnchor:
               anchor = widget.leftAnchor;
               break;
            case WidgetAnchorBindingSynchBlock.AnchorType.RightAnchor:
               anchor = widget.rightAnchor;
               break;
            default:
               anchor = widget.bottomAnchor;
               break;
         }

         anchor.target = target;
         anchor.absolute = offset;
         widget.UpdateAnchors();
      }
   }
}
