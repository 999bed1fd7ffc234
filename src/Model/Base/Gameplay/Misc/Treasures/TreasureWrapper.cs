/*
 * Opens treasure boxes from the user's own pool or from a friend's, credits the reward, and keeps
 * a ClickedBoxes record of each opening. PurgeClickedBoxes hands over the pending records and
 * starts a new list. UndoPurgeClickedBoxes puts records back in box-id order, and
 * ApplyClickedBoxes replays the openings.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Misc.Treasures
{
	public class TreasureWrapper : TreasureWrapperReadOnly
	{
		public TreasureWrapper(User user, UserWrapper wrapper)
			: base(user, wrapper)
		{
		}

		/// <summary>
		/// Only successful openings get a record. LastBoxId is incremented before use, so with
		/// LastBoxId 4 the record gets id 5.
		/// </summary>
		public Resources ClickTreasureBox(long userId, Resources box)
		{
			var result = OpenTreasureBox(userId, box);
			if (result == null)
				return null;
			AddToRequestDto(userId, box, ++TreasureData.LastBoxId);
			return result;
		}
		
		/// <summary>
		/// Returns null, not an empty list, when nothing is pending.
		/// </summary>
		public List<OpenTreasureBoxDto> PurgeClickedBoxes()
		{
			if (ClickedBoxes.Count == 0)
				return null;

			var res = ClickedBoxes;
			ClickedBoxes = new List<OpenTreasureBoxDto>();
			return res;
		}

		public void UndoPurgeClickedBoxes(List<OpenTreasureBoxDto> notClickedBoxes)
		{
			ClickedBoxes.AddRange(notClickedBoxes);
			// Records are ordered by BoxId, and pairs where either id is null compare as equal.
			ClickedBoxes.Sort((lhs, rhs) => (lhs.BoxId == null || rhs.BoxId == null) ? 0 : lhs.BoxId.Value.CompareTo(rhs.BoxId.Value));
		}
		
		/// <summary>
		/// Replays each opening without adding records or ids, so quantities, stats and resources
		/// change again. The results are ignored.
		/// </summary>
		public void ApplyClickedBoxes()
		{
			foreach (OpenTreasureBoxDto item in ClickedBoxes)
			{
				OpenTreasureBox(item.UserId, item.Box);
			}
		}


		#region Implementation

		private void AddToRequestDto(long userId, Resources box, long id)
		{
			ClickedBoxes.Add(
				new OpenTreasureBoxDto
				{
					BoxId = id,
					UserId = userId,
					Box = box
				});
		}

		private Resources OpenTreasureBox(long userId, Resources box)
		{
			// Rejects any box with gold, or whose Capacity() or GetAny() is not 1.
			if (box.GoldMoney != 0 ||
				box.Capacity() != 1 ||
				box.GetAny() != 1)
			{
				return null;
			}

			var isHis = userId == User.User.Id;
			var holder = isHis ? TreasureData.UserBoxesQuantity : TreasureData.FriendsBoxesQuantity;

			if (!holder.CanSubstract(box))
			{
				return null;
			}

			// For a friend, the per-friend counter is checked against MaxBoxesPerFriend and bumped
			// only after the pool check passes. A first box sets it to 1.
			if (!isHis)
			{
				if (TreasureData.BoxesByUsers.TryGetValue(userId, out var opened))
				{
					if (opened >= StaticData.Current.MaxBoxesPerFriend)
					{
						return null;
					}
					TreasureData.BoxesByUsers[userId]++;
				}
				else
				{
					TreasureData.BoxesByUsers[userId] = 1;
				}
			}

			holder.Substract(box);
			User.Stats.OpenedTreasureBox(box);

			// Each resource present in the box pays its full value from BoxesValues. A box holding
			// only uranium yields Resources with just BoxesValues.Uranium.
			var result = Resources.FromTUM(
				box.Titanite > 0 ? TreasureData.BoxesValues.Titanite : 0,
				box.Uranium > 0 ? TreasureData.BoxesValues.Uranium : 0,
				box.Money > 0 ? TreasureData.BoxesValues.Money : 0);
			User.Resources.Add(result);

			return result;
		}

		#endregion
	}
}
