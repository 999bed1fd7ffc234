using UnityEngine;

namespace Assets.Views.Common.Animations
{
    [RequireComponent(typeof(Renderer))]
    [AddComponentMenu("Braredex/Animations/Texture offset animator")]
    public class TextureOffsetAnimator : MonoBehaviour
    {
        public int MaterialIndex;

        public Vector2 UvAnimationRate = new Vector2(1.0f, 0.0f);

        /// <summary>
        /// Main material texture.
        /// </summary>
        public string TextureName = "_MainTex";

        [System.NonSerialized] private Vector2 _uvOffset = Vector2.zero;

        protected virtual void LateUpdate()
        {
            // Offset grows by rate times elapsed seconds; the modulo keeps each component within
            // (-1, 1) so the float keeps its precision over long runs.
            _uvOffset += (UvAnimationRate*Time.deltaTime);

            _uvOffset.x %= 1.0f;
            _uvOffset.y %= 1.0f;

            // MaterialIndex must be a valid index into the renderer's materials array.
            if (GetComponent<Renderer>().enabled)
                GetComponent<Renderer>().materials[MaterialIndex].SetTextureOffset(TextureName, _uvOffset);
        }
    }
}
