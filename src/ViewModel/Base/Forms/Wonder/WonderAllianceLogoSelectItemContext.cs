/*
 * One row in the logo picker. It holds the logo name and its highlight flag, and on click it
 * passes the name to whatever callback the parent form assigned.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderAllianceLogoSelectItemContext : SimpleContext
    {
        public readonly StringProperty LogoName = new StringProperty();
        public readonly BoolProperty ItemSelected = new BoolProperty();
        public Action<string> OnItemClick;

        public WonderAllianceLogoSelectItemContext(string name, bool isSelected)
        {
            LogoName.Set(name);
            ItemSelected.Set(isSelected);
        }

        public void OnClick()
        {
            // The click is ignored when no callback was assigned.
            if (OnItemClick != null)
            {
                OnItemClick(LogoName.Value);
            }
        }
    }
}
