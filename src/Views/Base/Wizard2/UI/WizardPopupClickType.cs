/*
 * Records whether a popup was clicked to go Next (0) or to Skip.
 */
namespace Assets.Views.Base.Wizard2.UI
{
    public enum WizardPopupClickType
    {
        Next = 0,
        Skip = 1
    }
}
