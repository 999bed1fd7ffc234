/*
 * Ties the generic Popup base to HeroResurrectionLossesContext and gives the popup one fixed
 * PopupType value.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups.Hero;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to HeroResurrectionLossesContext, shown as PopupType.HeroResurrectionLossesPopup.
    /// </summary>
    public class HeroResurrectionLossesPopup : Popup<HeroResurrectionLossesContext>
    {
        /// <summary>
        /// Each instance reports the same PopupType, because the getter returns a constant.
        /// </summary>
        public override PopupType Type
        {
            get { return PopupType.HeroResurrectionLossesPopup; }
        }
    }
}
