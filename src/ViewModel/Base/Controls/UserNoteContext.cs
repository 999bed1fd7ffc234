/*
 * Keeps a set of bindable properties describing one player in step with the game model: name,
 * sector, map position, alliance, experience, favorite and status flags, king data and avatar. The
 * tracked player id is set through Set(long) or Set(UserNote). A change of id marks the context
 * dirty and resubscribes. Subscribe then picks which model events to watch, and Refresh
 * repopulates the properties from AppModel.UserNotes. A missing note falls back to placeholders,
 * RefreshFake fills fixed sample values, and two click handlers act on the shown player.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Forms.Senate;
using Assets.ViewModel.Base.Forms.UnitInfo;
using Assets.ViewModel.Base.Forms.Wonder;
using UnityEngine;

namespace Assets.ViewModel.Base.Controls
{
    public class UserNoteContext : RefreshableContext,
        ISettableContext<long>, ISettableContext<UserNote>
    {
        /// <summary>
        /// Null until first set. UserId exposes that state as -1, and -1 is also what gets stored
        /// when a null note is set.
        /// </summary>
        private long? _userId;

        public readonly StringProperty UserName = new StringProperty();
        public readonly StringProperty SectorName = new StringProperty();
        public readonly StringProperty MapPosX = new StringProperty();
        public readonly StringProperty MapPosY = new StringProperty();
        public readonly StringProperty MapPos = new StringProperty();
        public readonly MapPosProperty MapPosValue = new MapPosProperty();
        public readonly StringProperty AllianceName = new StringProperty();
        public readonly LongProperty CurrentExperience = new LongProperty();
        public readonly LongProperty ExperienceForNextLevel = new LongProperty();
        public readonly StringProperty ExperienceText = new StringProperty();
        public readonly BoolProperty IsCurrentUser = new BoolProperty();
        public readonly BoolProperty IsFavoriteUser = new BoolProperty();
        public readonly IntProperty FavUserTypeId = new IntProperty();
        public readonly IntProperty UserStatusIndex = new IntProperty();
        public readonly IntProperty Level = new IntProperty();
        public readonly AvatarContext AvatarContext = new AvatarContext();
        public readonly BoolProperty CanAttackThisUser = new BoolProperty();
        public readonly BoolProperty CanRobThisUser = new BoolProperty();
        public readonly BoolProperty IsDemoUser = new BoolProperty();
        public readonly BoolProperty ResubscribeOnNoteSet = new BoolProperty(true);
        /// <summary>
        /// When false, RefreshMapPos leaves MapPosX, MapPosY and the MapPos text untouched and only
        /// updates MapPosValue.
        /// </summary>
        public readonly BoolProperty SetPositionParams = new BoolProperty(true);
        public readonly WonderKingContext KingData = new WonderKingContext();

        /// <summary>
        /// Gives -1 when no id has been set, so lookups such as AppModel.UserNotes[UserId] receive
        /// -1 rather than a null id.
        /// </summary>
        public long UserId { get { return _userId ?? -1; } }

        public void Set(long userId)
        {
            // Setting the same id again skips MarkAsDirtyAndResubscribe, so repeated calls cause
            // no extra resubscribe.
            if (_userId == userId)
                return;

            _userId = userId;
            MarkAsDirtyAndResubscribe();
        }

        public void Set(UserNote note)
        {
            // A null note resets the tracked id to -1 and resubscribes once. A later null finds -1
            // already and falls through to the returns below. A still-null field also enters this
            // branch, because null != -1 holds for a nullable long.
            if (note == null && _userId != -1)
            {
                _userId = -1;
                MarkAsDirtyAndResubscribe();
                return;
            }

            if (note == null && !ResubscribeOnNoteSet.Value)
                return;

            // A null note that gets here has _userId already -1.
            if (note == null)
                return;

            // Matching ids return early, as in Set(long).
            if (_userId == note.Id)
                return;

            _userId = note.Id;
            MarkAsDirtyAndResubscribe();
        }

        protected override void Subscribe(UserReadContext user)
        {
            // The filter lambda reads _userId when each event fires, so only changes to the
            // tracked player's note pass.
            Subscriber.Enable<long>(AppModel.UserNotes.NoteChanged, n => n == _userId);

            // The logged-in player's own experience, map position, sector and alliance events are
            // watched on the user context. Any other id watches only alliance notes and the
            // favorite list, which feed AllianceName and IsFavoriteUser. A null id also takes the
            // second branch, since null != 0 is true.
            if (_userId == AppModel.UserId)
            {
                Subscriber.EnableNoAlloc(user.Units.OnMapPosChanged);
                Subscriber.EnableNoAlloc(user.Experience.OnChanged);
                Subscriber.EnableNoAlloc(user.Experience.OnLevelChanged);
                Subscriber.EnableNoAlloc(user.Sector.OnUserInfoChanged);
                Subscriber.EnableNoAlloc(user.Alliance.OnChanged);
            }
            else if (_userId != 0)
            {
                Subscriber.EnableNoAlloc(AppModel.AllianceNotes.NotesChanged);
                Subscriber.EnableNoAlloc(user.KnownUsers.OnFavoriteUsersChanged);
            }
        }

        /// <summary>
        /// Fixed sample values used in place of model data. Only part of the properties are set
        /// here.
        /// </summary>
        protected override void RefreshFake()
        {
            UserName.Set("New User");
            SectorName.Set("Castle");
            MapPosX.Set("123");
            MapPosY.Set("321");
            MapPos.Set(string.Format("x:{0}; y:{1}", 123, 252));
            MapPosValue.Set(new MapPos(123, 252), 0);
            CurrentExperience.Set(130);
            ExperienceForNextLevel.Set(260);
            IsCurrentUser.Set(true);
            IsFavoriteUser.Set(false);
            AvatarContext.SetLapidus();
        }

        protected override void Refresh(UserReadContext user)
        {
            // A missing note, which includes UserId -1, resets to the localized placeholder name,
            // a '???' sector, '?' position, cleared flags, level 0, an empty alliance and the
            // placeholder avatar. That branch does not touch the experience properties or
            // IsDemoUser.
            UserNote note = AppModel.UserNotes[UserId];
            if (note == null)
            {
                UserName.Set(Localizer.Instance.Localize("model-data-user-lapidus"));
                SectorName.Set("???");
                RefreshMapPos(null);
                IsCurrentUser.Set(false);
                IsFavoriteUser.Set(false);
                CanAttackThisUser.Set(false);
                CanRobThisUser.Set(false);
                KingData.IsKing.Set(false);
                Level.Set(0);
                RefreshAllianceName(null);
                AvatarContext.SetLapidus();
                return;
            }

            IsDemoUser.Set(note.IsDemoUser);
            UserName.Set(note.UserName);
            SectorName.Set(note.SectorName);
            RefreshMapPos(note);
            RefreshExperienceAndFlags(user, note);
            UserNote.UserNoteStatus status = AppModel.UserNotes.GetUserNoteStatus(note, user);
            // CanRobThisUser reads CanAttackThisUser.Value, so this line must run first. Robbing
            // also needs a positive RobberyCounter: an attackable player with counter 0 gives
            // false.
            CanAttackThisUser.Set(AppModel.UserNotes.CanAttackThisUser(status));
            CanRobThisUser.Set(CanAttackThisUser.Value && user.Units.RobberyCounter > 0);
            // KingData is filled before RefreshStatus because that method reads KingData.IsKing to
            // override the status index.
            KingData.Set(note);
            RefreshStatus(status);
            Level.Set(note.Level);
            RefreshAllianceName(note.AllianceId);
            AvatarContext.Set(note);
        }

        /// <summary>
        /// A null id and an id with no alliance note both yield an empty name.
        /// </summary>
        private void RefreshAllianceName(long? allianceId)
        {
            string allianceName = string.Empty;
            if (allianceId != null)
            {
                AllianceNote allianceNote = AppModel.AllianceNotes[allianceId.Value];
                if (allianceNote != null)
                    allianceName = allianceNote.Name;
            }

            AllianceName.Set(allianceName);
        }

        /// <summary>
        /// A note without a MapPos is treated like a missing note: '?' coordinates and a default
        /// MapPos value.
        /// </summary>
        private void RefreshMapPos(UserNote note)
        {
            bool noteExists = note != null && note.MapPos != null;
            if (noteExists)
            {
                if (SetPositionParams.Value)
                {
                    MapPosX.Set(note.MapPos.X);
                    MapPosY.Set(note.MapPos.Y);
                }
                MapPosValue.Set(note.MapPos, 0);
            }
            else
            {
                if (SetPositionParams.Value)
                {
                    MapPosX.Set("?");
                    MapPosY.Set("?");
                }
                MapPosValue.Set(new MapPos(), 0);
            }

            // Produces for example 'x123; y321' for position (123, 321), or 'x?; y?' when the
            // position is unknown.
            if (SetPositionParams.Value)
                MapPos.Set(string.Format("{0}{1}; {2}{3}", "x", noteExists ? note.MapPos.X.ToString() : "?",
                                                           "y", noteExists ? note.MapPos.Y.ToString() : "?"));
        }

        private void RefreshExperienceAndFlags(UserReadContext user, UserNote note)
        {
            IsCurrentUser.Set(_userId == AppModel.UserId);

            FavoriteUser v = user.KnownUsers.GetFavoriteUser(UserId);
            // A missing favorite entry clears IsFavoriteUser; an icon id of -1 means not a
            // favorite.
            if (v != null)
            {
                int tId = UsersHelper.GetFavoriteUserIconTypeId(v.TypeId);
                IsFavoriteUser.Set(tId != -1);
                // FavUserTypeId changes only when a real icon id is found, so otherwise it keeps
                // its previous value.
                if (IsFavoriteUser.Value)
                    FavUserTypeId.Set(tId);
            }
            else
            {
                IsFavoriteUser.Set(false);
            }

            // Experience is shown only for the logged-in player. PointsForLevel is read as
            // cumulative thresholds, so level n shows progress between entries n-1 and n. With
            // thresholds [0, 100, 250], level 2 and 180 experience give CurrentExperience 80,
            // ExperienceForNextLevel 150 and the text '80/150'.
            if (IsCurrentUser.Value)
            {
                long exp = user.Experience.Experience;
                int[] pointsForLevel = StaticData.Current.UserLevelData.PointsForLevel;
                int level = note.Level;
                // Level 0, or a level at or past the table end, has no bracket and drops to the
                // fallback below.
                if (level > 0 && level < pointsForLevel.Length)
                {
                    long nextLevelExp = pointsForLevel[level];
                    long prevLevelExp = pointsForLevel[level - 1];
                    CurrentExperience.Set(exp - prevLevelExp);
                    ExperienceForNextLevel.Set(nextLevelExp - prevLevelExp);
                    ExperienceText.Set(string.Format("{0}/{1}", CurrentExperience.Value, ExperienceForNextLevel.Value));
                    return;
                }
            }

            // Fallback for other players and out-of-range levels: 0 of 1 with '???' text.
            CurrentExperience.Set(0);
            ExperienceForNextLevel.Set(1);
            ExperienceText.Set("???");
        }

        private void RefreshStatus(UserNote.UserNoteStatus status)
        {
            // Statuses map to indexes as follows: demo, new and any unlisted status give 0; helper
            // and friend give 1; enemy and foe give 2; this user gives 3; ally gives 4.
            switch (status)
            {
                case UserNote.UserNoteStatus.DemoUser:
                case UserNote.UserNoteStatus.NewUser:
                    UserStatusIndex.Set(0);
                    break;
                case UserNote.UserNoteStatus.Ally:
                    UserStatusIndex.Set(4);
                    break;
                case UserNote.UserNoteStatus.Helper:
                case UserNote.UserNoteStatus.Friend:
                    UserStatusIndex.Set(1);
                    break;
                case UserNote.UserNoteStatus.Enemy:
                case UserNote.UserNoteStatus.Foe:
                    UserStatusIndex.Set(2);
                    break;
                case UserNote.UserNoteStatus.ThisUser:
                    UserStatusIndex.Set(3);
                    break;
                default:
                    UserStatusIndex.Set(0);
                    break;
            }

            // A king overrides whichever index was chosen above with 5.
            if (KingData.IsKing.Value)
                UserStatusIndex.Set(5);
        }

        /// <summary>
        /// Only the over-limit case is handled here. When the favorite list cannot take this id,
        /// all popups close and a localized message box opens; otherwise the method does nothing.
        /// The using block disposes the read context.
        /// </summary>
        public void OnNoteAddClick()
        {
            using (UserReadContext user = AppModel.ReadUser())
            {
                if (!user.KnownUsers.CanAddFavoriteUser(UserId))
                {
                    AppViewModel.Popups.CloseAllPopups();
                    AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("popup-knownUsers-limitExceeded"), Assets.ViewModel.Base.Popups.DialogResult.Ok, true, null, null, true);
                }
            }
        }

        public void OnAvatarClick()
        {
            // Clicks are ignored while the model is inactive, and only the player's own avatar
            // opens the Senate form.
            if (!AppModel.IsActive)
                return;

            if (_userId == AppModel.UserId)
                AppViewModel.Forms.Open(FormType.SenateForm, null);
        }
    }
}
