using System;
using Assets.ViewModel.Base;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    ///     Opens a popup over the current form, with the state that StateFunc gives at execute time
    /// </summary>
    public struct OpenPopupAction : IWizardAction
    {
        public PopupType Popup;
        public Func<object> StateFunc;

        public void Execute()
        {
            object state = null;
            if (StateFunc != null)
                state = StateFunc();
            AppViewModel.Popups.OpenSync(Popup, state);
        }
    }
}
