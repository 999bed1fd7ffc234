/*
 * Checks the building shop and the building info form against the signed-in session's static data,
 * and checks that a shop entry's icon binding follows the entry's building id. Each test opens a
 * form through the inherited OpenForm and reads the bound values on its context. Work that touches
 * the engine or static data runs inside SignedInSession.Run.
 */
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Forms.BuildingShop;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Controls.Bindings;
using UnityEngine;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class BuildingFormsTests : FormJobs
    {
        // The static data's resource building that the new user's shop offers, built in a minute
        // for 100 money on the sector's uranium ore.
        private const int Mine = 102;

        [Fact]
        public void TheBuildingShopOpensOnTheResourceBuildingsAndOpensABuildingsInfo()
        {
            var shop = OpenForm<BuildingShopContext>(FormType.BuildingShopForm);

            // TabIndex holds the tab as an int, so the enum is cast before comparing.
            Assert.Equal((int)BuildingShopContext.Tabs.Resource, shop.TabIndex.Value);
            // Single fails the test if the resource list holds the mine twice or not at all.
            var mine = shop.ResourceBuildings.Single(b => b.BuildingTypeId.Value == Mine);
            Assert.Equal("Uranium mine", mine.Name.Value);
            Assert.False(mine.IsLocked.Value);

            // The callback only starts the switch, so StepUntil keeps stepping until the building
            // info form is the current form.
            SignedInSession.Run(() => mine.OnOpenCallback());
            SignedInSession.StepUntil(() => AppViewModel.Forms.CurrentForm != null && AppViewModel.Forms.CurrentForm.Type == FormType.BuildingInfoForm, "the building's info to open");
        }

        [Fact]
        public void TheBuildingInfoShowsTheBuildingToBuild()
        {
            // The State is built inside Run because StaticData.GetObjectType reads the session's
            // static data; the test passes null as the second argument.
            var info = OpenForm<BuildingInfoContext>(FormType.BuildingInfoForm, SignedInSession.Run(() => new BuildingInfoContext.State(StaticData.GetObjectType(Mine), null)));

            Assert.Equal("Uranium mine", info.TitleText.Value);
        }

        [Fact]
        public void AShopEntrysBuildingIconFollowsItsBuildingId()
        {
            var other = 0;
            var names = SignedInSession.Run(() =>
            {
                // Builds a minimal view by hand: an Entry object carrying the data context, and a
                // child Icon carrying the sprite and a binding whose path is BuildingTypeId, with
                // empty Atlases and AnchorTargets.
                var entry = new BuildingShopItemContext();
                entry.BuildingTypeId.Set(Mine);
                var item = new GameObject("Entry");
                var view = item.AddComponent<NguiVariableDataContext>();
                var icon = new GameObject("Icon");
                icon.transform.parent = item.transform;
                var sprite = icon.AddComponent<UISprite>();
                var binding = icon.AddComponent<ContentIconBinding>();
                binding.Path = new BindingPath("BuildingTypeId");
                binding.AtlasesParams = new ContentIconBinding.Atlases();
                binding.AnchorTargetsObjects = new ContentIconBinding.AnchorTargets();
                view.SetContext(entry);
                // One engine step lets the binding apply the context before the first sprite name
                // is read.
                EngineLoop.Step();
                var first = sprite.spriteName;

                // The entry is reused for another building.
                other = StaticData.Current.SceneObjectTypes.First(t => t.IsBuilding && t.Id != Mine).Id;
                // No step runs between this set and the read, so the sprite name must change as
                // soon as the id changes; for the mine the names run "b_102", then "b_" plus the
                // other id.
                entry.BuildingTypeId.Set(other);
                var shown = new[] { first, sprite.spriteName };
                // The hand-built objects are destroyed so they don't outlive the test in the
                // shared session.
                Object.Destroy(item);
                return shown;
            });

            Assert.Equal(new[] { "b_" + Mine, "b_" + other }, names);
        }
    }
}
