/*
 * One row of the inline drop-down, built from a DropdownItemState and its position in the list.
 * The constructor fixes the displayed text, localized on request, and the sprite. When the view
 * calls OnClickCallback, the stored position is passed to OnClick, which DropDownContext points at
 * its OnSelectItem.
 */
#region

using System;
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

#endregion

namespace Assets.ViewModel.Base.Controls.DropDown
{
    #region DropdownItemContext

    public class DropDownItemContext : SimpleContext
    {
        public enum ElementSize
        {
            Normal,
            Big
        }

        #region Classes

        /// <summary>
        /// Plain data for one entry: its text or localization key, its sprite name and its size.
        /// Both drop-down variants and the popup menu items are built from it.
        /// </summary>
        public struct DropdownItemState
        {
            public string Text;
            public string SpriteName;
            public ElementSize Size;
        }

        #endregion

        #region Constants and Fields

        /// <summary>
        /// A public delegate so the owning list can attach a handler. A click with no handler
        /// attached does nothing.
        /// </summary>
        public Action<int> OnClick;

        private readonly int _index;

        public readonly StringProperty TextValue = new StringProperty();
        public readonly StringProperty SpriteValue = new StringProperty();

        #endregion

        #region Constructor

        public DropDownItemContext(DropdownItemState value, int index, bool useLocalization = true)
        {
            // With localization on, Text is treated as a key; otherwise it is shown verbatim.
            TextValue.Set(useLocalization ? Localizer.Instance.Localize(value.Text) : value.Text);
            SpriteValue.Set(value.SpriteName);

            _index = index;
        }

        #endregion

        #region Methods onClick

        public void OnClickCallback()
        {
            if (OnClick != null)
            {
                OnClick(_index);
            }
        }

        #endregion
    }

    #endregion
}
