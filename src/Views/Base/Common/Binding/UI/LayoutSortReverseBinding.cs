/*
 * Maps a bound boolean onto the Reverse flag of the LayoutSortByName component on the same
 * GameObject.
 */
using System;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.UI;
using Assets.Views.Common.Layouts;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
    [Serializable][RequireComponent(typeof(LayoutSortByName))][Obsolete][AddComponentMenu("Braredex/Binding/LayoutSortReverseBinding")]
    public class LayoutSortReverseBinding : NguiBooleanBinding
    {
        private LayoutSortByName _sortByNameComponent;

        protected override void OnAwake()
        {
            base.OnAwake();
            // A missing LayoutSortByName is treated as a setup error and throws during Awake;
            // ApplyNewValue still checks for null and then does nothing.
            _sortByNameComponent = GetComponent<LayoutSortByName>();

            if (_sortByNameComponent == null)
            {
                throw new InvalidOperationException("LayoutSortReverseBinding: Cannot find LayoutSortByName component!");
            }
        }

        protected override void ApplyNewValue(bool newValue)
        {
            if (_sortByNameComponent == null)
                return;

            _sortByNameComponent.Reverse = newValue;
        }
    }
}
