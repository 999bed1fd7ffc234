using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Forms.BuildingShop;
using Assets.Views.Base.Controls.MainScene.Navigation;
using Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The HUD's controls as the scenes that the program loads hold them, pressed with no view
    /// made by the test.
    /// </summary>
    public class SceneViewsTests : FormJobs
    {
        private const int Mine = 9501;

        [Fact]
        public void TheBottomMenusMapButtonSwitchesToTheMapWithTheGlobalMapEnabled()
        {
            var press = Click(SceneContext<BottomMenuView>(), "OnGoToMapClick");

            // The loaded map scene comes up at once; it is read in the same run, as the session
            // counts a program off the sector as down and starts it anew.
            Assert.True(SignedInSession.Run(() =>
            {
                press();
                return AppViewModel.CurrentScene == SceneId.Map && AppViewModel.SceneManager.MapSceneContext.GlobalMap.Enabled;
            }));
        }

        [Fact]
        public void ABuildingFromTheShopIsPlacedOnTheSectorsGridAndBought()
        {
            // A resource building of two by two cells that the user's shop offers.
            EditStatic(s =>
            {
                if (!s.SceneObjectTypes.Exists(t => t.Id == Mine))
                {
                    s.SceneObjectTypes.Add("{\"i\":9501,\"n\":{\"c\":\"Mine\"},\"gi\":{\"li\":{\"1\":{\"u\":\"mine\"}},\"sx\":2,\"sy\":2},\"bi\":{\"g\":3,\"lc\":[{}]},\"si\":{\"ro\":[],\"l\":1,\"lc\":[{\"p\":{\"m\":50},\"c\":60}]}}".FromJsonStr<SceneObjectType>(false));
                }
            });
            EditUser(u => u.Buying.TryAddToShopTabs(StaticData.GetObjectType(Mine)));
            var shop = OpenForm<BuildingShopContext>(FormType.BuildingShopForm);
            var info = OpenFormBy<BuildingInfoContext>(FormType.BuildingInfoForm, shop.ResourceBuildings.Single(b => b.BuildingTypeId.Value == Mine).OnOpenCallback);

            SignedInSession.Run(info.BuildingInfo.UpgradeObject.OnActionClick);
            var bought = JObject.Parse(Sent("Buy", Click(SceneContext<BuildingMenuView>(), "OnSaveBuildingClick")).Body)["o"]["o"];

            // The sector's first free place: the grid's middle cell, one step up.
            Assert.Equal(Mine, (int)bought["t"]);
            Assert.Equal(146, (int)bought["gi"]["x"]);
            Assert.Equal(147, (int)bought["gi"]["y"]);
        }
    }
}
