using System;
using Assets.ViewModel.Base;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    ///     Opens a form, with the state that StateFunc gives at execute time
    /// </summary>
    public struct OpenFormAction : IWizardAction
    {
        public FormType Form;
        public Func<object> StateFunc;

        public void Execute()
        {
            object state = null;
            if (StateFunc != null)
                state = StateFunc();
            AppViewModel.Forms.OpenSync(Form, state);
        }
    }
}
