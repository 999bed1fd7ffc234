/*
 * Stores a discount quest id through Init, and TryShow opens the aggressive bank item pack popup
 * for that quest. Nothing is shown while the app is inactive, while the stored id is zero, or when
 * the user's quests reject the id as a bank item package quest.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Forms.Bank;

namespace Assets.ViewModel.Base.Controls.MainScene
{
    public class IapPackageManager
    {
        private int _showBankDiscountId;

        public IapPackageManager()
        {
        }

        public void Init(int discountId)
        {
            _showBankDiscountId = discountId;
        }

        public void TryShow(UserReadContext user)
        {
            if (!AppModel.IsActive || _showBankDiscountId == 0)
                return;

            if (!user.Quests.IsValidBankItemPackageQuest(_showBankDiscountId))
                return;

            AppViewModel.Alerts.Open(PopupType.BankItemsPackAggressivePopup,
                new BankItemsPackPopupContext.State {QuestId = _showBankDiscountId});
        }
    }
}
