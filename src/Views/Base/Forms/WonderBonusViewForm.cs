/*
 * Binds the wonder bonus view screen to WonderBonusViewContext and identifies it as
 * FormType.WonderBonusViewForm for navigation.
 */
using System;
using UnityEngine;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Wonder;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
    public class WonderBonusViewForm : Form<WonderBonusViewContext>
    {
        public override FormType Type
        {
            get { return FormType.WonderBonusViewForm; }
        }
    }
}
