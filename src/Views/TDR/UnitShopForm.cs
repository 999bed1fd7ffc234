/*
 * Binds the unit shop screen to UnitShopContext and reports FormType.UnitShopForm as its type for
 * navigation.
 */
using System;
using UnityEngine;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.UnitShop;
using Assets.Views.Base.Common;

namespace Assets.Views.TDR
{
    public class UnitShopForm : Form<UnitShopContext>
    {
        public override FormType Type
        {
            get { return FormType.UnitShopForm; }
        }
    }
}
