using System;
using UnityEngine;

namespace Assets.ResourcesStatic.Textures.Sector
{
    /// <summary>
    /// Reports every move of its camera, once a frame, as the shift from the last frame.
    /// </summary>
    public class ParallaxCamera : MonoBehaviour
    {
        public event Action<Vector2> OnCameraTranslate;

        private Vector3 _lastPosition;

        private void Start()
        {
            _lastPosition = transform.position;
        }

        private void LateUpdate()
        {
            var position = transform.position;
            if (position == _lastPosition)
            {
                return;
            }

            var delta = new Vector2(position.x - _lastPosition.x, position.y - _lastPosition.y);
            _lastPosition = position;
            if (OnCameraTranslate != null)
            {
                OnCameraTranslate(delta);
            }
        }
    }
}
