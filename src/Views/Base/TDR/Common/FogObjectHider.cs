/*
 * Blends a sprite toward the scene's fog colour according to its distance from Camera, using the
 * render settings' fog start and end distances. It lowers alpha by the same factor, so the sprite
 * vanishes at the fog end. The colour captured at Start is the base that each frame blends from.
 */
using UnityEngine;

namespace Assets.Views.Base.TDR.Common
{
    public class FogObjectHider : MonoBehaviour
    {
        public Camera Camera;

        private Color _originalColor;

        void Start()
        {
            _originalColor = transform.GetComponent<UISprite>().color;
        }

        void Update()
        {
            float distance = Vector3.Distance(Camera.transform.position, transform.position);
            float fogK = 0.0f;

            if (distance > RenderSettings.fogStartDistance)
            {
                // Example: fog start 10, end 30 and distance 25 give (25-10)/20 = 0.75. Closer
                // than the start, the factor stays 0.
                fogK = (distance - RenderSettings.fogStartDistance)/(RenderSettings.fogEndDistance - RenderSettings.fogStartDistance);
            }

            // Beyond the fog end, the sprite is fully fog-coloured and fully transparent.
            if (fogK > 1) { fogK = 1; }

            Color color = _originalColor;

            color.r += (RenderSettings.fogColor.r - color.r) * fogK;
            color.g += (RenderSettings.fogColor.g - color.g) * fogK;
            color.b += (RenderSettings.fogColor.b - color.b) * fogK;
            color.a = 1 - fogK;

            transform.GetComponent<UISprite>().color = color;
        }
    }
}
