/*
 * Moves TargetRectToDrag's local position by each frame's single-touch delta. It reacts only when
 * exactly one finger is down and that finger moved this frame.
 */
using System;
using UnityEngine;

namespace Assets.Views.Common.Buttons
{
    /// <summary>Use this class to drag object when processing touch event.</summary>
    public class RectTouchDragger : MonoBehaviour
    {
        public UIPanel TargetView;
        public UIRect TargetRectToDrag;

        protected void Awake()
        {
            // A missing target throws once in Awake instead of failing on every Update.
            if (TargetRectToDrag == null)
            {
                throw new ArgumentException("Cannot init ScrollSprite: TargetRectToDrag is missing.");
            }
        }

        protected void Update()
        {
            if (Input.touchCount != 1)
            {
                return;
            }
            var touch = Input.touches[0];
            var pos = touch.deltaPosition;
            if (pos == Vector2.zero)
            {
                return;
            }
            Vector3 oldTargetLocalPos = TargetRectToDrag.transform.localPosition;
            if (TargetView == null)
            {
                // The touch delta, in screen pixels, is added as-is to the local position, and z
                // is left unchanged.
                TargetRectToDrag.transform.localPosition = oldTargetLocalPos + new Vector3(pos.x, pos.y, 0f);
                return;
            }
            
        }
    }
}
