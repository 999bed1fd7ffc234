/*
 * Internal form typed to BattleResultDestroyedHeroesFormContext, declaring nothing but a read-only
 * Type property that always yields FormType.BattleResultDestroyedHeroesForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Views.Base.Common;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  internal class BattleResultDestroyedHeroesForm : Form<BattleResultDestroyedHeroesFormContext>
  {
    #region Properties

    public override FormType Type
    {
      get { return FormType.BattleResultDestroyedHeroesForm; }
    }

    #endregion
  }
}
