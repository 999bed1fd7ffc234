/*
 * Drives the favourite-note button for one user. Set stores the user id and an optional callback,
 * then shows the note's type as an icon. Opening the popup first checks the favourites limit, and
 * a choice made in the popup refreshes the icon and then calls back the owner.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Mail
{
    public class BookmarkButtonContext : SimpleContext
    {
        private long _userId;
        private Action _updateCallback;

        public readonly IntProperty NoteSpriteId = new IntProperty();
        public readonly BoolProperty CanInteract = new BoolProperty();

        public BookmarkButtonContext(){}

        public void Set(long userId, Action updateCallback = null)
        {
            _userId = userId;
            _updateCallback = updateCallback;

            UpdateIcon();

            // A zero user id disables the button.
            CanInteract.Set(_userId != default(long));
        }

        public void UpdateIcon()
        {
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                var note = user.KnownUsers.GetFavoriteUser(_userId);
                // The icon index is the note type's numeric value, or 0 when the user has no note.
                NoteSpriteId.Set(note != null ? (int)note.TypeId : 0);
            }
        }

        public void OpenNotesPopup()
        {
            using (var user = AppModel.ReadUser())
            {
                // When no more favourites may be added, a notification is pushed and no popup
                // opens.
                if (!user.KnownUsers.CanAddFavoriteUser(_userId))
                {
                    AppModel.Notifications.Push("alert-favourite_users_marks_limit", NotificationGroupId.None);
                    return;
                }
            }

            AppViewModel.Alerts.Open(PopupType.MailNotePopup, new MailNotePopupContext.State{ CurrentUserId = _userId, ChooseClicked = NoteChanged});
        }

        void NoteChanged()
        {
            UpdateIcon();
            if(_updateCallback != null) _updateCallback();
        }
    }
}
