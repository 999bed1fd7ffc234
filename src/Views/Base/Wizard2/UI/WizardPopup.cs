using UnityEngine;

namespace Assets.Views.Base.Wizard2.UI
{
    /// <summary>
    /// The popup that shows a wizard step over the screen; while it is shown, back buttons and
    /// swipes are left to it.
    /// </summary>
    public class WizardPopup : MonoBehaviour
    {
        private static WizardPopup _shown;

        public static bool IsAlive()
        {
            return _shown != null;
        }

        protected void OnEnable()
        {
            _shown = this;
        }

        protected void OnDisable()
        {
            if (_shown == this)
                _shown = null;
        }
    }
}
