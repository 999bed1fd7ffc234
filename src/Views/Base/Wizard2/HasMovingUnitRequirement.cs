using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Map;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    ///     Met while troops of the player move on the map; takes no states
    /// </summary>
    public class HasMovingUnitRequirement : IWizardRequirement
    {
        public bool Check(List<int> states)
        {
            using (var user = AppModel.ReadUser())
            {
                return user.Units.GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.Moving, UnitFilterOwnerId.ThisUser).Count > 0;
            }
        }
    }
}
