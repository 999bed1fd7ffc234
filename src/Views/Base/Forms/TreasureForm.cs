/*
 * Binds the treasure screen to TreasureContext and reports FormType.TreasureForm as its navigation
 * type.
 */
using System;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.PromoQuests;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
    public class TreasureForm : Form<TreasureContext>
    {
        public override FormType Type
        {
            get { return FormType.TreasureForm; }
        }
    }
}
