/*
 * Checks the technology forms against the session's static data. The tree form shows the one
 * technology's cell, and the info form shows a technology, lists the technology it requires and
 * sends a research when bought. Each test edits static or user data through EditStatic and
 * EditUser before opening a form through FormJobs. It then steps the signed-in session until the
 * expected call or value shows up.
 */
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.ScientificCenter;
using Assets.ViewModel.Base.Forms.TechInfo;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class TechnologyFormsTests : FormJobs
    {
        // The static data's technology, researched in a minute for 100 money once the research
        // center is of level 1, and its cell in the tree.
        private const int Tactics = 1050;

        [Fact]
        public void TheTechnologyTreeShowsEachTechnologyInItsCell()
        {
            var form = OpenForm<TechnologyFormContextTdr>(FormType.TechnologyFormTdr, new TechnologyFormContextTdr.State());

            // Single() fails the test if the tree has more than one row, so a technology added to
            // the static data by another test would break this line before the cell is checked.
            var cell = form.TechTree.TechTreeRows.Single().Collection.ElementAt(0);
            Assert.Equal("Tactics", cell.Name.Value);
            Assert.False(cell.IsInvented.Value);
            // No research has been started, so the tree's first technology is not shown as in
            // progress.
            Assert.False(form.IsFirstTechInProgress.Value);
        }

        [Fact]
        public void TheTechnologyInfoShowsTheTechnologyAndItsBuyStartsTheResearch()
        {
            var info = OpenForm<TechInfoContext>(FormType.TechnologyInfoForm, SignedInSession.Run(() => new TechInfoContext.State(Tactics)));

            Assert.Equal("Tactics", info.TitleText.Value);
            Assert.False(info.IsInvented.Value);

            SignedInSession.Run(() => info.OnBuyClick());
            // Both parts of the check are needed. A Buy call left by an earlier test could be the
            // last one, but its body would not hold this id, so stepping goes on until this
            // research's call arrives.
            SignedInSession.StepUntil(() => SignedInSession.LastCall("Buy") != null && SignedInSession.LastCall("Buy").Body.Contains(Tactics.ToString()), "the research to be sent");
        }

        [Fact]
        public void TheTechnologyInfoListsTheTechnologyItRequires()
        {
            // Lenses require Tactics, which the user has not researched.
            EditStatic(s => s.SceneObjectTypes.Add("{\"i\":9602,\"n\":{\"c\":\"Lenses\"},\"gi\":{\"li\":{\"1\":{\"u\":\"tech_lenses\"}}},\"ci\":{\"lc\":[{}]},\"si\":{\"ro\":[{\"t\":1050,\"l\":1}],\"lc\":[{\"p\":{\"m\":50},\"c\":60}]}}".FromJsonStr<SceneObjectType>(false)));

            // 9602 is the Lenses type added just above, opened the same way as Tactics in the test
            // before.
            var info = OpenForm<TechInfoContext>(FormType.TechnologyInfoForm, SignedInSession.Run(() => new TechInfoContext.State(9602)));

            Assert.Equal(Tactics, info.RequiredObjects.Single().TypeId.Value);
        }

        [Fact]
        public void TheTechnologyInfoOfATechnologyWithNoDrawingStaysUpWhenADrawingPartComes()
        {
            // Optics, which has no drawing, and a drawing of two parts of another technology.
            EditStatic(s =>
            {
                s.SceneObjectTypes.Add("{\"i\":9603,\"n\":{\"c\":\"Optics\"},\"gi\":{\"li\":{\"1\":{\"u\":\"tech_optics\"}}},\"ci\":{\"lc\":[{}]},\"si\":{\"ro\":[],\"lc\":[{\"p\":{\"m\":50},\"c\":60}]}}".FromJsonStr<SceneObjectType>(false));
                // 9704 only carries a drawing of two parts and no name or research data, so the
                // part added below belongs to a drawing other than Optics'.
                s.SceneObjectTypes.Add("{\"i\":9704,\"di\":{\"p\":2,\"b\":false}}".FromJsonStr<SceneObjectType>(false));
            });
            OpenForm<TechInfoContext>(FormType.TechnologyInfoForm, SignedInSession.Run(() => new TechInfoContext.State(9603)));

            // FormJobs fails the test on the exception that the form's drawing filter reports.
            EditUser(u => u.Drawings.AddDrawingPart(new DrawingPart { TypeId = 9704, Part = 0 }));
            // Three frames give the open form time to react to the new drawing part. The test has
            // no assertion and passes when no exception is reported during them.
            SignedInSession.StepFrames(3);
        }
    }
}
