/*
 * Captures the rendered screen into a new texture and makes it the form background. The previous
 * background texture is replaced and destroyed. MakeBackgroundScreenshot starts the capture
 * coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Assets.ViewModel.Base.Common
{
    /// <summary>
    /// Screenshoting.
    /// </summary>

    public class ScreenshotMaker : MonoBehaviour
    {

        #region Public methods


        public void MakeBackgroundScreenshot()
        {
            StartCoroutine(TakeScreenshot());
        }


        #endregion


        #region Internal methods


        /// <summary>
        /// Takes the screenshot of current frame
        /// </summary>
        ///
        /// \detalis Must yield twice to work because of "end of frame" waiting
        protected IEnumerator TakeScreenshot()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            var target = AppViewModel.Forms.GetBackgroundTexture();

            if (target == null)
                yield break;

            var width = Screen.width;
            var height = Screen.height;

            // The texture is screen-sized RGB24 without mipmaps. ReadPixels copies from the
            // current render target, which holds the finished frame after the end-of-frame waits.
            var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
            texture.Apply();

            var oldTexture = target.mainTexture;
            target.mainTexture = texture;
            // The old texture is destroyed only after the target no longer refers to it. Each
            // capture therefore leaves a single background texture alive.
            DestroyImmediate(oldTexture);

            yield return null;
        }


        #endregion
    }
}
