/*
 * Connects the trading offers view to TradingOffersContext and reports FormType.TradingOffersForm
 * as its form type for navigation.
 */
using System;
using UnityEngine;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
    public class TradingOffersForm : Form<TradingOffersContext>
    {
        public override FormType Type
        {
            get { return FormType.TradingOffersForm; }
        }
    }
}
