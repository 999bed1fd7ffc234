using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.ScientificCenter;
using Assets.ViewModel.Base.Forms.TechInfo;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class TechnologyFormsTests : FormJobs
    {
        private const int Optics = 9601;

        public TechnologyFormsTests()
        {
            // A technology of the static data, researched in a minute for 50 money, and the
            // tree's cell that shows it.
            EditStatic(s =>
            {
                if (!s.SceneObjectTypes.Exists(t => t.Id == Optics))
                {
                    s.SceneObjectTypes.Add("{\"i\":9601,\"n\":{\"c\":\"Optics\"},\"gi\":{\"li\":{\"1\":{\"u\":\"tech_optics\"}}},\"ci\":{\"lc\":[{}]},\"si\":{\"ro\":[],\"lc\":[{\"p\":{\"m\":50},\"c\":60}]}}".FromJsonStr<SceneObjectType>(false));
                }
                s.TechnologyTreeData = new System.Collections.Generic.List<TreeElement> { new TreeElement { TypeId = Optics, X = 0, Y = 1 } };
            });
        }

        public override void Dispose()
        {
            base.Dispose();
            EditStatic(s => s.TechnologyTreeData = null);
        }

        [Fact]
        public void TheTechnologyTreeShowsEachTechnologyInItsCell()
        {
            var form = OpenForm<TechnologyFormContextTdr>(FormType.TechnologyFormTdr, new TechnologyFormContextTdr.State());

            var cell = form.TechTree.TechTreeRows.Single().Collection.ElementAt(1);
            Assert.Equal("Optics", cell.Name.Value);
            Assert.False(cell.IsInvented.Value);
            Assert.False(form.IsFirstTechInProgress.Value);
        }

        [Fact]
        public void TheTechnologyInfoShowsTheTechnologyAndItsBuyStartsTheResearch()
        {
            var info = OpenForm<TechInfoContext>(FormType.TechnologyInfoForm, SignedInSession.Run(() => new TechInfoContext.State(Optics)));

            Assert.Equal("Optics", info.TitleText.Value);
            Assert.False(info.IsInvented.Value);

            SignedInSession.Run(() => info.OnBuyClick());
            SignedInSession.StepUntil(() => SignedInSession.LastCall("Buy") != null && SignedInSession.LastCall("Buy").Body.Contains(Optics.ToString()), "the research to be sent");
        }

        [Fact]
        public void TheTechnologyInfoListsTheTechnologyItRequires()
        {
            // Lenses require Optics, which the user has not researched.
            EditStatic(s => s.SceneObjectTypes.Add("{\"i\":9602,\"n\":{\"c\":\"Lenses\"},\"gi\":{\"li\":{\"1\":{\"u\":\"tech_lenses\"}}},\"ci\":{\"lc\":[{}]},\"si\":{\"ro\":[{\"t\":9601,\"l\":1}],\"lc\":[{\"p\":{\"m\":50},\"c\":60}]}}".FromJsonStr<SceneObjectType>(false)));

            var info = OpenForm<TechInfoContext>(FormType.TechnologyInfoForm, SignedInSession.Run(() => new TechInfoContext.State(9602)));

            Assert.Equal(Optics, info.RequiredObjects.Single().TypeId.Value);
        }
    }
}
