/*
 * Reads the user model once and checks the listed tutorial ids against it.
 */
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    ///     Met when the player has completed every listed tutorial (UserTutorialId)
    /// </summary>
    public class HasWizardRequirement : IWizardRequirement
    {
        public bool Check(List<int> states)
        {
            // A null or empty list fails, whereas a ConditionComparator condition with no states
            // matches every event.
            if (states == null || states.Count == 0)
                return false;
            using (var user = AppModel.ReadUser())
            {
                // TrueForAll stops at the first tutorial that is not completed.
                return states.TrueForAll(id => user.Experience.IsTutorialCompleted((UserTutorialId) id));
            }
        }
    }
}
