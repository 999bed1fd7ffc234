using UnityEngine;

namespace Assets.ResourcesStatic.Textures.Sector
{
    /// <summary>
    /// A background layer that follows the camera by a share of its moves: 0 keeps the layer in
    /// place, 1 moves it with the camera, so far layers get values near 1.
    /// </summary>
    public class ParallaxLayer : MonoBehaviour
    {
        public float ParallaxFactor;

        public void Move(Vector2 delta)
        {
            var position = transform.localPosition;
            position.x += delta.x * ParallaxFactor;
            position.y += delta.y * ParallaxFactor;
            transform.localPosition = position;
        }
    }
}
