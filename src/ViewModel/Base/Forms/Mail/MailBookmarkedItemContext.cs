/*
 * Extends a base mail row with a favourite-note button, the note's comment and, for robbery notes,
 * how long ago the last robbery was. After the base fills the row from the user note, the button
 * is bound to this user with UpdateNoteText as its callback. Choosing a note in the popup
 * therefore refreshes the text as well.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Mail
{
    public class MailBookmarkedItemContext : MailBaseItemContext
    {
        public readonly BookmarkButtonContext BookmarkButton = new BookmarkButtonContext();
        public readonly BoolProperty NoteTextIsPresent = new BoolProperty();
        public readonly StringProperty NoteText = new StringProperty();
        public readonly BoolProperty LastRobDateShouldBeShown = new BoolProperty();
        public readonly StringProperty LastRobDate = new StringProperty();
        
        public MailBookmarkedItemContext(){}
        public MailBookmarkedItemContext(long userId) : base(userId) { }
        
        protected override void UpdateUi(UserNote note)
        {
            base.UpdateUi(note);
            BookmarkButton.Set(UserId, UpdateNoteText);
            UpdateNoteText();
        }

        public void UpdateNoteText()
        {
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                var note = user.KnownUsers.GetFavoriteUser(UserId);
                // With no favourite note, the comment is empty and both flags are false.
                NoteTextIsPresent.Set(note != null && note.Comment.Length > 0);
                NoteText.Set(note != null ? note.Comment : string.Empty);
                LastRobDateShouldBeShown.Set(note != null && note.TypeId == FavoriteUserTypeId.Robbery && note.LastRobberyDate.HasValue);
                LastRobDate.Set(LastRobDateShouldBeShown ? Localizer.Instance.Localize(GetLastRobbedTimeString(note.LastRobberyDate)) : null);
            }
        }

        private string GetLastRobbedTimeString(DateTime? lastDate)
        {
            if (!lastDate.HasValue) return null;
            
            // Compares only the calendar dates of server time, so a robbery earlier today counts
            // as today whatever the hour.
            if (AppModel.ServerTime.UtcNow.Date == lastDate.Value.Date) return "controls-MemberStateControl_state_today";

            var lastRobDateInDays = (AppModel.ServerTime.UtcNow.Date - lastDate.Value.Date).TotalDays;

            // Whole-day gaps map to keys: 1 is yesterday, 2 is two days, 3 is three days, and 4 or
            // more is long time; a robbery three days ago falls on the greater-than-2 branch.
            if(lastRobDateInDays > 3) return "controls-MemberStateControl_state_long_time";
            else if(lastRobDateInDays > 2) return "controls-MemberStateControl_state_3_days";
            else if(lastRobDateInDays > 1) return "controls-MemberStateControl_state_2_days";
            else return "controls-MemberStateControl_state_yesterday"; 
        }
    }
}
