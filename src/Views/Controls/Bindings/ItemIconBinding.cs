using Assets.ViewModel.Base.Controls.Components.Inventory;
using Assets.ViewModel.Base.Controls.MainScene.Items;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Base.Common.Views.NGUI;
using Assets.Views.Common.Binding.Core.Helpers;
using Assets.Views.Common.UI.Animations;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
    [AddComponentMenu("Braredex/Bindings/Game/Item Icon Binding")]
    public class ItemIconBinding : BaseContentIconBinding
    {
        #region public methods

        /// <summary>
        /// The template is set before the base awake so the base class sees it; item icons use the
        /// content id as the sprite name.
        /// </summary>
        protected override void OnAwake()
        {
            Template = "{0}";
            base.OnAwake();
        }

        #endregion
    }
}
