/*
 * One row of the popup drop-down list, built from an item state, its own position and the
 * currently selected position. Besides the text and sprite, it exposes the item size and whether
 * this row is the selected one. A click reports the stored position through OnClick.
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

    public class DropDownMenuItemContext : SimpleContext
    {
        #region Constants and Fields

        public Action<int> OnClick;

        private readonly int _index;

        public readonly StringProperty TextValue = new StringProperty();
        public readonly StringProperty SpriteValue = new StringProperty();
        public readonly BoolProperty IsSelected = new BoolProperty();
        public readonly BoolProperty ShowDelimeter = new BoolProperty();
        public readonly IntProperty Size = new IntProperty();

        #endregion

        #region Constructor

        public DropDownMenuItemContext(DropDownItemContext.DropdownItemState value, int index, int curIndex = 0, bool useLocalization = true)
        {
            // With localization on, Text is treated as a key; otherwise it is shown verbatim.
            TextValue.Set(useLocalization ? Localizer.Instance.Localize(value.Text) : value.Text);
            SpriteValue.Set(value.SpriteName);

            _index = index;

            Size.Set(value.Size);
            // With the default curIndex of 0 the first row is marked selected. For example,
            // curIndex 2 marks only the row built with index 2.
            IsSelected.Set(curIndex == index);
        }

        #endregion

        #region Methods onClick

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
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
