/*
 * Animates a glow on press. A coroutine moves a shared elapsed timer forward on press and backward
 * on release, lerping the glow material's _Intencity float and color between idle and pressed
 * values over AnimationDuration. The timer persists across calls and each press stops the running
 * coroutine, so a release mid-animation reverses from the current point.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Views.Base.Common.Misc
{
    public class ButtonMeshHSV : MonoBehaviour
    {
        /// <summary>
        /// Property ID looked up once and shared by all instances.
        /// </summary>
        private static int? _shaderPropertyIntencityId;

        public float IntencityIdle = 1f;
        public float IntencityPress = 2f;
        public Color ToColor = new Color(0f, 0f, 0f, 0.5f);
        public Color FromColor = new Color(0f, 0f, 0f, 0f);

        public bool DisableIfNotPlaying = true;
        public float AnimationDuration = 0.1f;
        public GameObject GlowObject;


        Material _thisMaterial;

        float _elapsed;

        public void Awake()
        {
            if (_shaderPropertyIntencityId == null)
            {
                _shaderPropertyIntencityId = Shader.PropertyToID("_Intencity");
            }
            var renderer = GlowObject.GetComponent<Renderer>();
            if (renderer == null)
            {
                return;
            }
            // Renderer.material gives this renderer its own material instance, so the animation
            // doesn't affect others sharing the material.
            _thisMaterial = renderer.material;
            GlowObject.SetActive(!DisableIfNotPlaying);
        }

        public void OnPress(bool isDown)
        {
            if (_thisMaterial == null || !_shaderPropertyIntencityId.HasValue)
                return;

            StopAllCoroutines();
            StartCoroutine(Animate(isDown ? 1 : -1));
        }

        private IEnumerator Animate(int direction)
        {
            if (DisableIfNotPlaying)
            {
                GlowObject.SetActive(true);
            }

            // The loop body runs at least once. With the defaults and 0.05 s elapsed, t is 0.5 and
            // intensity is 1.5. On press, the timer clamps at AnimationDuration and the loop keeps
            // holding the pressed values until the next OnPress stops it. On release, the loop
            // ends once the timer reaches 0.
            do
            {
                _elapsed += Time.deltaTime * direction;
                float t = _elapsed / AnimationDuration;
                t = Mathf.Clamp01(t);
                var value = Mathf.Lerp(IntencityIdle, IntencityPress, t);
                _thisMaterial.SetFloat(_shaderPropertyIntencityId.Value, value);
                _thisMaterial.color = Color.Lerp(FromColor, ToColor, t);
                yield return new WaitForEndOfFrame();
                _elapsed = Mathf.Clamp(_elapsed, 0f, AnimationDuration);
            }
            while (_elapsed <= AnimationDuration && _elapsed > float.Epsilon);

            // Only a finished release hides the glow.
            if(direction == -1 && DisableIfNotPlaying)
            {
                GlowObject.SetActive(false);
            }
        }

    }
}
