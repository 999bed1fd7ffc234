using System.Collections.Generic;
using Assets.Model.Base;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    ///     Met when the player has an open quest of every listed prototype (QuestPrototypeId)
    /// </summary>
    public class HasQuestRequirement : IWizardRequirement
    {
        public bool Check(List<int> states)
        {
            if (states == null || states.Count == 0)
                return false;
            using (var user = AppModel.ReadUser())
            {
                return states.TrueForAll(id => user.Quests.GetStateByPrototype(id) != null);
            }
        }
    }
}
