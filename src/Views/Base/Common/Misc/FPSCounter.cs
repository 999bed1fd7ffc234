using UnityEngine;

namespace Assets.Views.Base.Common.Misc
{
    /// <summary>
    /// Shows the frames drawn in the last second on its label, for development builds.
    /// </summary>
    public class FPSCounter : MonoBehaviour
    {
        public UILabel Label;

        private int _frames;
        private float _elapsed;

        protected void Update()
        {
            _frames++;
            _elapsed += Time.unscaledDeltaTime;
            if (_elapsed < 1f)
                return;

            if (Label != null)
                Label.text = Mathf.RoundToInt(_frames / _elapsed).ToString();
            _frames = 0;
            _elapsed = 0f;
        }
    }
}
