/*
 * Backs a popup shown for a chat message. Set rebuilds the Links items from every URL found in the
 * message when ShowLinks is on. It also decides whether to offer a go-to-coordinates button,
 * taking the state's MapPos or, failing that, the first map position StringUtils extracts from the
 * text. _mapPos is written only by SetGoToCoordsButton and read by OnGoToCoordsClick, so Set must
 * run before that click can navigate. The copy handler puts the raw message on the clipboard and
 * closes the popup.
 */
using System.Text.RegularExpressions;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Map;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.Faq;

namespace Assets.ViewModel.Base.Popups
{
    public class ChatNonUserInteractionPopupContext
        : PopupContext<ChatNonUserInteractionPopupContext.State>
    {
        private MapPos _mapPos;

        public readonly Collection<ChatNonUserInteractionItemContext> Links =
            new Collection<ChatNonUserInteractionItemContext>();

        public readonly BoolProperty MessageHasLinks =
            new BoolProperty();

        public readonly BoolProperty MessageHasCoords =
            new BoolProperty();

        public readonly StringProperty GoToCoordsButtonText =
            new StringProperty();

        protected override void Set()
        {
            // Links and MessageHasLinks are reset before rebuilding, so a reused context drops the
            // previous message's items; with ShowLinks off both stay empty and false.
            Links.Clear();

            MessageHasLinks.Set(false);

            if (CurrentState.ShowLinks)
            {
                MatchCollection matchList = StringUtils.FindMatchesInText(CurrentState.Message, "\\b(?:https?://|www\\.)\\S+\\b");

                for (int i = 0; i < matchList.Count; i++)
                {
                    var link = new ChatNonUserInteractionItemContext();
                    link.Set(matchList[i].Value);

                    Links.Add(link);
                }

                MessageHasLinks.Set(Links.Count > 0);
            }

            // An explicit MapPos in the state wins over anything parsed from the message text.
            if (CurrentState.MapPos != null)
            {
                SetGoToCoordsButton(CurrentState.MapPos);
            }
            else
            {
                SetGoToCoordsButton(StringUtils.ExtractFirstMapPosition(CurrentState.Message));
            }
        }

        private void SetGoToCoordsButton(MapPos mapPos)
        {
            MessageHasCoords.Set(mapPos != null);

            if (mapPos == null)
            {
                return;
            }

            _mapPos = mapPos;

            // For X=10 and Y=20 the label reads "<localized text>: (x: 10; y: 20)".
            GoToCoordsButtonText.Set(string.Format("{0}: (x: {1}; y: {2})", Localizer.Instance.Localize("controls-chat-gotoCoordinates"), _mapPos.X, _mapPos.Y));
        }

        public void OnCopyClick()
        {
            UniPasteBoard.SetClipBoardString(CurrentState.Message);

            ClosePopup();
        }

        public void OnGoToCoordsClick()
        {
            if (_mapPos == null)
            {
                return;
            }

            // Opens the map first, then closes all forms and all popups, which includes this one.
            AppViewModel.SceneManager.OpenMap(_mapPos, GlobalMapContext.GlobalMapStates.Normal, true);
            AppViewModel.Forms.Close();
            AppViewModel.CloseAllPopups();
        }

        public void ClosePopup()
        {
            Close(false);
        }

        public class State
        {
            public string Message;
            public bool ShowLinks;
            public MapPos MapPos;
        }
    }
}
