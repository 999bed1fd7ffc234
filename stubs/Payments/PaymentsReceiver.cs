// Stand-in for the payments device plug-in's receiver (Assets.Dependencies.Payments): the
// callbacks through which the store answers.
using System;
using System.Collections.Generic;
using Assets.Model.Base.Network.GameServer.Dto;

namespace Assets.Dependencies.Payments
{
    public class PaymentsReceiver
    {
        public Action<FaultDto> OnInitFailedEvent;
        public Action<List<Product>> OnStoreProductsLoadSuccessEvent;
        public Action<List<Purchase>> OnStorePurchasesLoadSuccessEvent;
        public Action<FaultDto> OnStoreLoadFailedEvent;
        public Action<List<Purchase>> OnPurchasesSuccessEvent;
        public Action<FaultDto> OnPurchaseFailedEvent;
        public Action OnConsumeSuccessEvent;
        public Action<FaultDto> OnConsumeFailedEvent;
    }
}
