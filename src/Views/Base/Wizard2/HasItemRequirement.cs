using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Items.Data;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    ///     Met when the player has an item of every listed kind (ItemKindId)
    /// </summary>
    public class HasItemRequirement : IWizardRequirement
    {
        public bool Check(List<int> states)
        {
            if (states == null || states.Count == 0)
                return false;
            using (var user = AppModel.ReadUser())
            {
                return states.TrueForAll(id => user.Items.HasItem((ItemKindId) id));
            }
        }
    }
}
