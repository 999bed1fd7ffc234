/*
 * Ties BlackMarketContext to a form view; the Type override hands back FormType.BlackMarketForm on
 * every read.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.BlackMarket;
using Assets.Views.Base.Common;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  public class BlackMarketForm : Form<BlackMarketContext>
  {
    #region [Properties]

    public override FormType Type { get { return FormType.BlackMarketForm; } }

    #endregion
  }
}
