/*
 * Moves child parallax layers along with a camera. On Start it finds a ParallaxCamera and
 * subscribes to its translations, then collects the direct children that carry ParallaxLayer. Each
 * translation delta is passed to every collected layer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.ResourcesStatic.Textures.Sector
{
    public class ParallaxBackground : MonoBehaviour
    {
        public ParallaxCamera ParallaxCamera;

        private readonly List<ParallaxLayer> _parallaxLayers = new List<ParallaxLayer>();

        private void Start()
        {
            if (ParallaxCamera == null)
            {
                // Only used when no camera was assigned in the inspector.
                ParallaxCamera = Camera.main.GetComponent<ParallaxCamera>();
            }

            if (ParallaxCamera != null)
            {
                // Without a ParallaxCamera nothing is subscribed, and the layers never move.
                ParallaxCamera.OnCameraTranslate += Move;
            }

            SetLayers();
        }

        private void SetLayers()
        {
            // Layers are collected only here, once during Start, so children added later are not
            // moved.
            _parallaxLayers.Clear();

            for (int i = 0; i < transform.childCount; i++)
            {
                var layer = transform.GetChild(i).GetComponent<ParallaxLayer>();

                if (layer != null)
                {
                    // The name uses the child index, so gaps are possible. For example, layers on
                    // children 0 and 2 are named "Layer-0" and "Layer-2".
                    layer.name = "Layer-" + i;
                    _parallaxLayers.Add(layer);
                }
            }
        }

        private void Move(Vector2 delta)
        {
            foreach (var layer in _parallaxLayers)
            {
                layer.Move(delta);
            }
        }
    }
}
