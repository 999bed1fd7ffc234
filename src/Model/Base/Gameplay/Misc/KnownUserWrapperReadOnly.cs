/*
 * Answers read-only questions about a user's contacts: favourite users, friend, mate and enemy id
 * lists, and the ids of users, alliances and locations gathered from messages, world units and
 * invitations. The constructor takes each data section from the user's game data through
 * MustBeUpdatable and keeps it in a protected field. Queries read those fields, and the wrapper's
 * clan and alliance views, on every call, so nothing is cached between calls. Favourite users
 * waiting to be reported sit in a protected list that GetChangedFavoriteUsers drains. The class is
 * abstract, so it is used through a subclass.
 */
namespace Assets.Model.Base.Gameplay.Misc
{
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Model.Base;
    using Assets.Model.Base.Common.Events;
    using Assets.Model.Base.Gameplay.Map;
    using Assets.Model.Base.Gameplay.Troops;
    using Assets.Model.Base.Gameplay.Users;
    using Assets.Model.Base.Gameplay.Messages;
    using Assets.Model.Base.Gameplay.Messages.Data;
    using Assets.Model.Base.Gameplay.Units;
    using Assets.Model.Base.Gameplay.Ratings;
    using Assets.Model.Base.Gameplay.Invitation;
    using Assets.Model.Base.Gameplay.Users.Data;
    using Assets.Model.Base.Gameplay.Alliances.Data;
    using Clan.Data;
    using Assets.Model.Base.Gameplay.Static;
    using Assets.Model.Base.Gameplay.Technologies;

    public abstract class KnownUserWrapperReadOnly
    {
        /// <summary>
        /// The two FilterContacts overloads read Friends differently: the list-building one uses
        /// mates plus normal clan members, while UserIdValidForFilter accepts friends or mates.
        /// </summary>
        public enum ContactsFilter
        {
            All,
            Friends,
            Enemies,
        }

        protected readonly UserGameData GameData;
        protected readonly KnownUsersData KnownUsersData;
        protected readonly DrawingArchive DrawingArchive;
        protected readonly UserWorldData WorldData;
        protected readonly UserMessageData MessageData;
        protected readonly UserAllianceData AllianceData;
        /// <summary>
        /// Starts empty and nothing in this class adds to it; subclasses fill it and
        /// GetChangedFavoriteUsers empties it.
        /// </summary>
        protected readonly List<FavoriteUser> AddingFavoriteUsers;
        protected UserWrapper Wrapper;
        /// <summary>
        /// Whitelist checked by IsTypeEnabled; favourites of any other type, such as Removed, are
        /// left out of GetFavouriteUsers.
        /// </summary>
        private readonly FavoriteUserTypeId[] _enabledTypes =
        {
            FavoriteUserTypeId.Robbery,
            FavoriteUserTypeId.Intelligence,
            FavoriteUserTypeId.Revenge,
            FavoriteUserTypeId.Cooperation,
            FavoriteUserTypeId.Info,
            FavoriteUserTypeId.Occupation
        };

        protected KnownUserWrapperReadOnly(User user, UserWrapper wrapper)
        {
            this.Wrapper = wrapper;
            GameData = user.GameData.MustBeUpdatable();
            this.KnownUsersData = user.GameData.KnownUsersData.MustBeUpdatable();
            this.DrawingArchive = user.GameData.DrawingArchive.MustBeUpdatable();
            this.WorldData = user.GameData.WorldData.MustBeUpdatable();
            this.MessageData = user.GameData.MessageData.MustBeUpdatable();
            this.AllianceData = user.GameData.AllianceData.MustBeUpdatable();
            this.AddingFavoriteUsers = new List<FavoriteUser>();
        }

        public UserEvent OnContactsChanged = new UserEvent("KnownUsers.OnContactsChanged");

        /// <summary>
        /// Получить данные об избранном пользователе
        /// </summary>
        /// <param name="userId">ид пользователя</param>
        /// <returns>Данные об избранном пользователе или null, если его нет в избранном</returns>
        public FavoriteUser GetFavoriteUser(long userId)
        {
            // A null list means no favourites at all; otherwise the scan returns the first entry
            // with a matching id, so a duplicate later entry is never returned.
            if (this.KnownUsersData.FavoriteUsers == null) return null;

            for (var i = 0; i < this.KnownUsersData.FavoriteUsers.Count; ++i)
            {
                var fu = this.KnownUsersData.FavoriteUsers[i];
                if (fu.UserId == userId) return fu;
            }

            return null;
        }

        public int ExtraFavoriteUsersCount
        {
            get { return this.KnownUsersData.ExtraFavoriteUsersCount; }
        }

        public UserEvent OnFavoriteUsersChanged = new UserEvent("KnownUsers.OnFavoriteUsersChanged");

        public FavoriteUser[] GetChangedFavoriteUsers()
        {
            // Returns null rather than an empty array when nothing is pending, so callers must
            // check for null.
            if (this.AddingFavoriteUsers.Count == 0)
                return null;
            // The copy is taken before the clear so the returned array keeps the entries; a second
            // call straight after returns null.
            var test = this.AddingFavoriteUsers.ToArray();
            this.AddingFavoriteUsers.Clear();
            return test;
        }

        /// <summary>
        /// Список ид друзей
        /// </summary>
        public List<long> FriendUserIds
        {
            get
            {
                // When the list is null, a new empty list is made on each call, so items added to
                // it are not kept.
                return this.KnownUsersData.FriendUserIds ?? new List<long>();
            }
        }

        public IEnumerable<long> FilterContacts(ContactsFilter filter)
        {
            switch (filter)
            {
                case ContactsFilter.All:
                    // Union drops duplicates, so an id in both the friend and enemy lists appears
                    // once; the sequence is lazy and reads the lists only when enumerated.
                    return (this.KnownUsersData.FriendUserIds ?? Enumerable.Empty<long>())
                        .Union(this.KnownUsersData.MateUserIds ?? Enumerable.Empty<long>())
                        .Union(this.KnownUsersData.EnemyUserIds ?? Enumerable.Empty<long>());
                case ContactsFilter.Enemies:
                    return this.KnownUsersData.EnemyUserIds ?? Enumerable.Empty<long>();
                case ContactsFilter.Friends:
                    // Friend ids are not part of this set: it is mates plus clan members whose
                    // state is Normal.
                    return (this.KnownUsersData.MateUserIds ?? Enumerable.Empty<long>())
                        .Union(Wrapper.Clan.Members.Where(m => m.State == ClanMemberState.Normal).Select(m => m.UserId));
            }

            // Reached only for a value outside the three cases, and returns null rather than an
            // empty sequence.
            return null;
        }

        public IEnumerable<long> FilterContacts(IEnumerable<long> source, ContactsFilter filter)
        {
            // Lazy: each id is tested against the current lists when the result is enumerated.
            return source.Where((long id) => this.UserIdValidForFilter(id, filter));
        }

        public bool UserIdValidForFilter(long userId, ContactsFilter filter)
        {
            switch (filter)
            {
                case ContactsFilter.Enemies:
                    // IsClanEnemy returns false for every id, so in practice only the enemy list
                    // decides this case.
                    return this.IsEnemy(userId) || this.IsClanEnemy(userId);
                case ContactsFilter.Friends:
                    return this.IsFriend(userId) || this.IsMate(userId);
                default:
                    return true;
            }
        }

        public IEnumerable<long> GetAllianceMembers()
        {
            var userIds = new List<long>();
            if (Wrapper.Alliance.HasAlliance)
            {
                var members = Wrapper.Alliance.Membership.Members;
                // The current user is left out; without an alliance the result is an empty list.
                userIds = members.Where((AllianceMember member) => member.UserId != AppModel.UserId).Select((AllianceMember member) => member.UserId).ToList();
            }

            return userIds;
        }

        public IEnumerable<long> GetAllies()
        {
            // Uses the list-building Friends case, meaning mates plus normal clan members.
            return this.FilterContacts(ContactsFilter.Friends);
        }

        public IEnumerable<long> GetEnemies()
        {
            return this.FilterContacts(ContactsFilter.Enemies);
        }

        public IEnumerable<FavoriteUser> GetFavouriteUsers(ContactsFilter filter)
        {
            if (this.KnownUsersData == null || this.KnownUsersData.FavoriteUsers == null)
                return Enumerable.Empty<FavoriteUser>();
            // Entries are kept only if their user id passes the filter; All keeps every entry.
            var source = this.KnownUsersData.FavoriteUsers.Where((FavoriteUser fu) => this.UserIdValidForFilter(fu.UserId, filter)).ToList();
            // OrderBy is stable, so entries of the same type keep their stored order; sorting is
            // by the enum's numeric value before types outside the whitelist are dropped.
            var result = source.OrderBy((FavoriteUser u) => (int)u.TypeId).Where((FavoriteUser u) => this.IsTypeEnabled(u.TypeId)).ToList();
            return result;
        }

        public int FavoriteUsersCurrentLimit
        {
            // The base limit from static data plus the user's extra slots, for example 20 plus 5
            // gives 25.
            get { return this.ExtraFavoriteUsersCount + StaticData.Current.KnownUsersData.FavoriteUsersLimit; }
        }

        public bool CanAddFavoriteUser(long userId)
        {
            var users = this.KnownUsersData.FavoriteUsers ?? new List<FavoriteUser>();
            var usersCount = 0;
            foreach (var oldUser in users)
            {
                // Removed entries neither count toward the limit nor match the user id.
                if (oldUser.TypeId == FavoriteUserTypeId.Removed) continue;

                // A user already in the list can always be added again, even when the list is
                // full.
                if (oldUser.UserId == userId) return true;

                usersCount++;
            }

            // With a limit of 25, 24 other active favourites allows the add and 25 refuses it.
            return usersCount < this.FavoriteUsersCurrentLimit;
        }

        public List<long> GetKnownUserIds()
        {
            // The set removes duplicates gathered from the many sources below.
            var ids = new HashSet<long>();
            // AddIds skips null sources, so any of these lists may be null.
            this.AddIds(ids, this.DrawingArchive.ClicksForUserIds);
            this.AddIds(ids, this.DrawingArchive.ClicksFromUserIds);
            this.AddIds(ids, this.KnownUsersData.FriendUserIds);
            this.AddIds(ids, this.KnownUsersData.MateUserIds);
            this.AddIds(ids, this.KnownUsersData.ClanEnemyUserIds);
            if (this.KnownUsersData.EnemyUserIds != null)
                this.AddIds(ids, this.KnownUsersData.EnemyUserIds);
            if (this.KnownUsersData.FavoriteUsers != null)
                this.AddIds(ids, this.KnownUsersData.FavoriteUsers.Select((FavoriteUser user) => user.UserId));
            if (MessageData.BlackList != null)
                this.AddIds(ids, MessageData.BlackList);

            // Ids from messages go through AddUserId, which drops negative values;
            // GetKnownLocationIds reads those same fields as location ids.
            foreach (var message in MessageData.Messages)
            {
                if (message.Header.RefUserId.HasValue)
                    this.AddUserId(ids, message.Header.RefUserId.Value);
                if (message.Body.UserIdFrom.HasValue)
                    this.AddUserId(ids, message.Body.UserIdFrom.Value);
                if (message.Body.UserIdTo.HasValue)
                    this.AddUserId(ids, message.Body.UserIdTo.Value);
                if (message.Body.BattleResult != null)
                {
                    this.AddUserId(ids, message.Body.BattleResult.SectorUserId);
                    this.AddUserId(ids, message.Body.BattleResult.AttackerUserId);
                    this.AddUserId(ids, message.Body.BattleResult.DefenderUserId);
                    if (message.Body.BattleResult.Supporters != null)
                    {
                        foreach (var supporter in message.Body.BattleResult.Supporters)
                        {
                            this.AddUserId(ids, supporter.UserId);
                        }
                    }
                }
                if (message.Body.RatingWinners != null)
                {
                    // Every top list of the rating message is flattened, and each entry's EntityId
                    // is taken as a user id.
                    foreach (var ratingItem in message.Body.RatingWinners.Tops.SelectMany((KeyValuePair<int, List<RatingItem>> pair) => pair.Value))
                    {
                        this.AddUserId(ids, ratingItem.EntityId);
                    }
                }
                if (message.Body.ChangedUserId != null)
                {
                    // Only positive changed-user ids are added.
                    if (message.Body.ChangedUserId != null && message.Body.ChangedUserId.Value > 0)
                        this.AddUserId(ids, message.Body.ChangedUserId.Value);
                }
            }

            foreach (var unit in WorldData.Units)
            {
                AddUserId(ids, unit.OwnerUserId);
                // The target counts only when it is a user rather than a location.
                if (unit.TargetTypeId == MapObjectTypeId.UserOrLocation && !unit.TargetIsLocation)
                    AddUserId(ids, unit.TargetUserId);
            }

            if (GameData.InvitationData != null)
            {
                // Invitations without a user id are skipped before reading Value.
                AddIds(ids, this.GameData.InvitationData.AcceptedInvitations.Where((SocialInvitation i) => i.UserId != null).Select((SocialInvitation i) => i.UserId.Value));
                AddIds(ids, this.GameData.InvitationData.ReachedLevelInvitations.Where((SocialInvitation i) => i.UserId != null).Select((SocialInvitation i) => i.UserId.Value));
            }

            // The current user is removed last; the order of the returned list is not defined.
            return ids.Where((long i) => i != AppModel.UserId).ToList();
        }

        /// <summary>
        /// Unlike AddUserId, this adds negative ids as well.
        /// </summary>
        private void AddIds(HashSet<long> ids, IEnumerable<long> added)
        {
            if (added != null)
            {
                foreach (var id in added)
                {
                    ids.Add(id);
                }
            }
        }

        private void AddUserId(HashSet<long> ids, long id)
        {
            // Zero is kept; only negative ids are dropped.
            if (id >= 0)
                ids.Add(id);
        }

        /// <summary>
        /// Получить ид всех известных пользователю альянсов
        /// </summary>
        /// <returns>Список идов альянсов</returns>
        public List<long> GetKnownAllianceIds()
        {
            var ids = new List<long>();

            // Without alliance data the result is an empty list, and messages are not read.
            if (AllianceData == null) return ids;

            // The user's own alliance comes first when set.
            if (AllianceData.AllianceId != null)
                ids.Add((long)AllianceData.AllianceId);

            foreach (var invitation in AllianceData.Invitations)
            {
                ids.Add(invitation.AllianceId);
            }

            foreach (var request in AllianceData.Requests)
            {
                ids.Add(request.AllianceId);
            }

            foreach (var message in MessageData.Messages)
            {
                if (message.Body.AllianceId != null)
                    ids.Add((long)message.Body.AllianceId);
                if (message.Body.BattleResult != null)
                {
                    if (message.Body.BattleResult.DefenderAllianceId != null)
                        ids.Add((long)message.Body.BattleResult.DefenderAllianceId);
                    if (message.Body.BattleResult.AttackerAllianceId != null)
                        ids.Add((long)message.Body.BattleResult.AttackerAllianceId);
                }
            }

            // Distinct removes repeats while keeping first-seen order.
            ids = ids.Distinct().ToList();

            return ids;
        }

        public bool CheckCurrentUserModeratorMode()
        {
            // Reports the chat moderator flag held in the world data.
            return WorldData.ChatModeratorMode;
        }

        /// <summary>
        /// Получить ид всех известных пользователю локаций
        /// </summary>
        /// <returns>Список идов локаций</returns>
        public List<long> GetKnownLocationIds()
        {
            var ids = new HashSet<long>();

            // Reads the same message fields as GetKnownUserIds, keeping only the negative values.
            foreach (var message in MessageData.Messages)
            {
                if (message.Header.RefUserId != null)
                    AddLocationId(ids, message.Header.RefUserId.Value);
                if (message.Body.UserIdFrom != null)
                    AddLocationId(ids, message.Body.UserIdFrom.Value);
                if (message.Body.UserIdTo != null)
                    AddLocationId(ids, message.Body.UserIdTo.Value);
                if (message.Body.BattleResult != null)
                {
                    AddLocationId(ids, message.Body.BattleResult.SectorUserId);
                    AddLocationId(ids, message.Body.BattleResult.AttackerUserId);
                    AddLocationId(ids, message.Body.BattleResult.DefenderUserId);
                }
            }

            foreach (var unit in WorldData.Units)
            {
                AddLocationId(ids, unit.OwnerUserId);
                // Unlike GetKnownUserIds, the target is read without checking the target type.
                AddLocationId(ids, unit.TargetUserId);
            }

            return ids.ToList();
        }

        private static void AddLocationId(HashSet<long> ids, long id)
        {
            // A negative id is stored negated, so -42 becomes location 42; zero and positive ids
            // are ignored.
            if (id < 0) ids.Add(-id);
        }

        public bool IsFriend(long userId)
        {
            // A null list counts as not containing the id; Contains scans the list in order.
            return this.KnownUsersData.FriendUserIds != null && this.KnownUsersData.FriendUserIds.Contains(userId);
        }

        public bool IsMate(long userId)
        {
            return this.KnownUsersData.MateUserIds != null && this.KnownUsersData.MateUserIds.Contains(userId);
        }

        public bool IsEnemy(long userId)
        {
            return this.KnownUsersData.EnemyUserIds != null && this.KnownUsersData.EnemyUserIds.Contains(userId);
        }

        public bool IsClanEnemy(long userId)
        {
            // Returns false for every id, so clan enemies never affect the filters.
            return false;
        }

        public bool IsTypeEnabled(FavoriteUserTypeId typeId)
        {
            // Linear scan over the six whitelisted types.
            for (int i = 0; i < this._enabledTypes.Length; i++)
            {
                if (typeId == this._enabledTypes[i]) return true;
            }

            return false;
        }
    }
}
