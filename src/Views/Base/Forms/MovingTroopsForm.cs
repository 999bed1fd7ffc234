/*
 * Form typed to MovingTroopsContext whose sole declared member, Type, returns
 * FormType.MovingTroopsForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.CommandCenter.MovingUnits;
using Assets.Views.Base.Common;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  public class MovingTroopsForm : Form<MovingTroopsContext>
  {
    public override FormType Type { get { return FormType.MovingTroopsForm; } }
  }
}
