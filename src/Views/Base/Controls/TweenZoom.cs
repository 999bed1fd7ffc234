/*
 * Animates a ZoomCamera linearly from FromValue to ToValue as the tween runs, passing the optional
 * Target along. For example, 1 to 3 at factor 0.5 zooms to 2.
 */
using Assets.Views.Base.Common.Cameras;
using UnityEngine;

namespace Assets.Views.Base.Controls
{
    public class TweenZoom : UITweener
    {
        public ZoomCamera Camera;
        public float FromValue;
        public float ToValue;
        public Vector2? Target = null;

        protected override void OnUpdate(float factor, bool isFinished)
        {
            if (Camera == null)
            {
                return;
            }
            Camera.ZoomTo(Target , FromValue * (1f - factor) + ToValue * factor);
        }
    }
}
