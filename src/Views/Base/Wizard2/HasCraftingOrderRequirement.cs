using System.Collections.Generic;
using Assets.Model.Base;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    ///     Met while the hero has an item in crafting; takes no states
    /// </summary>
    public class HasCraftingOrderRequirement : IWizardRequirement
    {
        public bool Check(List<int> states)
        {
            using (var user = AppModel.ReadUser())
            {
                return user.Hero.CraftExists;
            }
        }
    }
}
