/*
 * Binds the TechnologyFormTdr view to TechnologyFormContextTdr and reports
 * FormType.TechnologyFormTdr as its type for form navigation.
 */
using System;
using UnityEngine;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.ScientificCenter;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
    public class TechnologyFormTdr : Form<TechnologyFormContextTdr>
    {
        public override FormType Type
        {
            get { return FormType.TechnologyFormTdr; }
        }
    }
}
