/*
 * Content icon binding that sets its name template to "s_{0}" before the base awake logic runs.
 */
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
    [AddComponentMenu("Braredex/Bindings/Game/Skill Icon Binding")]
    public class SkillIconBinding : BaseContentIconBinding
    {
        #region public methods

        protected override void OnAwake()
        {
            Template = "s_{0}";
            base.OnAwake();
        }

        #endregion
    }
}
