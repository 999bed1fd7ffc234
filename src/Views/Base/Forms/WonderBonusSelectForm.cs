/*
 * Hosts the wonder bonus selection screen over WonderBonusSelectContext and reports
 * FormType.WonderBonusSelectForm as its type.
 */
using System;
using UnityEngine;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Wonder;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
    public class WonderBonusSelectForm : Form<WonderBonusSelectContext>
    {
        public override FormType Type
        {
            get { return FormType.WonderBonusSelectForm; }
        }
    }
}
