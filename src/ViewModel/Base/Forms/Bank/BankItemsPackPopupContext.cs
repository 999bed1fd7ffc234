/*
 * Popup that shows one items-pack offer in detail through an embedded BankItemsPackContext, built
 * from the quest id in its state. It closes on a successful purchase reported by the payments
 * receiver, or on refresh when the quest is no longer open.
 */
using System.Collections.Generic;
using Assets.Dependencies.Payments;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Common.Contextes;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Bank
{
    public class BankItemsPackPopupContext : PopupContextRefreshable<BankItemsPackPopupContext.State>
    {
        public readonly BankItemsPackContext BankItem = new BankItemsPackContext();

        /// <summary>
        /// The purchase handler is attached only while the popup is enabled and the receiver
        /// exists; OnDisabled detaches it.
        /// </summary>
        protected override void OnEnabled()
        {
            if (PaymentsPlugin.Receiver != null)
            {
                PaymentsPlugin.Receiver.OnPurchasesSuccessEvent += OnPurchasesSuccessEvent;
            }
        }

        protected override void OnDisabled()
        {
            if (PaymentsPlugin.Receiver != null && PaymentsPlugin.Receiver.OnPurchasesSuccessEvent != null)
            {
                PaymentsPlugin.Receiver.OnPurchasesSuccessEvent -= OnPurchasesSuccessEvent;
            }
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Quests.StatesChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            CheckIfOfferAlive(user);
        }

        protected override void Set()
        {
            using (UserReadContext user = AppModel.ReadUser())
            {
                // Unlike the bank card, the popup lists every chosen item, because the limit flag
                // is false.
                BankItem.Set(user, CurrentState.QuestId, false);
            }

            // For graphics type 2, the picture is forced to the High-priority one, whatever
            // priority the card computed.
            if (BankItem.GraphicsType.Value == 2)
            {
                BankItem.SetPictureByPriority(AggresiveOfferPriority.High);
            }
        }

        /// <summary>
        /// Uses the quest id stored in BankItem, so it relies on Set having run first.
        /// </summary>
        private void CheckIfOfferAlive(UserReadContext user)
        {
            if (!user.Quests.IsOpened(BankItem.QuestId))
            {
                ClosePopup();
            }
        }

        /// <summary>
        /// Any reported successful purchase closes the popup; the purchase list is not inspected.
        /// </summary>
        private void OnPurchasesSuccessEvent(List<Purchase> purchases)
        {
            ClosePopup();
        }

        #region CurrentState

        public class State
        {
            public int QuestId;
        }

        #endregion

        #region Closing

        public void ClosePopup()
        {
            Close(false);
        }

        #endregion
    }
}
