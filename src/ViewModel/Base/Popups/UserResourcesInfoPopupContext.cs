/*
 * Holds no state; its only action closes the popup through Close(true).
 */
namespace Assets.ViewModel.Base.Popups
{
    using Assets.ViewModel.Base.Common.Contextes;

    public class UserResourcesInfoPopupContext : PopupContext
    {
        public UserResourcesInfoPopupContext()
        { }

        public void OnCloseClick()
        {
            Close(true);
        }
    }
}
