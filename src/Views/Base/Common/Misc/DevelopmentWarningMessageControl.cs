using UnityEngine;

namespace Assets.Views.Base.Common.Misc
{
    /// <summary>
    /// A development aid that keeps its label showing the warning of the subclass, refreshed every
    /// frame.
    /// </summary>
    public abstract class DevelopmentWarningMessageControl : MonoBehaviour
    {
        public UILabel Label;

        protected abstract string GetWarningString();

        protected void Update()
        {
            if (Label != null)
            {
                Label.text = GetWarningString() ?? string.Empty;
            }
        }
    }
}
