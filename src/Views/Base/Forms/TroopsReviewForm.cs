/*
 * Presents TroopsReviewContext, from the clan board view models, as the form identified by
 * FormType.TroopsReviewForm.
 */
using System;
using UnityEngine;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Clans.ClanBoard;
using Assets.Views.Base.Common;
namespace Assets.Views.Base.Forms
{
    public class TroopsReviewForm : Form<TroopsReviewContext>
    {
        public override FormType Type
        {
            get { return FormType.TroopsReviewForm; }
        }
    }
}
