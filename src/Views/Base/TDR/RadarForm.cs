/*
 * Form view over RadarContext, returning FormType.RadarForm from its Type override.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Radar;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.TDR
{
  public class RadarForm : Form<RadarContext>
  {
    public override FormType Type { get { return FormType.RadarForm; } }
  }
}
