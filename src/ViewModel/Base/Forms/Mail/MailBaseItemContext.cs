/*
 * Shows a player's name, avatar, coordinates, wonder-king data and a relation colour for one user
 * id. SetUserId starts a note request with a callback, and every field is filled in UpdateUi when
 * the note arrives. Subclasses override UpdateUi and call the base first.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Wonder;

namespace Assets.ViewModel.Base.Forms.Mail
{
    public class MailBaseItemContext : SimpleContext
    {
        private long _userId;

        public readonly StringProperty PlayerName = new StringProperty();
        public readonly AvatarContext Avatar = new AvatarContext();
        public readonly CoordinatesContext Coordinates = new CoordinatesContext();
        public readonly IntProperty PlayerNameColorId = new IntProperty();
        public readonly WonderKingContext KingData = new WonderKingContext();

        public MailBaseItemContext(){}
        public MailBaseItemContext(long userId) { SetUserId(userId); }

        public long UserId { get { return _userId; } }
        
        public void SetUserId(long userId)
        {
            
            _userId = userId; 
            // Until the callback runs, all properties keep their defaults.
            AppModel.UserNotes.Request(userId, UpdateUi);
        }

        protected virtual void UpdateUi(UserNote note)
        {
            // A null note leaves the row unchanged.
            if (note == null) return;
            
            PlayerName.Set(note.UserName);
            KingData.Set(note);

            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                var colorId = 0;
                // Colour ids go by priority: king 3, then enemy or clan enemy 1, then friend or
                // mate 2, else 0, so a king who is also an enemy gets 3. KingData must be set
                // before this check because the check reads it.
                if (KingData.IsKing.Value)
                {
                    colorId = 3;
                }
                else if (user.KnownUsers.IsEnemy(note.Id) || user.KnownUsers.IsClanEnemy(note.Id))
                {
                    colorId = 1;
                }
                else if (user.KnownUsers.IsFriend(note.Id) || user.KnownUsers.IsMate(note.Id))
                {
                    colorId = 2;
                }

                PlayerNameColorId.Set(colorId);
            }

            Avatar.Set(note);
            Coordinates.Set(note);
        }
    }
}
