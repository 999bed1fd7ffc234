/*
 * Hosts the trade gateway screen over TradeGatewayContext and reports FormType.TradeGatewayForm so
 * form navigation can identify it.
 */
using System;
using UnityEngine;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.Views.Base.Common;
namespace Assets.Views.Base.Forms
{
    public class TradeGatewayForm : Form<TradeGatewayContext>
    {
        public override FormType Type
        {
            get { return FormType.TradeGatewayForm; }
        }
    }
}
