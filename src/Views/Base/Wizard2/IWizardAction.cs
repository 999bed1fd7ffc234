/*
 * Defines a single action that runs when Execute is called.
 */
namespace Assets.Views.Base.Wizard2
{
    public interface IWizardAction
    {
        void Execute();
    }
}
