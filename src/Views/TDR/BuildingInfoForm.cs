/*
 * Presents BuildingInfoContext as a form; the Type property, its only declared member, always
 * returns FormType.BuildingInfoForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.Views.Base.Common;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Views.TDR
{
  public class BuildingInfoForm : Form<BuildingInfoContext>
  {
    #region [Properties]

    public override FormType Type { get { return FormType.BuildingInfoForm; } }

    #endregion
  }
}
