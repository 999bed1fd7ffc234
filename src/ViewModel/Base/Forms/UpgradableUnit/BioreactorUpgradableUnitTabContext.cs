/*
 * Rebuilds the upgradable unit list on every refresh. It takes the static types that have troop
 * and sale info and are upgradable, sorts them by id, and wraps each one in a new item context.
 */
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Linq;

namespace Assets.ViewModel.Base.Forms.UpgradableUnit
{
    public class BioreactorUpgradableUnitTabContext : RefreshableContext
    {
        public readonly Collection<BioreactorUpgradableUnitItemContext> Units = new Collection<BioreactorUpgradableUnitItemContext>();

        protected override void Refresh(Assets.Model.Base.Gameplay.UserReadContext user)
        {
            var units = StaticData.Current.SceneObjectTypes
                .Where(sot => sot.TroopsInfo != null && sot.SaleableInfo != null && ((TroopsTypeId)sot.Id).IsUpgradableUnit())
                .OrderBy(sot => sot.Id)
                .Select(sot => new BioreactorUpgradableUnitItemContext(sot));

            Units.Set(units);
        }
    }
}
