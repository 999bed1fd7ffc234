/*
 * Binds the technology info screen to TechInfoContext and reports FormType.TechnologyInfoForm as
 * its form type.
 */
using System;
using UnityEngine;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.TechInfo;
using Assets.Views.Base.Common;

namespace Assets.Views.Forms
{
    public class TechnologyInfoForm : Form<TechInfoContext>
    {
        public override FormType Type
        {
            get { return FormType.TechnologyInfoForm; }
        }
    }
}
