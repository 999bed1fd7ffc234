/*
 * Backs a chat item that carries only a link; a click opens it with Unity's Application.OpenURL.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Faq
{
    public class ChatNonUserInteractionItemContext : SimpleContext, ISettableContext<string>
    {
        public readonly StringProperty Link = new StringProperty();

        public ChatNonUserInteractionItemContext()
        {
        }

        public void Set(string link)
        {
            // Null becomes empty, so OnClick does nothing for it.
            Link.Set(link ?? string.Empty);
        }

        public void OnClick()
        {
            if (!string.IsNullOrEmpty(Link.Value))
                Application.OpenURL(Link.Value);
        }
    }
}
