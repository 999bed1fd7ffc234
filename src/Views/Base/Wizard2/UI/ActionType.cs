/*
 * Lists the UI actions a step can perform, each with a fixed integer. Members mostly come in pairs
 * of open or activate followed by close or deactivate, along with CloseAllPopups.
 */
namespace Assets.Views.Base.Wizard2.UI
{
    public enum ActionType
    {
        OpenForm = 0,
        CloseForm = 1,
        OpenPreviousForm = 2,
        ClosePreviousForm = 3,
        OpenPopup = 4,
        ClosePopup = 5,
        CloseAllPopups = 6,
        ActivateSectorWizardMode = 7,
        DeactivateSectorWizardMode = 8,
        OpenActionPanel = 9,
        CloseActionPanel = 10,
        OpenOverlay = 11,
        CloseOverlay = 12
    }
}
