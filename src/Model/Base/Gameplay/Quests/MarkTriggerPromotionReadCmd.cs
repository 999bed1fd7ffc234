/*
 * Marks a trigger promotion offer as read in the user's quest state and can roll that change back.
 * The constructor snapshots the offer's current state and sends its offer id as the command input.
 * PreEdit and Undo both find the first opened trigger quest with that offer id. PreEdit sets its
 * state to IsRead and enqueues a change notification, while Undo writes the snapshot back.
 */
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Quests
{
	public class MarkTriggerPromotionReadCmd : UserEditCmd<long, Void>
	{
		private TriggerPromotionStateId? _savedState;
		
		public MarkTriggerPromotionReadCmd(UserPromotionOffer promotionOffer)
		{
			EventCategory = EventCategory.Quests;
			// Taken before PreEdit changes the state so Undo can restore it; if it is null, both
			// edits do nothing.
			_savedState = promotionOffer.State;
			Init("MarkTriggerPromotionRead", promotionOffer.OfferId);
		}

		protected override void PreEdit(UserEditContext user, long input)
		{
			// find promotion quest with given trigger offer in opened states
			if (_savedState == null)
				return;

			var quest = user.Quests.OpenedStates.FirstOrDefault(state => state.IsTrigger && state.DepositDiscount.PromotionOffer.OfferId == input);
			if (quest == null)
				return;

			quest.DepositDiscount.PromotionOffer.State = TriggerPromotionStateId.IsRead;
			user.Quests.StatesChanged.Enqueue();
		}

		protected override bool Undo(UserEditContext user, long input)
		{
			if (_savedState == null)
				return false;

			var quest = user.Quests.OpenedStates.FirstOrDefault(state => state.IsTrigger && state.DepositDiscount.PromotionOffer.OfferId == input);
			if (quest == null)
				return false;

			quest.DepositDiscount.PromotionOffer.State = _savedState.Value;
			return false;
		}
	}
}
