/*
 * Keeps a user's contact lists of mates, enemies and clan enemies, along with favorite users, and
 * updates them when units are sent and when favorites are edited. Each Add method first creates
 * any missing lists. It then moves the id to the front of its list, trims the list to a limit read
 * from StaticData, and queues OnContactsChanged. Favorite edits are applied to
 * KnownUsersData.FavoriteUsers and also staged in AddingFavoriteUsers. UndoPurgeModifiedUsers
 * appends entries back onto that staging list.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Misc
{
	public class KnownUserWrapper : KnownUserWrapperReadOnly
	{
		public KnownUserWrapper(User user, UserWrapper wrapper)
			: base(user, wrapper)
		{
		}

		/// <summary>
		/// The other party is the unit's target when the editing user owns the unit, and its owner
		/// otherwise. A negative id or a raid-location target records nothing.
		/// </summary>
		public void UpdateOnUnitSent(UserEditContext user, Unit unit)
		{
			var targetOrOwner = user.Id == unit.OwnerUserId ? unit.TargetUserId : unit.OwnerUserId;
			if (targetOrOwner < 0 || unit.TargetTypeId == MapObjectTypeId.RaidLocation)
				return;

			if (!unit.TargetIsLocation)
			{
				// Only troop units still moving forward count here. A reinforcement makes the
				// other side a mate. Any other order aimed at a different user, with troops that
				// are not all shadow troops, makes it both an enemy and a clan enemy.
				if (unit.TroopsPayload != null && unit.StateMovingForward != null)
				{
					if (unit.TroopsPayload.Order == Troops.TroopsOrderId.Reinforcement)
					{
						AddMate(targetOrOwner);
					}
					else if (user.Id != targetOrOwner && !unit.TroopsPayload.Troops.IsAllShadowTroops)
					{
						AddEnemy(targetOrOwner);
						AddClanEnemy(targetOrOwner);
					}
				}
			}

			// This trade check also runs when the target is a location. A moving trade unit with
			// no offer payload marks the other side as a mate.
			if (unit.TradingPayload != null && unit.TradingOfferPayload == null && unit.StateMovingForward != null)
				AddMate(targetOrOwner);
		}

		public int ExtraFavoriteUsersCount
		{
			get => KnownUsersData.ExtraFavoriteUsersCount;
			set => KnownUsersData.ExtraFavoriteUsersCount = value;
		}

		/// <summary>
		/// When typeId is Removed, an existing entry is staged with type Removed and dropped from
		/// FavoriteUsers, and a missing entry changes nothing. Otherwise an existing entry is
		/// updated in place or a new one is created. The quest completion attempt runs in every
		/// branch.
		/// </summary>
		public void MarkFavoriteUser(UserEditContext user, long userId, FavoriteUserTypeId typeId, string comment)
		{
			FavoriteUser favoriteUser = GetFavoriteUser(userId);
			if (typeId == FavoriteUserTypeId.Removed)
			{
				if (favoriteUser != null)
				{
					favoriteUser.TypeId = FavoriteUserTypeId.Removed;
					AddFavoriteUser(favoriteUser);
					KnownUsersData.FavoriteUsers.Remove(favoriteUser);
					OnFavoriteUsersChanged.Enqueue();
				}
			}
			else if (favoriteUser != null)
			{
				favoriteUser.TypeId = typeId;
				favoriteUser.Comment = comment;
				AddFavoriteUser(favoriteUser);

				OnFavoriteUsersChanged.Enqueue();
			}
			else
			{
				favoriteUser = new FavoriteUser()
				{
					UserId = userId,
					TypeId = typeId,
					Comment = comment
				};
				AddFavoriteUser(favoriteUser);
				(KnownUsersData.FavoriteUsers ?? (KnownUsersData.FavoriteUsers = new List<FavoriteUser>())).Add(favoriteUser);
				OnFavoriteUsersChanged.Enqueue();
			}

			QuestCompletionByClient.TryComplete(user, QuestCompletionByClientCode.AddKnownUser);
		}

		public void AddMate(long userId)
		{
			InitIfNeed();

			// RemoveUser clears the id from both mates and enemies, so an id sits in at most one
			// of these lists, once. Example: mates [5, 7] with limit 2, then AddMate(9) gives [9,
			// 5].
			RemoveUser(userId);

			KnownUsersData.MateUserIds.Insert(0, userId);
			Shrink(KnownUsersData.MateUserIds, StaticData.Current.KnownUsersData.MatesLimit);

			OnContactsChanged.Enqueue();
		}

		public void AddEnemy(long userId)
		{
			InitIfNeed();

			RemoveUser(userId);

			KnownUsersData.EnemyUserIds.Insert(0, userId);
			Shrink(KnownUsersData.EnemyUserIds, StaticData.Current.KnownUsersData.EnemiesLimit);

			OnContactsChanged.Enqueue();
		}

		public void AddClanEnemy(long userId)
		{
			InitIfNeed();

			// Clan enemies are deduplicated only within their own list. An id can therefore be an
			// enemy and a clan enemy at once.
			RemoveClanEnemy(userId);

			KnownUsersData.ClanEnemyUserIds.Insert(0, userId);
			Shrink(KnownUsersData.ClanEnemyUserIds, StaticData.Current.KnownUsersData.ClanEnemiesLimit);

			OnContactsChanged.Enqueue();
		}

		public void RemoveClanEnemy(long userId)
		{
			InitIfNeed();

			KnownUsersData.ClanEnemyUserIds.Remove(userId);

			OnContactsChanged.Enqueue();
		}

		/// <summary>
		/// When the id already has a favorite entry, the passed entry is removed from
		/// AddingFavoriteUsers before being added again. This stops repeated edits of that entry
		/// from piling up.
		/// </summary>
		public void AddFavoriteUser(FavoriteUser user)
		{
			var existing = GetFavoriteUser(user.UserId);
			if (existing != null)
			{
				AddingFavoriteUsers.Remove(user);
			}
			AddingFavoriteUsers.Add(user);
		}

		/// <summary>
		/// The count is raised but clamped to MaxExtraFavoriteUsersLimit. Example: limit 10,
		/// current 8, count 5 gives 10. Once the count is at or above the limit, the call throws
		/// instead.
		/// </summary>
		public void AddExtraFavoriteUsers(int count)
		{
			if (ExtraFavoriteUsersCount < StaticData.Current.KnownUsersData.MaxExtraFavoriteUsersLimit)
			{
				ExtraFavoriteUsersCount = System.Math.Min(ExtraFavoriteUsersCount + count, StaticData.Current.KnownUsersData.MaxExtraFavoriteUsersLimit);
			}
			else
				throw new ClientLogicException(ErrorCode.BlackMarket_MaximumExtraFavoriteUsersReached, "Maximum extra favorite users reached");
		}

		#region Implementation

		/// <summary>
		/// RemoveUser, RemoveClanEnemy and the Insert calls all assume non-null lists, so every Add
		/// and Remove path runs this first.
		/// </summary>
		private void InitIfNeed()
		{
			if (KnownUsersData.EnemyUserIds == null)
				KnownUsersData.EnemyUserIds = new List<long>();
			if (KnownUsersData.ClanEnemyUserIds == null)
				KnownUsersData.ClanEnemyUserIds = new List<long>();
			if (KnownUsersData.MateUserIds == null)
				KnownUsersData.MateUserIds = new List<long>();
			if (KnownUsersData.FriendUserIds == null)
				KnownUsersData.FriendUserIds = new List<long>();
		}

		private void RemoveUser(long userId)
		{
			KnownUsersData.MateUserIds.Remove(userId);
			KnownUsersData.EnemyUserIds.Remove(userId);
		}

		/// <summary>
		/// New ids are inserted at index 0, so cutting from the limit to the end drops the oldest
		/// entries.
		/// </summary>
		private static void Shrink<T>(List<T> userIds, int limit)
		{
			if (userIds.Count > limit)
				userIds.RemoveRange(limit, userIds.Count - limit);
		}

		/// <summary>
		/// Entries are appended with no duplicate check.
		/// </summary>
		public void UndoPurgeModifiedUsers(FavoriteUser[] favoriteUser)
		{
			for (int i = 0; i < favoriteUser.Length; i++)
			{
				AddingFavoriteUsers.Add(favoriteUser[i]);
			}
		}

		#endregion
	}
}
