/*
 * Drives the boost popup for production of one resource type. The constructor maps the
 * ResourceTypeId to a BoostTypeId. The update step then uses that boost type to pick the sector
 * mining stat, the production icon type and a localized name, and shows the hourly rate text and a
 * sign-based color flag. UpdateDevelopTimeAndCloseIfNeeded closes the popup once the construction
 * data reports a positive mining boost entry for this resource.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.EntityEffects.Data;

namespace Assets.ViewModel.Base.Forms.Boost
{
    public class ResourceProductionBoostUpdater : BoostUpdater
    {
        private const string PerHourLocaleString = "forms-formSenate_sectorStatisticsControl_value_per_hour";
        /// <summary>
        /// This is kept to index the Resources returned by GetResourceMiningBoost.
        /// </summary>
        private readonly ResourceTypeId _resourcesProductionType;

        public ResourceProductionBoostUpdater(BoostContext context, ResourceTypeId resourcesProductionType)
            : base(context)
        {
            _resourcesProductionType = resourcesProductionType;
            // Resource types other than these four assign no BoostType here.
            switch (_resourcesProductionType)
            {
                case ResourceTypeId.Money:
                    BoostType = BoostTypeId.ResourcesMoney;
                    break;
                case ResourceTypeId.Uranium:
                    BoostType = BoostTypeId.ResourcesUranium;
                    break;
                case ResourceTypeId.Titanite:
                    BoostType = BoostTypeId.ResourcesTitanite;
                    break;
                case ResourceTypeId.Silver:
                    BoostType = BoostTypeId.ResourcesSilver;
                    break;

            }
        }

        protected override void UpdateSpecificProperties(UserReadContext user)
        {
            EntityStat res = null;
            switch (BoostType)
            {
                case BoostTypeId.ResourcesUranium:
                    res = user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningUranium);
                    Context.ProductionType.Set(BoostContext.BoostResource.Uranium);
                    Context.ProductionName.SetLocalizedValue("forms-boost-uraniumProduction");
                    break;
                case BoostTypeId.ResourcesTitanite:
                    res = user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningTitanite);
                    Context.ProductionType.Set(BoostContext.BoostResource.Titanite);
                    Context.ProductionName.SetLocalizedValue("forms-boost-titaniumProduction");
                    break;
                case BoostTypeId.ResourcesMoney:
                    res = user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningMoney);
                    Context.ProductionType.Set(BoostContext.BoostResource.Money);
                    Context.ProductionName.SetLocalizedValue("forms-boost-creditsProduction");
                    break;
                case BoostTypeId.ResourcesSilver:
                    res = user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningSilver);
                    Context.ProductionType.Set(BoostContext.BoostResource.Silver);
                    Context.ProductionName.SetLocalizedValue("forms-boost-silverProduction");
                    break;
            }

            // This is reached with null when BoostType matches none of the cases or the sector
            // stat is absent. The description and color then keep their previous values.
            if (res == null)
            {
                return;
            }
            Context.ProductionDescription.Set(Localizer.Instance.Localize(PerHourLocaleString, res.GetValueDetailedText(true, true, 1)));
            // The color flag is 0 for a negative rate and 1 for zero or a positive rate, so a rate
            // of -5 gives 0.
            Context.ProductionColor.Set(res.GetValue(false) < 0 ? 0 : 1);
        }

        protected override bool UpdateDevelopTimeAndCloseIfNeeded(UserReadContext user)
        {
            if (user.ConstructionData == null)
            {
                return false;
            }
            Resources developTime = user.ConstructionData.GetResourceMiningBoost(user);
            // Returning false keeps the popup open when the mining boost data is empty or this
            // resource's entry is zero or negative. An entry of 3600 for this resource goes on to
            // close the popup.
            if (developTime.IsEmpty() || developTime.Get(_resourcesProductionType) <= 0)
            {
                return false;
            }

            // True tells the caller the popup has been closed.
            Context.ClosePopup();
            return true;
        }
    }
}
