using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    ///     Met when the player's factory has an order for every listed troops type (TroopsTypeId)
    /// </summary>
    public class HasTroopsOrderRequirement : IWizardRequirement
    {
        public bool Check(List<int> states)
        {
            if (states == null || states.Count == 0)
                return false;
            using (var user = AppModel.ReadUser())
            {
                return states.TrueForAll(id => user.Troops.Factory.Orders.Any(order => order.TypeId == id));
            }
        }
    }
}
