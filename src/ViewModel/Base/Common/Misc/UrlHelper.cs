/*
 * Opens chat popups for a message that carries a coordinates link. The link value is extracted
 * from the url and converted to a map position, and the popup kind depends on who sent the
 * message.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Chat.Data;
using Assets.ViewModel.Base.Forms.Chat;
using Assets.ViewModel.Base.Popups;
using System;

namespace Assets.ViewModel.Base.Common.Misc
{
    public static class UrlHelper
    {
        /// <summary>
        /// An empty raw message opens nothing; otherwise the non-user popup opens with links shown.
        /// </summary>
        public static void OpenPopupWithCoordsUrl(string url, string rawMsg)
        {
            if (string.IsNullOrEmpty(rawMsg))
            {
                return;
            }

            var pos = StringUtils.ConvertCoordsTextToMapPos(StringUtils.ExtractLinkValue(StringUtils.ExtractLinkValueType.Coordinates, url));
            AppViewModel.Popups.Open(PopupType.ChatNonUserInteractionPopup,
                new ChatNonUserInteractionPopupContext.State
                {
                    Message = rawMsg,
                    ShowLinks = true,
                    MapPos = pos
                });
        }

        public static void OpenPopupWithCoordsUrl(string url, ChatMessage chatMsg, string rawMsg, Action<string> actionOnReply)
        {
            if (chatMsg == null || string.IsNullOrEmpty(rawMsg))
            {
                return;
            }

            var pos = StringUtils.ConvertCoordsTextToMapPos(StringUtils.ExtractLinkValue(StringUtils.ExtractLinkValueType.Coordinates, url));
            // Own messages, and ones with a zero sender id, get the non-user popup without links.
            // Any other sender gets the interaction popup, with the reply action and CurrentUserId
            // set to the sender.
            if (AppModel.UserId == chatMsg.UserId || chatMsg.UserId == default(long))
            {
                AppViewModel.Popups.Open(PopupType.ChatNonUserInteractionPopup,
                    new ChatNonUserInteractionPopupContext.State
                    {
                        MapPos = pos,
                        Message = rawMsg,
                        ShowLinks = false
                    });
            }
            else
            {
                AppViewModel.Popups.Open(PopupType.ChatUserInteractionPopup,
                    new ChatUserInteractionPopupContext.State
                    {
                        CurrentUserId = chatMsg.UserId,
                        Message = rawMsg,
                        ReplyAction = actionOnReply,
                        MapPos = pos,
                        IsPersonal = false
                    });
            }
        }
    }
}
