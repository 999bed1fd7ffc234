/*
 * Presents ClanContext through the generic form base, identifying itself with FormType.ClanForm
 * via Type.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class ClanForm : Form<ClanContext>
  {
    #region [Properties]

    public override FormType Type { get { return FormType.ClanForm; } }

    #endregion
  }
}
