/*
 * Shows a list of drop-down items in a popup and builds one menu item context per entry, each with
 * its delimiter flag. The chosen index goes to the state's OnAnswer callback before the popup
 * closes.
 */
using System;
using Assets.Dependencies.Utility;
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.DropDown;

namespace Assets.ViewModel.Base.Popups
{
	public class DropDownPopupContext : PopupContext<DropDownPopupContext.State>
	{
		public class State
		{
			public SmartIEnumerable<DropDownItemContext.DropdownItemState> DropDownItems;
            public int CurSelectedItem;
            public bool UseLocalization;
            public Action<int> OnAnswer;
        }

        private const int PopupSize = 11;

        public readonly Collection<DropDownMenuItemContext> PopupItems = new Collection<DropDownMenuItemContext>();

        protected override void Set()
        {
            CurrentState.DropDownItems.ForceIfNotCasted();
            // A null or empty item list is rejected with ArgumentException after ForceIfNotCasted
            // has been called on it.
            if (CurrentState.DropDownItems.IsNull || CurrentState.DropDownItems.Count == 0)
            {
                throw new ArgumentException("Invalid DropDownListItems");
            }

            PopupItems.Set(CurrentState.DropDownItems, (name, i) =>
            {
                var item = new DropDownMenuItemContext(CurrentState.DropDownItems[i], i, CurrentState.CurSelectedItem, CurrentState.UseLocalization) {OnClick = OnItemClick};
                item.ShowDelimeter.Set(NeedDelimeter(i));
                return item;
            });
        }

        public void OnCloseClick()
        {
            CloseAlert();
        }

        /// <summary>
        /// OnAnswer is optional; the popup closes whether or not it is set.
        /// </summary>
        public void OnItemClick(int index)
        {
            if (CurrentState.OnAnswer != null)
            {
                CurrentState.OnAnswer(index);
            }
            CloseAlert();
        }

        private void CloseAlert()
        {
            Close(false);
        }

        /// <summary>
        /// Uses a one-based position. The first item always shows a delimiter and the last never
        /// does; otherwise every PopupSize-th position has none. With 25 items, index 10 (position
        /// 11) and index 24 have no delimiter.
        /// </summary>
        private bool NeedDelimeter(int step)
        {
            step++;
            if (step == 1)
            {
                return true;
            }

            if (step == CurrentState.DropDownItems.Count)
            {
                return false;
            }

            return !(step%PopupSize == 0);
        }
	}
}
