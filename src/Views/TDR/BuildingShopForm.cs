/*
 * Form view for BuildingShopContext whose Type getter yields FormType.BuildingShopForm on every
 * read.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.BuildingShop;
using Assets.Views.Base.Common;

namespace Assets.Views.TDR
{
  public class BuildingShopForm : Form<BuildingShopContext>
  {
    public override FormType Type
    {
      get { return FormType.BuildingShopForm; }
    }
  }
}
