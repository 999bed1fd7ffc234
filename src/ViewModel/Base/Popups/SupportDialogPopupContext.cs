/*
 * Backs a support message popup. Each time its state is applied, it rebuilds a list of link items
 * from URL matches in the message text. The copy action puts the whole message on the clipboard,
 * and both the copy and close actions dismiss the popup with Close(false).
 */
using Assets.Model.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Faq;

namespace Assets.ViewModel.Base.Popups
{
    public class SupportDialogPopupContext : PopupContext<SupportDialogPopupContext.State>
    {
        public readonly Collection<SupportDialogPopupItemContext> Links = new Collection<SupportDialogPopupItemContext>();
        public readonly BoolProperty MessageHasLinks = new BoolProperty();

        /// <summary>
        /// Earlier links are cleared first so reapplying a state never keeps stale items. With
        /// ShowLink false the popup shows no links even when the message contains URLs.
        /// </summary>
        protected override void Set()
        {
            Links.Clear();
            MessageHasLinks.Set(false);

            if (!CurrentState.ShowLink)
            {
                return;
            }

            var textMatches = StringUtils.FindMatchesInText(CurrentState.Message, Model.Base.Constants.UrlPattern);
            for (int i = 0; i < textMatches.Count; i++)
            {
                var itemContext = new SupportDialogPopupItemContext();
                itemContext.Set(textMatches[i].Value);
                Links.Add(itemContext);
            }
            MessageHasLinks.Set(Links.Count > 0);
        }

        public void OnCopyClick()
        {
            UniPasteBoard.SetClipBoardString(CurrentState.Message);
            ClosePopup();
        }

        public void ClosePopup()
        {
            Close(false);
        }

        public class State
        {
            public string Message;
            public bool ShowLink;
        }
    }
}
