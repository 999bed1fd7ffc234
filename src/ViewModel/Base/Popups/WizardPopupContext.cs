/*
 * Popup context generic over a reference-type state. Its one flag, IsArrowHighlighted, is true
 * between WrongAreaPressed and WrongAreaReleased, and Set leaves the state unused.
 */
namespace Assets.ViewModel.Base.Popups
{
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;

    public class WizardPopupContext<TWizardPopupState> : PopupContext<TWizardPopupState> where TWizardPopupState : class
    {
        public readonly BoolProperty IsArrowHighlighted = new BoolProperty();

        public WizardPopupContext() 
            : base()
        { }

        public void WrongAreaPressed()
        {
            IsArrowHighlighted.Set(true);
        }

        public void WrongAreaReleased()
        {
            IsArrowHighlighted.Set(false);
        }

        protected override void Set()
        { }
    }
}
