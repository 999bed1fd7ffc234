/*
 * Form over RatingsContext that reports FormType.RatingsForm through its Type override.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Rating;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class RatingsForm : Form<RatingsContext>
  {
    public override FormType Type { get { return FormType.RatingsForm; } }
  }
}
