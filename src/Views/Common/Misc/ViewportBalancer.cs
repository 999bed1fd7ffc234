using UnityEngine;

namespace Assets.Views.Common.Misc
{
    /// <summary>
    /// Slides the viewport of its camera sideways: balance 0 shows it in place, -1 and 1 move it
    /// a whole screen to the left or right.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class ViewportBalancer : MonoBehaviour
    {
        private float _balance;

        public float Balance
        {
            get { return _balance; }
            set
            {
                _balance = Mathf.Clamp(value, -1f, 1f);
                var viewCamera = GetComponent<Camera>();
                var rect = viewCamera.rect;
                rect.x = _balance;
                viewCamera.rect = rect;
            }
        }
    }
}
