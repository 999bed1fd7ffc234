/*
 * Sets a UIWidget's depth from the Depths list, indexed by the bound value. An integer is used as
 * the index directly; a bool maps false to 0 and true to 1. The widget comes from Target if it has
 * one, otherwise from this object. Awake throws if neither has one.
 */
using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
    [AddComponentMenu("Braredex/Bindings/Multi Depth Binding")]
    internal class MultiDepthBinding : NguiBinding
    {
        #region fields

        public GameObject Target;
        /// <summary>
        /// Must cover every value the property can take; a bool property needs at least two
        /// entries.
        /// </summary>
        public List<int> Depths = new List<int>();

        protected UIWidget Widget;
        protected Property<int> ParamIndex;
        protected Property<bool> Enable;

        #endregion

        #region protected methods

        protected override void OnAwake()
        {
            if (Target != null)
            {
                Widget = Target.GetComponent<UIWidget>();
            }

            if (Widget == null)
            {
                Widget = gameObject.GetComponent<UIWidget>();
            }

            if (Widget == null)
                throw new NullReferenceException("Widget == null");
        }

        protected override void Bind()
        {
            var propertyValue = FindProperty(Path);
            if (propertyValue == null)
                return;

            // The integer form is tried first; Enable is looked up only if the property is not an
            // int.
            if (!PropertiesHelper.TryGetProperty(propertyValue, out ParamIndex)
                && !PropertiesHelper.TryGetProperty(propertyValue, out Enable))
            {
                return;
            }

            propertyValue.OnChange += OnChange;            
        }

        protected override void Unbind()
        {
            Unsubscribe(ref ParamIndex);
            Unsubscribe(ref Enable);
        }

        protected override void OnChange()
        {
            int param;
            
            if (ParamIndex != null)
            {
                param = ParamIndex.Value;
            }
            else if (Enable != null)
            {
                param = Enable.Read() ? 1 : 0;
            }
            else
            {
                return;
            }

            // Out-of-range values throw rather than clamp; value 3 with three depths throws.
            if (param < 0 || param >= Depths.Count)
            {
                throw new IndexOutOfRangeException(string.Format("ParamIndex is out of range! [value={0}] [count={1}]", param, Depths.Count));
            }

            SetNewDepth(Depths[param]);

            base.OnChange();
        }

        /// <summary>
        /// Virtual, so a subclass can apply the chosen depth another way.
        /// </summary>
        protected virtual void SetNewDepth(int param)
        {
            if (Widget == null)
                return;

            Widget.depth = param;
        }

        #endregion
    }
}
