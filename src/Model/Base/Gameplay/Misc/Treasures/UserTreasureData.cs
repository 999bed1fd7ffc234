/*
 * Serialized treasure state: the last box id handed out, the own and friends box pools, the reward
 * value per resource, and the count of boxes opened per friend keyed by user id.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Misc.Treasures
{
	public class UserTreasureData : IUpdatable<UserTreasureData>
	{
		[Json("i")]
		public long LastBoxId;
		[Json("u")]
		public Resources UserBoxesQuantity;
		[Json("f")]
		public Resources FriendsBoxesQuantity;
		[Json("v")]
		public Resources BoxesValues;
		[Json("p")]
		public Dictionary<long, int> BoxesByUsers;

		/// <summary>
		/// Every field takes the other object's value, including the pool and dictionary
		/// references.
		/// </summary>
		public void Update(UserEditContext user, UserTreasureData other)
		{
			LastBoxId = other.LastBoxId;
			UserBoxesQuantity = other.UserBoxesQuantity;
			FriendsBoxesQuantity = other.FriendsBoxesQuantity;
			BoxesValues = other.BoxesValues;
			BoxesByUsers = other.BoxesByUsers;
		}

		/// <summary>
		/// Folds each field in with multiply by 397 and XOR, counting null fields as 0. LastBoxId
		/// is cast to int first.
		/// </summary>
		public int CalcHash()
		{
			int hashCode = (int) LastBoxId;
			hashCode = (hashCode * 397) ^ (UserBoxesQuantity != null ? UserBoxesQuantity.GetHashCode() : 0);
			hashCode = (hashCode * 397) ^ (FriendsBoxesQuantity != null ? FriendsBoxesQuantity.GetHashCode() : 0);
			hashCode = (hashCode * 397) ^ (BoxesValues != null ? BoxesValues.GetHashCode() : 0);
			hashCode = (hashCode * 397) ^ (BoxesByUsers != null ? BoxesByUsers.CalcHash() : 0);
			return hashCode;
		}
	}
}
