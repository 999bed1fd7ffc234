/*
 * Shows UnitInfoContext as the unit info screen. It shares that context with UnitBuyingForm but
 * reports FormType.UnitInfoForm.
 */
using Assets.Views.Base.Common;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.UnitInfo;
using Assets.Model.Base.Gameplay.Units;

namespace Assets.Views.TDR
{
    public class UnitInfoForm : Form<UnitInfoContext>
    {
        public override FormType Type
        {
			get { return FormType.UnitInfoForm; }
        }
    }
}
