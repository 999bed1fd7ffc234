/*
 * Inline drop-down control. Set takes a list of item states, builds one DropDownItemContext per
 * entry in DropDownList and wires each item's click to OnSelectItem. SetIndex updates the shown
 * text from the chosen item and collapses the list, and OnOpenClick toggles the list open or
 * closed. The default index given to Set is reapplied every time the context is enabled.
 * OnItemSelected fires only for selections made through OnSelectItem.
 */
#region

using System;
using Assets.Dependencies.Utility;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

#endregion

namespace Assets.ViewModel.Base.Controls.DropDown
{
    #region DropdownItemContext

    public class DropDownContext : SimpleContext
    {
        #region Constants and Fields

        public virtual int Index { get; set; }

        public readonly Collection<DropDownItemContext> DropDownList = new Collection<DropDownItemContext>();

        public readonly StringProperty CurrValue = new StringProperty();
        public readonly BoolProperty DropDownVisibility = new BoolProperty();

        /// <summary>
        /// Holds the raw item data that SetIndex checks and GetStringByIndex reads. It keeps its
        /// default until Set receives a non-empty list.
        /// </summary>
        private SmartIEnumerable<DropDownItemContext.DropdownItemState> _dropDownItems;

        private int _defaultIndex;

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
            // A null or empty list returns early and keeps whatever items and default index were
            // set before.
            if (dropDownItems.IsNull || dropDownItems.Count == 0)
            {
                return;
            }

            _dropDownItems = dropDownItems;

            // Each item gets its position as its index, so clicking the third entry calls
            // OnSelectItem with 2.
            DropDownList.Set(dropDownItems, (name, i) =>
            {
                var x = new DropDownItemContext(dropDownItems[i], i, useLocalization);
                x.OnClick += OnSelectItem;
                return x;
            });

            // Stored so that OnEnabled restores this same selection each time the control is
            // enabled again, replacing any choice the user made before.
            _defaultIndex = index;
            SetIndex(_defaultIndex);
        }


        protected override void OnEnabled()
        {
            SetIndex(_defaultIndex);
        }


        protected override void OnDisabled()
        {
            DropDownVisibility.Set(false);
        }


        public void SetIndex(int index)
        {
            // Does nothing until Set has received a non-empty list.
            if (_dropDownItems.IsNull || _dropDownItems.Count == 0)
            {
                return;
            }

            // The index is used as given to read DropDownList, so it must lie between 0 and the
            // item count minus one.
            Index = index;
            CurrValue.Set(DropDownList[index].TextValue);

            DropDownVisibility.Set(false);
        }


        /// <summary>
        /// Returns the item's raw Text, not the localized TextValue. The index must be within the
        /// list.
        /// </summary>
        public String GetStringByIndex(int index)
        {
            return _dropDownItems[index].Text;
        }

        #endregion

        #region Mehods called from View(xml)

        public void OnOpenClick()
        {
            DropDownVisibility.Set(!DropDownVisibility.Value);
        }


        /// <summary>
        /// The text argument is ignored, so this overload behaves exactly like the int-only one
        /// below.
        /// </summary>
        public void OnSelectItem(string textValue, int index)
        {
            SetIndex(index);

            if (OnItemSelected != null)
            {
                OnItemSelected();
            }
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
