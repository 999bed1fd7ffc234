/*
 * Base for the treasure wrapper: holds the user's updatable treasure data, the user wrapper and
 * the pending ClickedBoxes list. It answers read-only queries on available boxes and box values.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Misc.Treasures
{
	public abstract class TreasureWrapperReadOnly
	{
		protected readonly UserTreasureData TreasureData;
		protected readonly UserWrapper User;
		protected List<OpenTreasureBoxDto> ClickedBoxes;

		protected TreasureWrapperReadOnly(User user, UserWrapper wrapper)
		{
			User = wrapper;
			TreasureData = user.GameData.TreasureData.MustBeUpdatable();
			ClickedBoxes = new List<OpenTreasureBoxDto>();
		}

		/// <summary>
		/// For the user's own id, returns the own pool and its Capacity as the count. For another
		/// id, returns the shared friends pool and the remaining per-friend allowance, for example
		/// MaxBoxesPerFriend 3 with 1 opened gives 2, independent of the pool size.
		/// </summary>
		public int GetAvailableBoxes(long userId, out Resources boxes)
		{
			if (User.User.Id == userId)
			{
				boxes = TreasureData.UserBoxesQuantity;
				return (int) boxes.Capacity();
			}
			else
			{
				boxes = TreasureData.FriendsBoxesQuantity;
				if (!TreasureData.BoxesByUsers.TryGetValue(userId, out var opened))
					opened = 0;
				return StaticData.Current.MaxBoxesPerFriend - opened;
			}
		}

		public Resources GetBoxesValues()
		{
			return TreasureData.BoxesValues;
		}
	}
}
