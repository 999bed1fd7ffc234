/*
 * Unity component holding two editor-assigned widgets: a start button and a get-reward button.
 */
using Assets.Model.Base.Common.Localization;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
    public class QuestWizardHelper : MonoBehaviour
    {
        public UIWidget StartButton;
        public UIWidget GetRewardButton;
    }
}
