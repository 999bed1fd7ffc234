/*
 * Copies a bound float property into a widget's alpha each time the property changes.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    [AddComponentMenu("Braredex/Binding/Alpha Binding")]
    [Obsolete("Use new Binging")]
    public class AlphaBinding : NguiBinding
    {
        public UIWidget Widget;
        private Property<float> _property;

        protected override void Bind()
        {
            Property property = FindProperty(Path);
            if (property == null) return;
            // The subscription happens only when Path resolves to a float property; otherwise no
            // change ever reaches OnChange.
            if (!PropertiesHelper.TryGetProperty(property, out _property)) return;
            property.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            Unsubscribe(ref _property);
        }

        protected override void OnChange()
        {
            // _property converts implicitly to its float value here. Widget is only the
            // inspector-assigned reference and is never looked up.
            Widget.alpha = _property;
        }
    }
}
