using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Base.Common.Binding2.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.SynchBlock;
using Assets.Views.Base.Common.Binding2.TransportBlock;
using Assets.Views.Common.Binding.UI.Text;
using UnityEngine;
using Xunit;
using Binding2 = Assets.Views.Base.Common.Binding2.Binding;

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

        private static NguiVariableDataContext Form(string child, out GameObject widget)
        {
            var form = new GameObject("Form");
            widget = new GameObject(child);
            widget.transform.parent = form.transform;
            return form.AddComponent<NguiVariableDataContext>();
        }

        [Fact]
        public void TextBindingShowsTheContextPropertyOnItsLabelAndFollowsIt()
        {
            EngineLoop.Reset();
            var context = new TitleContext();
            GameObject title;
            var form = Form("Title", out title);
            var label = title.AddComponent<UILabel>();
            var binding = title.AddComponent<NguiTextBinding>();
            binding.Path = new BindingPath("Title");
            form.SetContext(context);

            // The binding resolves its context once the engine has started it.
            EngineLoop.Step();
            Assert.Equal("Vault", label.text);

            context.Title.Set("Titanite mine");
            Assert.Equal("Titanite mine", label.text);

            // Without a context the binding lets go of the property.
            form.SetContext(null);
            context.Title.Set("Barracks");
            Assert.Equal("Titanite mine", label.text);
        }

        [Fact]
        public void BlockBindingKeepsAnInputAndTheContextPropertyInStep()
        {
            EngineLoop.Reset();
            var context = new TitleContext();
            GameObject name;
            var form = Form("Name", out name);
            // Inactive until its blocks are set, as the engine restores them before waking it.
            name.SetActive(false);
            var input = name.AddComponent<UIInput>();
            var binding = name.AddComponent<Binding2>();
            binding.PropertyBlock.Properties.Add(new PropertyData { Path = new BindingPath("Title") });
            binding.ReceiverBlock.Receivers.Add(new ComponentPropertyReference(input, "value")
            {
                Events = new List<EventPropertyReference> { new EventPropertyReference(input, "onChange") }
            });
            binding.SynchronizerBlock = new NguiTextBindingSynchBlock();
            binding.TransportBlock = new DirectTransport();
            form.SetContext(context);
            name.SetActive(true);
            EngineLoop.Step();

            Assert.Equal("Vault", input.value);

            context.Title.Set("Uranium mine");
            Assert.Equal("Uranium mine", input.value);

            // What the player types goes back to the context.
            input.value = "Barracks";
            Assert.Equal("Barracks", context.Title.Value);
        }
    }
}
