/*
 * Binds the wonder alliance selection screen to WonderAllianceSelectContext and reports
 * FormType.WonderAllianceSelectForm for form navigation.
 */
using System;
using UnityEngine;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Wonder;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
    public class WonderAllianceSelectForm : Form<WonderAllianceSelectContext>
    {
        public override FormType Type
        {
            get { return FormType.WonderAllianceSelectForm; }
        }
    }
}
