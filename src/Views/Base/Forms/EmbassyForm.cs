/*
 * Form typed to EmbassyContext whose Type getter answers FormType.EmbassyForm, with no further
 * members.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Embassy;
using Assets.Views.Base.Common;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  public class EmbassyForm : Form<EmbassyContext>
  {
    public override FormType Type { get { return FormType.EmbassyForm; } }
  }
}
