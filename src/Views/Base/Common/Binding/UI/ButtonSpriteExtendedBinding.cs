/*
 * Adds a second boolean path to the multi-sprite binding. While that toggle property holds false,
 * DisabledSprite is set as the new value before the base change handling runs. Bind, Unbind and
 * RegisterPaths each call the base first and then handle TogglePath.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
    [Obsolete("Not used. Delete this", false)]
    public class ButtonSpriteExtendedBinding : MultiSpriteBinding
    {
        public BindingPath TogglePath;

        public string DisabledSprite;

        private Property<bool> _toggleProperty;

        protected override void Bind()
        {
            base.Bind();


            Property property = FindProperty(TogglePath);
            if (property == null) return;
            // The subscription happens only when TogglePath resolves to a bool property; otherwise
            // the binding behaves like its base.
            if (!PropertiesHelper.TryGetProperty(property, out _toggleProperty)) return;
            property.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            base.Unbind();
            if (_toggleProperty != null)
            {
                Unsubscribe(ref _toggleProperty);
            }
        }

        protected override void OnChange()
        {
            // A true toggle or a missing toggle property leaves the sprite to BaseOnChange alone.
            if (_toggleProperty != null && !_toggleProperty.Value)
            {
                SetNewValue(DisabledSprite);
            }

            base.BaseOnChange();
        }

        protected override void RegisterPaths()
        {
            base.RegisterPaths();
            RegisterPath(ref TogglePath);
        }
    }
}
