using System.Collections.Generic;
using Assets.ViewModel.Base;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    ///     Met while the form on top is one of the listed FormTypes
    /// </summary>
    public class HasOpenedFormRequirement : IWizardRequirement
    {
        public bool Check(List<int> states)
        {
            var form = AppViewModel.Forms.CurrentForm;
            return form != null && states != null && states.Contains((int) form.Type);
        }
    }
}
