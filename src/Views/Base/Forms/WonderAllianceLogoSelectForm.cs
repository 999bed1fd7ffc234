/*
 * Connects the wonder alliance logo selection screen to WonderAllianceLogoSelectContext and
 * identifies it as FormType.WonderAllianceLogoSelectForm.
 */
using System;
using UnityEngine;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Wonder;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
    public class WonderAllianceLogoSelectForm : Form<WonderAllianceLogoSelectContext>
    {
        public override FormType Type
        {
            get { return FormType.WonderAllianceLogoSelectForm; }
        }
    }
}
