/*
 * Shows UnitInfoContext as the unit buying screen. It shares that context with UnitInfoForm but
 * reports FormType.UnitBuyingForm.
 */
using Assets.Views.Base.Common;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.UnitInfo;
using Assets.Model.Base.Gameplay.Units;

namespace Assets.Views.TDR
{
    public class UnitBuyingForm : Form<UnitInfoContext>
    {
        public override FormType Type
        {
			get { return FormType.UnitBuyingForm; }
        }
    }
}
