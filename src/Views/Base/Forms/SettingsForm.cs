/*
 * Binds the settings screen to its SettingsContext and reports FormType.SettingsForm, the type
 * used when opening forms.
 */
using System;
using UnityEngine;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Settings;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
    public class SettingsForm : Form<SettingsContext>
    {
        public override FormType Type
        {
            get { return FormType.SettingsForm; }
        }
    }
}
