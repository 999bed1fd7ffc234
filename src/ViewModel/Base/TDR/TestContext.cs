/*
 * Builds a form whose initialization sets its title to "TestForm" after the base setup.
 */
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.TDR
{
    public class TestContext : FormContext
    {
        public TestContext()
        {

        }

        protected override void Initialize(Assets.Model.Base.Gameplay.UserReadContext user)
        {
            base.Initialize(user);
            TitleText.Set("TestForm");
        }
    }
}
