using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.ScientificCenter;
using Assets.ViewModel.Base.Forms.TechInfo;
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

            var cell = form.TechTree.TechTreeRows.Single().Collection.ElementAt(0);
            Assert.Equal("Tactics", cell.Name.Value);
            Assert.False(cell.IsInvented.Value);
            Assert.False(form.IsFirstTechInProgress.Value);
        }

        [Fact]
        public void TheTechnologyInfoShowsTheTechnologyAndItsBuyStartsTheResearch()
        {
            var info = OpenForm<TechInfoContext>(FormType.TechnologyInfoForm, SignedInSession.Run(() => new TechInfoContext.State(Tactics)));

            Assert.Equal("Tactics", info.TitleText.Value);
            Assert.False(info.IsInvented.Value);

            SignedInSession.Run(() => info.OnBuyClick());
            SignedInSession.StepUntil(() => SignedInSession.LastCall("Buy") != null && SignedInSession.LastCall("Buy").Body.Contains(Tactics.ToString()), "the research to be sent");
        }
    }
}
