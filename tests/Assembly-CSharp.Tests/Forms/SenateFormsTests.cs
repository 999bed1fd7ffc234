using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Senate;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class SenateFormsTests : FormJobs
    {
        [Fact]
        public void TheSenateShowsTheSectorsTroopTotals()
        {
            // The senate building (type 100) in the user's sector, which the form is about.
            EditStatic(s =>
            {
                if (!s.SceneObjectTypes.Exists(t => t.Id == 100))
                {
                    s.SceneObjectTypes.Add("{\"i\":100,\"n\":{\"c\":\"Senate\"},\"gi\":{\"li\":{\"1\":{\"u\":\"senate\"}}},\"bi\":{\"g\":0,\"lc\":[{}]},\"si\":{\"ro\":[],\"l\":1,\"lc\":[{\"p\":{\"m\":50},\"c\":60}]}}".FromJsonStr<SceneObjectType>(false));
                }
            });
            // Its troops: 25 troopers only, whatever earlier tests left.
            Troops kept = null;
            EditUser(u =>
            {
                kept = u.RawGameData.TroopsData.Troops;
                var troops = new Troops();
                troops.AddTroops(1, 25);
                u.RawGameData.TroopsData.Troops = troops;
            });
            EditUser(u => u.RawGameData.Sector.SectorScene.SceneObjects.Add("{\"i\":805,\"t\":100,\"c\":{},\"bi\":{},\"gi\":{\"x\":1,\"y\":1}}".FromJsonStr<SceneObject>(false)));
            try
            {
                var senate = OpenForm<SenateContext>(FormType.SenateForm);

                // 25 troopers of attack 12 each.
                Assert.Equal(25, senate.SectorInfoTab.TotalUnitsCount.Value);
                Assert.Equal(300, senate.SectorInfoTab.TotalAttack.Value);
            }
            finally
            {
                EditUser(u =>
                {
                    u.RawGameData.Sector.SectorScene.SceneObjects.RemoveAll(b => b.Id == 805);
                    u.RawGameData.TroopsData.Troops = kept;
                });
            }
        }
    }
}
