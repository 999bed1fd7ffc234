/*
 * Defines a requirement that answers true or false for a given list of integer states.
 */
using System.Collections.Generic;

namespace Assets.Views.Base.Wizard2
{
    public interface IWizardRequirement
    {
        bool Check(List<int> states);
    }
}
