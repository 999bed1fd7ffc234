using Assets.ViewModel.Base.Common.Navigation;
using Xunit;

namespace Assembly_CSharp.Tests.Contexts
{
    public class SceneContextsTests
    {
        [Fact]
        public void TheSceneContextsAreBuiltBeforeTheAppHoldsThem()
        {
            // AppViewModel.Init builds the manager before it sets AppViewModel.SceneManager, so no
            // scene context may read the manager while being built; Reset builds them again.
            var scenes = new MainSceneManager();
            scenes.Reset();

            Assert.True(scenes.UiSceneContext.SectorActive.Value);
        }
    }
}
