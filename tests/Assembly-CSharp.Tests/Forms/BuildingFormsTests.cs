using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Forms.BuildingShop;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class BuildingFormsTests : FormJobs
    {
        private const int Mine = 9501;

        public BuildingFormsTests()
        {
            // A resource building of the static data, built in a minute for 50 money, that the
            // user's shop offers.
            EditStatic(s =>
            {
                if (!s.SceneObjectTypes.Exists(t => t.Id == Mine))
                {
                    s.SceneObjectTypes.Add("{\"i\":9501,\"n\":{\"c\":\"Mine\"},\"gi\":{\"li\":{\"1\":{\"u\":\"mine\"}},\"x\":2,\"y\":2},\"bi\":{\"g\":3,\"lc\":[{}]},\"si\":{\"ro\":[],\"l\":1,\"lc\":[{\"p\":{\"m\":50},\"c\":60}]}}".FromJsonStr<SceneObjectType>(false));
                }
            });
            EditUser(u => u.Buying.TryAddToShopTabs(StaticData.GetObjectType(Mine)));
        }

        [Fact]
        public void TheBuildingShopOpensOnTheResourceBuildingsAndOpensABuildingsInfo()
        {
            var shop = OpenForm<BuildingShopContext>(FormType.BuildingShopForm);

            Assert.Equal((int)BuildingShopContext.Tabs.Resource, shop.TabIndex.Value);
            var mine = shop.ResourceBuildings.Single(b => b.BuildingTypeId.Value == Mine);
            Assert.Equal("Mine", mine.Name.Value);
            Assert.False(mine.IsLocked.Value);

            SignedInSession.Run(() => mine.OnOpenCallback());
            SignedInSession.StepUntil(() => AppViewModel.Forms.CurrentForm != null && AppViewModel.Forms.CurrentForm.Type == FormType.BuildingInfoForm, "the building's info to open");
        }

        [Fact]
        public void TheBuildingInfoShowsTheBuildingToBuild()
        {
            var info = OpenForm<BuildingInfoContext>(FormType.BuildingInfoForm, SignedInSession.Run(() => new BuildingInfoContext.State(StaticData.GetObjectType(Mine), null)));

            Assert.Equal("Mine", info.TitleText.Value);
        }
    }
}
