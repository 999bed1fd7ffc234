using System;
using UnityEngine;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    /// One step of a wizard; it runs until a game event meets its finish condition.
    /// </summary>
    [Serializable]
    public class WizardStep
    {
        [SerializeField] public string Id;
        [SerializeField] public WizardCondition FinishCondition;
        [SerializeField] public WizardPopupState PopupState = new WizardPopupState();
    }
}
