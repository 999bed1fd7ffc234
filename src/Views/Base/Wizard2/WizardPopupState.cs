using System;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    /// How the wizard popup shows a step: how it shades and locks the screen, and whether the
    /// sector may be zoomed meanwhile.
    /// </summary>
    [Serializable]
    public class WizardPopupState
    {
        public WizardPointer Pointer;
        public bool BlockZoom;
    }
}
