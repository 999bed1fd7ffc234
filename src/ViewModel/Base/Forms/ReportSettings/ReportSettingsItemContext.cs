/*
 * Drives one report-settings row: a dropdown of loss-percent options, an optional toggle and a
 * header. Set takes a State, keeps it, builds localized dropdown entries from its items and
 * preselects the entry whose percent matches. SelectedPercent later reads the chosen percent back
 * through the dropdown index.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.DropDown;

namespace Assets.ViewModel.Base.Forms.ReportSettings
{
    public class ReportSettingsItemContext : SimpleContext
    {
        public class Item
        {
            public string Localization;
            public int Percent;

            public Item(string localization, int percent)
            {
                Localization = localization;
                Percent = percent;
            }
        }

        public class State
        {
            public string Header;
            public string ToogleLocalization;
            public List<Item> Items;
            public int SelectedPercent;
            public bool? Active;
            public int Percent;
        }

        public readonly DropDownMenuContext Dropdown = new DropDownMenuContext();
        public readonly BoolProperty Active = new BoolProperty();
        public readonly BoolProperty HasToogle = new BoolProperty();
        public readonly StringProperty ToogleLocalization = new StringProperty();
        public readonly StringProperty Header = new StringProperty();

        private State _state;

        /// <summary>
        /// Requires Set to have been called first, because it indexes the stored state's items with
        /// the current dropdown index.
        /// </summary>
        public int SelectedPercent
        {
            get { return _state.Items[Dropdown.Index].Percent; }
        }

        public void Set(State state)
        {
            _state = state;
            // Each item's localization is formatted with its percent, so every entry can show its
            // own number.
            var items = new Dependencies.Utility.SmartIEnumerable<DropDownItemContext.DropdownItemState>(state.Items.Select(item => new DropDownItemContext.DropdownItemState
            {
                Text = Localizer.Instance.Localize(item.Localization, item.Percent),
                Size = DropDownItemContext.ElementSize.Big
            }));

            // A saved percent that is not among the options falls back to the first entry. For
            // example, with options -1, 0, 1, 5, 10 a saved value of 5 selects index 3, while 7
            // selects index 0.
            var indx = state.Items.FindIndex(i => i.Percent == state.SelectedPercent);
            if (indx == -1)
            {
                indx = 0;
            }

            Dropdown.Set(items, indx, false);

            // A null Active means the row has no toggle, and the Active property then keeps its
            // previous value.
            HasToogle.Set(state.Active.HasValue);
            if (state.Active.HasValue)
            {
                Active.Set(state.Active.Value);
            }

            // An empty toggle key leaves the earlier toggle text in place.
            if (!string.IsNullOrEmpty(state.ToogleLocalization))
            {
                ToogleLocalization.Set(Localizer.Instance.Localize(state.ToogleLocalization));
            }
            
            Header.Set(Localizer.Instance.Localize(state.Header));
        }
    }
}
