using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.UI.Text;
using UnityEngine;
using Xunit;

namespace Assembly_CSharp.Tests.Views
{
    public class BindingTests
    {
        private class TitleContext : Context
        {
            public readonly StringProperty Title = new StringProperty("Vault");

            private bool _enabled;

            public override bool Enabled
            {
                get { return _enabled; }
            }

            protected override void EnableImpl()
            {
                _enabled = true;
            }

            protected override void DisableImpl()
            {
                _enabled = false;
            }
        }

        [Fact]
        public void TextBindingShowsTheContextPropertyOnItsLabelAndFollowsIt()
        {
            EngineLoop.Reset();
            var form = new GameObject("Form");
            var dataContext = form.AddComponent<NguiVariableDataContext>();
            var title = new GameObject("Title");
            title.transform.parent = form.transform;
            var label = title.AddComponent<UILabel>();
            var binding = title.AddComponent<NguiTextBinding>();
            binding.Path = new BindingPath("Title");
            var context = new TitleContext();

            dataContext.SetContext(context);
            // The binding resolves its context once the engine has started it.
            EngineLoop.Step();
            Assert.Equal("Vault", label.text);

            context.Title.Set("Titanite mine");
            Assert.Equal("Titanite mine", label.text);

            // Without a context the binding lets go of the property.
            dataContext.SetContext(null);
            context.Title.Set("Barracks");
            Assert.Equal("Titanite mine", label.text);
        }
    }
}
