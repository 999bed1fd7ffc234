/*
 * Registers a list of paths for one binding and, in the generic subclass, reads each bound
 * property into a Values array through a helper chosen by the subclass. Bind and Unbind keep the
 * property and helper lists aligned by index and rely on the base class unbinding before every
 * rebind.
 */
using System.Collections.Generic;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Common.Binding.Core
{
    public abstract class NguiMultiBinding : NguiBaseBinding
    {
        public List<BindingPath> Paths;

        protected override void RegisterPaths()
        {
            if (Paths == null) return;
            for (int i = 0; i < Paths.Count; i++)
            {
                BindingPath path = Paths[i];
                RegisterPath(ref path);
                // Written back so that null entries become the empty paths RegisterPath created.
                Paths[i] = path;
            }
        }
    }

    public abstract class NguiMultiPropertiesBinding<T>: NguiMultiBinding
    {
        protected T[] Values { get; private set; }

        protected readonly List<ViewModel.Base.Common.Contextes.Core.Property> _properties = new List<ViewModel.Base.Common.Contextes.Core.Property>();
        private readonly List<PropertiesHelper<T>> _helpers = new List<PropertiesHelper<T>>();

        protected override void Bind()
        {
            foreach (var path in Paths)
            {
                var property = FindProperty(path);
                // Unresolved paths are skipped, so Values indices follow found properties, not
                // Paths: with [A, B, C] and B missing, A is at 0 and C at 1.
                if (property == null)
                {
                    continue;
                }
                property.OnChange += OnChange;
                var helper = CreateHelper();
                if (helper != null)
                {
                    helper.UpdateGetter(property);
                }
                _helpers.Add(helper);
                _properties.Add(property);
            }

            // Values stays null when nothing was found, so OnChange then returns without raising
            // OnBindingValueProcessed.
            if (_helpers.Count > 0) Values = new T[_helpers.Count];
        }

        protected override void Unbind()
        {
            foreach (var prop in _properties)
            {
                prop.OnChange -= OnChange;
            }
            _properties.Clear();
            _helpers.Clear();
            Values = null;
        }

        protected override void OnChange()
        {
            if (Values == null) return;

            for (int i = 0; i < _helpers.Count; i++)
            {
                var helper = _helpers[i];
                if (helper != null) Values[i] = helper.GetValue();
                else
                {
                    // Without a helper the property is read directly, or as default(T) when its
                    // value type is not T.
                    var prop = _properties[i] as ViewModel.Base.Common.Contextes.Core.Property<T>;
                    Values[i] = prop != null ? prop.Value : default(T);
                }
            }

            BaseOnChange();
        }

        protected abstract PropertiesHelper<T> CreateHelper();
    }
}
