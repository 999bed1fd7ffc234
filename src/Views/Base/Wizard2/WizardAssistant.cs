/*
 * Chooses the assistant size, Big or Small, or None, which is zero.
 */
namespace Assets.Views.Base.Wizard2
{
    public enum WizardAssistant
    {
        None = 0,
        Big = 1,
        Small = 2
    }
}
