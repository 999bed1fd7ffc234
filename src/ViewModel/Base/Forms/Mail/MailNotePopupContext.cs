/*
 * Runs the popup for writing a note about another user. Set reads any existing favourite-user
 * entry for CurrentUserId and selects its tab and comment. OK saves the chosen tab as a favourite
 * type with the trimmed comment, and Delete saves the Removed type. Tab indices and
 * FavoriteUserTypeId values are translated in both directions through the private NotesButtons
 * enum. After either save the caller's ChooseClicked callback runs and the popup closes.
 */
using AppModel = Assets.Model.Base.AppModel;

using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Misc;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System;

namespace Assets.ViewModel.Base.Forms.Mail
{
    public class MailNotePopupContext : PopupContext<MailNotePopupContext.State>
    {
        public readonly IntProperty TabIndex = new IntProperty();
        public readonly BoolProperty CanCreateNote = new BoolProperty();
        public readonly BoolProperty CanDeleteNote = new BoolProperty();
        public readonly StringProperty NoteText = new StringProperty();

        /// <summary>
        /// The numeric values are the tab indices bound to TabIndex, so reordering them changes
        /// which tab maps to which favourite type.
        /// </summary>
        private enum NotesButtons
        {
            Robbery = 0,
            Oppupation = 1,
            Intelligence = 2,
            Revenge = 3,
            Cooperation = 4,
            Info = 5,
        }

        public class State
        {
            /// <summary>
            /// Optional; invoked after a note is saved or deleted, once the edit scope has ended.
            /// </summary>
            public Action ChooseClicked = null;
            /// <summary>
            /// The user the note is about; State must carry it, since -1 is just the initial value.
            /// </summary>
            public long CurrentUserId = -1;
        }

        public MailNotePopupContext()
        {
        }

        private FavoriteUserTypeId GetFavTypeByCheckedButton()
        {
            // Any TabIndex outside 0–5 falls through the switch and yields None.
            var favTypeId = FavoriteUserTypeId.None;

            switch ((NotesButtons)TabIndex.Value)
            {
                case NotesButtons.Robbery:
                    favTypeId = FavoriteUserTypeId.Robbery;
                    break;
                case NotesButtons.Oppupation:
                    favTypeId = FavoriteUserTypeId.Occupation;
                    break;
                case NotesButtons.Intelligence:
                    favTypeId = FavoriteUserTypeId.Intelligence;
                    break;
                case NotesButtons.Revenge:
                    favTypeId = FavoriteUserTypeId.Revenge;
                    break;
                case NotesButtons.Cooperation:
                    favTypeId = FavoriteUserTypeId.Cooperation;
                    break;
                case NotesButtons.Info:
                    favTypeId = FavoriteUserTypeId.Info;
                    break;
            }

            return favTypeId;
        }

        private int GetButtonByFavType(FavoriteUserTypeId favId)
        {
            NotesButtons typeId;

            switch (favId)
            {
                case FavoriteUserTypeId.Robbery:
                    typeId = NotesButtons.Robbery;
                    break;
                case FavoriteUserTypeId.Occupation:
                    typeId = NotesButtons.Oppupation;
                    break;
                case FavoriteUserTypeId.Intelligence:
                    typeId = NotesButtons.Intelligence;
                    break;
                case FavoriteUserTypeId.Revenge:
                    typeId = NotesButtons.Revenge;
                    break;
                case FavoriteUserTypeId.Cooperation:
                    typeId = NotesButtons.Cooperation;
                    break;
                case FavoriteUserTypeId.Info:
                    typeId = NotesButtons.Info;
                    break;
                // Types with no tab, such as None or Removed, select the first tab (0).
                default:
                    typeId = NotesButtons.Robbery;
                    break;
            }

            return (int) typeId;
        }

        protected override void Set()
        {
            using (var usr = AppModel.ReadUser())
            {
                // When no favourite entry exists, TabIndex and NoteText keep their current values.
                var favUser = usr.KnownUsers.GetFavoriteUser(CurrentState.CurrentUserId);
                if (favUser != null)
                {
                    int tabId = GetButtonByFavType(favUser.TypeId);

                    if (tabId != -1)
                        TabIndex.Set(tabId);

                    NoteText.Set(favUser.Comment);
                }

                // Creating depends on the KnownUsers rule for this user, while deleting is offered
                // whenever an entry already exists.
                CanCreateNote.Set(usr.KnownUsers.CanAddFavoriteUser(CurrentState.CurrentUserId));
                CanDeleteNote.Set(favUser != null);
            }
        }

        public void OnOkClicked()
        {
            // A null text is saved as an empty comment, and surrounding whitespace is trimmed, so
            // "  hi " becomes "hi".
            string comment = NoteText.Value!=null ? NoteText.Value.Trim() : "";

            using (var usr = AppModel.EditUser())
            {
                // The favourite type comes from the selected tab; for example, TabIndex 3 gives
                // Revenge.
                usr.KnownUsers.MarkFavoriteUser(usr, CurrentState.CurrentUserId, GetFavTypeByCheckedButton(), comment);
            }

            if (CurrentState.ChooseClicked != null)
            {
                CurrentState.ChooseClicked();
            }

            ClosePopup();
        }

        public void OnDeleteClicked()
        {
            using (var usr = AppModel.EditUser())
            {
                // Deletion is a save with the Removed type and an empty comment rather than a
                // separate call.
                usr.KnownUsers.MarkFavoriteUser(usr, CurrentState.CurrentUserId, FavoriteUserTypeId.Removed, "");
            }

            if (CurrentState.ChooseClicked != null)
            {
                CurrentState.ChooseClicked();
            }

            ClosePopup();
        }

        public void ClosePopup()
        {
            Close(false);
        }
    }
}
