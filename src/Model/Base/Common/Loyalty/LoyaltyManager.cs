/*
 * Stores a loyalty bonus and index from Init and opens the loyalty popup with them when asked.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Popups;

namespace Assets.Model.Base.Common.Loyalty
{
    public class LoyaltyManager
    {
        private int _bonus;
        private int? _index;

        public LoyaltyManager()
        {

        }

        public void Init(int bonus, int? index)
        {
            _bonus = bonus;
            _index = index;
        }

        public void TryShow()
        {
            if (!AppModel.IsActive)
            {
                return;
            }

            // The popup opens only while the app is active, the bonus is positive and an index is
            // set. Nothing clears these values, so every qualifying call opens it again.
            if (_bonus > 0)
            {
                if (_index != null)
                {
                    AppViewModel.OverlayForms.Open(PopupType.LoyaltyPopup, new LoyaltyPopupContext.State() { Bonus = _bonus, Index = _index.Value });
                }
            }
        }
    }
}
