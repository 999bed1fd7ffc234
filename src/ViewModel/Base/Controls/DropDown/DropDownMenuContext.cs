/*
 * Drop-down whose list opens in a separate popup rather than inline. Set stores the items and the
 * localization choice, then SetIndex shows the selected entry's text and sprite. CheckIndex
 * replaces any out-of-range index with the first entry and logs a warning. OnOpenClick hands the
 * items, the current index and OnSelectItem as the answer callback to the drop-down popup. A
 * choice made there comes back through OnSelectItem, which updates the selection and raises
 * OnItemSelected.
 */
#region

using System;
using Assets.Dependencies.Utility;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;

#endregion

namespace Assets.ViewModel.Base.Controls.DropDown
{
    #region DropdownItemContext

    public class DropDownMenuContext : SimpleContext
    {
        #region Constants and Fields

        private static readonly ILog Log = LogManager.GetLogger(typeof(DropDownMenuContext));

        public virtual int Index { get; set; }

        public readonly StringProperty CurrValue = new StringProperty();
        public readonly StringProperty SelectedItemSprite = new StringProperty();

        private SmartIEnumerable<DropDownItemContext.DropdownItemState> _dropDownItems;

        private bool _useLocalization;

        #endregion

        #region Events

        /// <summary>
        /// Occurs only when item is actually selected (not when the context is set via SetIndex method)
        /// </summary>
        public event Action OnItemSelected;

        #endregion

        #region PublicMethods

        public void Set(SmartIEnumerable<DropDownItemContext.DropdownItemState> dropDownItems, int index = 0, bool useLocalization = true)
        {
            dropDownItems.ForceIfNotCasted();
            // A null or empty list returns early and keeps the previous items and selection.
            if (dropDownItems.IsNull || dropDownItems.Count == 0)
            {
                return;
            }

            // Checked against the new list before it is stored. For example, index 5 with three
            // items becomes 0 and a warning is logged.
            index = CheckIndex(dropDownItems, index);

            _dropDownItems = dropDownItems;
            // Kept so that SetIndex and the popup show text the same way this Set call asked for.
            _useLocalization = useLocalization;
            SetIndex(index);
        }


        public void SetIndex(int index)
        {
            // Nothing happens until Set has received a non-empty list.
            if (_dropDownItems.IsNull || _dropDownItems.Count == 0)
            {
                return;
            }

            index = CheckIndex(_dropDownItems, index);

            Index = index;
            CurrValue.Set(_useLocalization ? Localizer.Instance.Localize(_dropDownItems[index].Text) : _dropDownItems[index].Text);
            SelectedItemSprite.Set(_dropDownItems[index].SpriteName);
        }


        /// <summary>
        /// Valid indexes run from 0 to Count minus one. Anything else, negative values included,
        /// maps to 0 after a warning.
        /// </summary>
        private int CheckIndex(SmartIEnumerable<DropDownItemContext.DropdownItemState> dropDownItems, int index)
        {
            if (index < dropDownItems.Count && index >= 0)
            {
                return index;
            }

            Log.WarnFormat("Selected item {0} out of range: {1}", index, dropDownItems.Count);
            return 0;
        }


        /// <summary>
        /// Returns the raw Text even when localization is on. Unlike SetIndex, it does not clamp
        /// the index, so the index must be valid.
        /// </summary>
        public String GetStringByIndex(int index)
        {
            return _dropDownItems[index].Text;
        }

        #endregion

        #region Mehods called from View(xml)

        public void OnOpenClick()
        {
            // OnSelectItem is passed as the popup's answer callback, so a choice in the popup runs
            // SetIndex and raises OnItemSelected.
            AppViewModel.Popups.Open(PopupType.DropDownPopup,
                new DropDownPopupContext.State() { DropDownItems = _dropDownItems, CurSelectedItem = Index, UseLocalization = _useLocalization, OnAnswer = OnSelectItem });
        }


        public void OnSelectItem(int index)
        {
            SetIndex(index);

            if (OnItemSelected != null)
            {
                OnItemSelected();
            }
        }

        #endregion
    }

    #endregion
}
