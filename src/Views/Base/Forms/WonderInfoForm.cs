/*
 * Presents WonderInfoContext as the wonder information screen, identified to form navigation as
 * FormType.WonderInfoForm.
 */
using System;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Wonder;
using Assets.Views.Base.Common;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
    public class WonderInfoForm : Form<WonderInfoContext>
    {
        public override FormType Type
        {
            get { return FormType.WonderInfoForm; }
        }
    }
}
