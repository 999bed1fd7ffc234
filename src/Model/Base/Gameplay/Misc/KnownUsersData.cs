/*
 * Holds the user's contact lists (friends, mates, enemies, clan enemies and favorites) plus an
 * extra favorites count, all under short JSON keys. Update replaces every field with the incoming
 * object's references and then queues both the favorites and the contacts change events. CalcHash
 * folds the same six fields into one int.
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Misc
{
	public class KnownUsersData : IUpdatable<KnownUsersData>
	{
		[JsonAttribute("u")]
		public List<long> FriendUserIds;

		[JsonAttribute("f")]
		public List<long> MateUserIds;

		[JsonAttribute("e")]
		public List<long> EnemyUserIds;

		[JsonAttribute("b")]
		public List<long> ClanEnemyUserIds;

		[JsonAttribute("k")]
		public List<FavoriteUser> FavoriteUsers;

		[JsonAttribute("a")]
		public int ExtraFavoriteUsersCount;

		public void Update(UserEditContext user, KnownUsersData other)
		{
			FriendUserIds = other.FriendUserIds;
			MateUserIds = other.MateUserIds;
			EnemyUserIds = other.EnemyUserIds;
			ClanEnemyUserIds = other.ClanEnemyUserIds;
			FavoriteUsers = other.FavoriteUsers;
			ExtraFavoriteUsersCount = other.ExtraFavoriteUsersCount;
			user.KnownUsers.OnFavoriteUsersChanged.Enqueue();
			user.KnownUsers.OnContactsChanged.Enqueue();
		}

		/// <summary>
		/// Starts from ExtraFavoriteUsersCount and, for each list, multiplies by 397 and XORs in
		/// the list's hash, using 0 for a null list; reordering the fields changes the result.
		/// </summary>
		public int CalcHash()
		{
			int hash = ExtraFavoriteUsersCount;
			hash = ((hash * 397) ^ ((MateUserIds == null) ? 0 : UpdatableUtils.CalcHash(MateUserIds)));
			hash = ((hash * 397) ^ ((EnemyUserIds == null) ? 0 : UpdatableUtils.CalcHash(EnemyUserIds)));
			hash = ((hash * 397) ^ ((ClanEnemyUserIds == null) ? 0 : UpdatableUtils.CalcHash(ClanEnemyUserIds)));
			hash = ((hash * 397) ^ ((FavoriteUsers == null) ? 0 : UpdatableUtils.CalcHash(FavoriteUsers)));
			return (hash * 397) ^ ((FriendUserIds == null) ? 0 : UpdatableUtils.CalcHash(FriendUserIds));
		}
	}
}
