/*
 * Content icon binding that sets its name template to the bare "{0}" before the base awake logic
 * runs.
 */
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
    [AddComponentMenu("Braredex/Bindings/Game/Item Icon Binding")]
    public class ItemIconBinding : BaseContentIconBinding
    {
        #region public methods

        protected override void OnAwake()
        {
            Template = "{0}";
            base.OnAwake();
        }

        #endregion
    }
}
