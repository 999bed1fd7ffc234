/*
 * Defines an event that reports its current state as a list of integers.
 */
using System.Collections.Generic;

namespace Assets.Views.Base.Wizard2
{
    public interface IWizardEvent
    {
        List<int> GetState();
    }
}
