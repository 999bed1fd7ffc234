/*
 * Presents the rating periods as a dropdown menu. Entries and indices come from the ordered lists
 * in RatingsPeriodExtension. The public methods translate between RatingPeriod values and dropdown
 * indices, then pass through to the base menu.
 */
using System.Linq;
using Assets.Model.Base.Gameplay.Ratings;
using Assets.ViewModel.Base.Controls.DropDown;

namespace Assets.ViewModel.Base.Forms.Rating
{
    public class RatingsDropDownPeriodContext : DropDownMenuContext
    {
        public RatingPeriod SelectedPeriod
        {
            // The index maps straight into OrderedPeriods, so it relies on the entries having been
            // built from that same ordered list.
            get { return RatingsPeriodExtension.OrderedPeriods[Index]; }
            set { Index = value.ToDropDownIndex(); }
        }

        private new void Set(Dependencies.Utility.SmartIEnumerable<string> dropDownItems, int index = 0, bool useLocalization = true)
        {
            
        }

        private new void SetIndex(int index)
        {
           
        }

        private new string GetStringByIndex(int index)
        {
            return null;
        }

        public void Set(RatingPeriod selected = RatingPeriod.ThisWeek, bool useLocalization = true)
        {
            // Each entry's text is a localization key from OrderedPeriodStrings with an empty
            // sprite. The useLocalization flag is passed on to the base menu.
            base.Set(RatingsPeriodExtension.OrderedPeriodStrings.Select(opstring => new DropDownItemContext.DropdownItemState
            {
                SpriteName = string.Empty,
                Text = opstring
            }).ToList(), selected.ToDropDownIndex(), useLocalization);
        }

        public void SetPeriod(RatingPeriod period)
        {
            base.SetIndex(period.ToDropDownIndex());
        }

        public string GetStringByPeriod(RatingPeriod period)
        {
            return base.GetStringByIndex(period.ToDropDownIndex());
        }
    }
}
