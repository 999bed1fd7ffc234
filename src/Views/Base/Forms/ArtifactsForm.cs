/*
 * Internal form, usable only inside its assembly, whose only declared member is a Type override
 * reporting FormType.ArtifactsForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Artifacts;
using Assets.Views.Base.Common;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  /// <summary>
  /// Window bound to ArtifactsContext.
  /// </summary>
  internal class ArtifactsForm : Form<ArtifactsContext>
  {
    #region Properties

    public override FormType Type { get { return FormType.ArtifactsForm; } }

    #endregion
  }
}
