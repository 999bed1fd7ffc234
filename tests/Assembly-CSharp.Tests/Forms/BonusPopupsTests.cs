/*
 * Checks that each building bonus popup type, opened with the state that the info form's bonus
 * button would pass, lists one row for each level of a building type. Depot type 9502 is added to
 * the static data, with two level entries, only when it is absent. Rows picks the row collection
 * that matches the popup type, so one assertion serves all nine cases.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.ViewModel.Base.Popups.BuildingBonusPopups;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class BonusPopupsTests : FormJobs
    {
        /// <summary>
        /// Id of the test's building type, used both in the static JSON and as BuildTypeId.
        /// </summary>
        private const int Depot = 9502;

        /// <summary>
        /// A building's bonus popup, opened as its info form's bonus button does, lists a row for
        /// each of the building's levels from the static data.
        /// </summary>
        [Theory]
        [InlineData(PopupType.ResourceProductionBonusPopup)]
        [InlineData(PopupType.EmbassyBonusPopup)]
        [InlineData(PopupType.BunkerBonusPopup)]
        [InlineData(PopupType.ExtractorRigBonusPopup)]
        [InlineData(PopupType.WarehouseBonusPopup)]
        [InlineData(PopupType.RadarBonusPopup)]
        [InlineData(PopupType.OneColumnBonusPopup)]
        [InlineData(PopupType.BuildingBankBonusPopup)]
        [InlineData(PopupType.OneColumnBonusStaticTablePopup)]
        public void ABuildingsBonusPopupListsItsLevels(PopupType type)
        {
            EditStatic(s =>
            {
                // Every theory case runs this edit and the type is never removed, so it is added
                // only on the first run.
                if (!s.SceneObjectTypes.Exists(t => t.Id == Depot))
                {
                    s.SceneObjectTypes.Add(("{\"i\":9502,\"n\":{\"c\":\"Depot\"},\"gi\":{\"li\":{\"1\":{\"u\":\"depot\"}}},\"bi\":{\"g\":3,\"lc\":["
                        + "{\"r\":{\"m\":10},\"s\":{\"m\":1000},\"p\":{\"m\":100},\"a\":{\"m\":0.1}},"
                        + "{\"r\":{\"m\":20},\"s\":{\"m\":2000},\"p\":{\"m\":200},\"a\":{\"m\":0.2}}]}}").FromJsonStr<SceneObjectType>(false));
                }
            });

            // BuildId is 0, so only BuildTypeId ties the popup to the depot. The popup type is
            // passed both as the argument and inside the state.
            var popup = OpenPopup<BonusesPopupContext>(AppViewModel.Alerts, type, new BonusesPopupContext.State { BuildId = 0, BuildTypeId = Depot, PopupType = type });

            // The two level entries of the JSON must give rows for levels 1 and 2, in that order.
            Assert.Equal(new[] { 1, 2 }, Rows(popup, type).Select(r => r.BonusLevel.Value));
        }

        private static IEnumerable<BaseBonusPopupItemContext> Rows(BonusesPopupContext popup, PopupType type)
        {
            switch (type)
            {
                case PopupType.ResourceProductionBonusPopup: return popup.ResourceProductionBonuses;
                case PopupType.EmbassyBonusPopup: return popup.EmbassyBonuses;
                case PopupType.BunkerBonusPopup: return popup.BunkerBonuses;
                case PopupType.ExtractorRigBonusPopup: return popup.ExtractorRigBonuses;
                case PopupType.WarehouseBonusPopup: return popup.WarehouseBonuses;
                case PopupType.RadarBonusPopup: return popup.RadarBonuses;
                case PopupType.BuildingBankBonusPopup: return popup.BuildingBankBonuses;
                // OneColumnBonusPopup and OneColumnBonusStaticTablePopup both fall to this default
                // and read OneColumnBonuses.
                default: return popup.OneColumnBonuses;
            }
        }
    }
}
