/*
 * Invokes its bound command when a click, or a press and release if TriggeredOnPress is set, lands
 * outside its own widget. While enabled it hooks the global UICamera onClick or onPress event. It
 * decides what counts as outside either by hierarchy, where any object not under the widget
 * counts, or, with TrueHitTest, by whether the touch position falls inside the widget's screen
 * rectangle.
 */
namespace Assets.Views.Base.Common.Cameras
{
    using Assets.Views.Common.Binding.Commands;
    using UnityEngine;

    public class OutsideClickListener : NguiCommandBinding
    {
        public bool TrueHitTest;

        public bool TriggeredOnPress;

        private UIWidget _selfWidget;

        protected override void OnAwake()
        {
            _selfWidget = GetComponent<UIWidget>();
            if (_selfWidget == null)
            {
                Debug.LogError("OutsideClickListener parent game object(%s) is not a widget!", this);
            }
        }

        /// <summary>
        /// TriggeredOnPress should stay fixed while the component is enabled, because OnDisable
        /// removes the handler from whichever event the flag names at that time.
        /// </summary>
        protected override void OnEnabled()
        {
            if (TriggeredOnPress){
                UICamera.onPress += SomePress;
            }else{
                UICamera.onClick += SomeClick;
            }
        }

        void SomeClick(GameObject go)
        {
            if (go == null || !enabled || _selfWidget == null)
            {
                return;
            }
            var mot = UICamera.currentTouch;
            if (mot == null)
            {
                return;
            }

            bool shouldBeChecked;
            if (TrueHitTest)
            {
                // A missing main camera makes CheckTouch return false, so the touch counts as
                // outside and the command runs.
                shouldBeChecked = !CheckTouch(mot);
            }
            else
            {
                shouldBeChecked = !NGUITools.IsChild(_selfWidget.gameObject.transform, go.transform);
            }
            if (shouldBeChecked)
            {
                InvokeCommand();
            }
        }

        private void SomePress(GameObject go, bool isPressed)
        {
            if (go == null || !enabled || _selfWidget == null)
            {
                return;
            }
            var mot = UICamera.currentTouch;
            if (mot == null)
            {
                return;
            }

            bool shouldBeChecked;
            if (TrueHitTest)
            {
                shouldBeChecked = !CheckTouch(mot);
            }
            else
            {
                shouldBeChecked = !NGUITools.IsChild(_selfWidget.gameObject.transform, go.transform);
            }
            if (shouldBeChecked)
            {
                // The pressed flag is passed on, so the command runs for both the press and the
                // release.
                InvokeCommand(isPressed);
            }
        }

        protected virtual void OnDisable()
        {
            if (TriggeredOnPress){
                UICamera.onPress -= SomePress;
            }else{
                UICamera.onClick -= SomeClick;
            }
        }

        /// <summary>
        /// Corner 0 is bottom-left and corner 2 is top-right, both converted to scaled screen
        /// points, and the touch is scaled by the same factor so both sides match. For example,
        /// corners at (100, 50) and (300, 250) with a touch at (120, 60) return true, so no command
        /// fires.
        /// </summary>
        bool CheckTouch(UICamera.MouseOrTouch touch)
        {
            var cam = UICamera.mainCamera;
            if (cam == null)
            {
                return false;
            }
            var bounds = _selfWidget.worldCorners;
            ConvertBoundsWorldToScreen(bounds, cam);
            var pos = new Vector2(bounds[0].x, bounds[0].y);
           
            var rect = new Rect(pos, new Vector2(bounds[2].x - bounds[0].x, bounds[2].y - bounds[0].y));
            
            var mousePos = touch.pos * UIRoot.GetPixelSizeAdjustment(_selfWidget.gameObject);

            var result = rect.Contains(mousePos);

            return result;
        }

        void ConvertBoundsWorldToScreen(Vector3[] bounds, Camera cam)
        {
            if (cam != null)
            {
                var adjustment = UIRoot.GetPixelSizeAdjustment(_selfWidget.gameObject);
                for (var i = 0; i < bounds.Length; ++i)
                {
                    bounds[i] = cam.WorldToScreenPoint(bounds[i]) * adjustment;
                }
            }
        }
    }
}
