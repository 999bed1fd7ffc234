/*
 * Contacts tab of the mail form. A tab index picks which contact group is shown, and a search
 * looks through clanmates, favourites and contacts by name or note text. Changing the tab calls
 * MarkAsDirty, and Refresh fills only the collection of the current tab. Search builds new rows
 * whose names arrive through note callbacks, so rows not yet loaded register a handler that adds
 * them later if they match the same search.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Wonder;

namespace Assets.ViewModel.Base.Forms.Mail
{
    public class MailContactsTabContext : RefreshableContext
    {
        /// <summary>
        /// Order matters: TabIndex values map onto these members, with 0 being Notes.
        /// </summary>
        private enum TabType
        {
            Notes,
            Clanmates,
            Allies,
            Enemies,
            FBFriends,
        }

        public readonly Collection<MailContactItemContext> ContactNotesItems = new Collection<MailContactItemContext>();
        public readonly Collection<MailContactItemContext> ContactClanmatesItems = new Collection<MailContactItemContext>();
        public readonly Collection<MailContactItemContext> ContactAlliesItems = new Collection<MailContactItemContext>();
        public readonly Collection<MailContactItemContext> ContactEnemiesItems = new Collection<MailContactItemContext>();
        public readonly Collection<MailContactItemContext> ContactFacebookFriendsItems = new Collection<MailContactItemContext>();
        public readonly BoolProperty FBAvailable = new BoolProperty();
        public readonly IntProperty EnemiesButtonSpriteIndex = new IntProperty();
        public readonly IntProperty TabIndex = new IntProperty();

        public readonly Collection<MailContactItemContext> SearchResultItems = new Collection<MailContactItemContext>();
        public readonly BoolProperty IsShearchRuning = new BoolProperty();
        public readonly BoolProperty IsContactsNotFound = new BoolProperty();
        public readonly StringProperty SearchText = new StringProperty();

        
	    /// <summary>
	    /// Holds the text of the last search actually run; it starts empty and blocks repeats in
	    /// OnSearchClick.
	    /// </summary>
	    string _searchText = string.Empty;

        
        public MailContactsTabContext() {}

        protected override void Initialize(UserReadContext user)
        {
            FBAvailable.Set(AppModel.Social.Facebook.IsLoggedIn);
            // The sprite index is 1 when logged in to Facebook and 0 otherwise; it is read once at
            // initialization.
            EnemiesButtonSpriteIndex.Set(FBAvailable.Value ? 1 : 0);
        }
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Messages.OnMessagesChanged);
            Subscriber.Enable(user.Messages.OnBlackListChanged);
            TabIndex.OnChange += TabChanged;
        }

        protected override void Refresh(UserReadContext user)
        {
            UpdateTable(user);
        }

        private void TabChanged()
        {
            MarkAsDirty();
        }

        void UpdateTable(UserReadContext user)
        {
            // Collections of the other tabs keep their last content; only the selected one is
            // rebuilt.
            switch ((TabType)TabIndex.Value)
            {
                case TabType.Clanmates:
                    var allianceMembers = user.KnownUsers.GetAllianceMembers().ToList();
                    ContactClanmatesItems.Set(allianceMembers, userId => new MailContactItemContext(userId));
                    break;
                case TabType.Allies:
                    var allies = user.KnownUsers.GetAllies().ToList();
                    ContactAlliesItems.Set(allies, userId => new MailContactItemContext(userId));
                    break;
                case TabType.Notes:
                    var favUsers = user.KnownUsers.GetFavouriteUsers(KnownUserWrapperReadOnly.ContactsFilter.All);
                    ContactNotesItems.Set(favUsers, favUser => new MailContactItemContext(favUser.UserId));
                    break;
                case TabType.FBFriends:
                    ContactFacebookFriendsItems.Set(user.FriendIds, userId => new MailContactItemContext(userId));
                    break;
                case TabType.Enemies:
                    var enemies = user.KnownUsers.GetEnemies().ToList();
                    ContactEnemiesItems.Set(enemies, userId => new MailContactItemContext(userId));
                    break;
            }
        }

        private void Search()
        {
            SearchResultItems.Clear();
            
            using (var user = AppModel.ReadUser())
            {
                // Union drops ids repeated across the three sources, so a clanmate who is also a
                // favourite yields one row. Building each row starts its note request.
                var usersList = user.KnownUsers.GetAllianceMembers()
                    .Union(user.KnownUsers.GetFavouriteUsers(KnownUserWrapperReadOnly.ContactsFilter.All).Select(u => u.UserId))
                    .Union(user.KnownUsers.FilterContacts(KnownUserWrapperReadOnly.ContactsFilter.All))
                    .Distinct()
                    .Select(i => new MailContactItemContext(i));

                var result = new List<MailContactItemContext>();
                // Snapshot of the search this pass serves, so late handlers can tell whether a
                // newer search has replaced it.
                var searchText = _searchText;
                foreach (var mailContactItemContext in usersList)
                {
                    // Rows whose note has already arrived are matched now; a null NoteText means
                    // UpdateNoteText has not run yet for that row.
                    if (IsMatch(mailContactItemContext))
                    {
                        result.Add(mailContactItemContext);
                    }
                    else if (mailContactItemContext.NoteText.Value == null)
                    {
                        // Names come from the async note request, so a row whose note has not
                        // arrived yet is matched again once the note fills its name and note text,
                        // as long as the same search is still shown.
                        mailContactItemContext.NoteText.OnChange += () =>
                        {
                            // Skips the row if the search has changed, the row does not match, or
                            // it is already listed.
                            if (searchText != _searchText || !IsMatch(mailContactItemContext) || SearchResultItems.Any(r => r.UserId == mailContactItemContext.UserId)) return;
                            SearchResultItems.Add(mailContactItemContext);
                            IsContactsNotFound.Set(false);
                        };
                    }
                }

                SearchResultItems.Set(result);
                // Shows not-found when nothing has matched yet; a late match clears the flag
                // again.
                IsContactsNotFound.Set(result.Count < 1);
            }
        }

        private bool IsMatch(MailContactItemContext item)
        {
            // Case-insensitive substring match on the name, or on the note text when one is
            // present; since && binds tighter than ||, each side is checked on its own. For
            // example, the search text ang matches a player named Ranger.
            return item.PlayerName.Value != null && item.PlayerName.Value.Contains(_searchText, System.StringComparison.OrdinalIgnoreCase) ||
                   item.NoteTextIsPresent && item.NoteText.Value.Contains(_searchText, System.StringComparison.OrdinalIgnoreCase);
        }

        public void OnSearchClick()
        {
            // The running flag follows whether the box has text, even when the search itself is
            // skipped.
            IsShearchRuning.Set(!string.IsNullOrEmpty(SearchText.Value));

		    // Empty text leaves the previous results, and text equal to the last search runs
		    // nothing. Clearing the box keeps _searchText, so typing the same text again later
		    // also returns here.
		    if (string.IsNullOrEmpty(SearchText.Value) || _searchText.Equals(SearchText.Value)) return;

		    _searchText = SearchText.Value;
		    Search();
        }
    }
}
