/*
 * Holds the bindable state of one promotion quest tab. SetData stores the quest id and preview
 * icon, and must run before Refresh, because Refresh looks up the quest and its state by that id.
 * Refresh fills the timer, badge and progress flags from the user's data. OnItemClick raises
 * OnItemClicked with the stored id, which PromoQuestsContext handles to load that quest's details.
 * SetActive and TimeEnd update the highlight and completing flags on their own.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.PromoQuests
{
	public class PromoQuestTabItemContext : RefreshableContext
	{
		#region fields

		public readonly DoubleProperty Time = new DoubleProperty();
		public readonly BoolProperty Highlighted = new BoolProperty();
		public readonly StringProperty TabItemIconUrl = new StringProperty();
		public readonly StringProperty BadgeText = new StringProperty();
		public readonly BoolProperty IsCompletingState = new BoolProperty(false);
		public readonly BoolProperty IsBadgePresent = new BoolProperty();
		public readonly BoolProperty IsQuestInProgress = new BoolProperty();
		public readonly BoolProperty IsTimerDontVisible = new BoolProperty();

		private int _questId;
		private string _previewIconUrl;

		#endregion

		#region events

		/// <summary>
		/// Raised by OnItemClick with _questId; nothing happens when no handler is attached.
		/// </summary>
		public event Action<int> OnItemClicked;

		#endregion

		#region public methods

		public int GetQuestId()
		{
			return _questId;
		}

		public void SetData(int questId, string icoUrl)
		{
			_questId = questId;
			_previewIconUrl = icoUrl;
		}

		#endregion

		#region private and protected methods

		protected override void Refresh(UserReadContext user)
		{
			var quest = user.Quests[_questId];
			var qState = user.Quests.GetStateById(_questId);

			var isDaily = quest.CategoryId == QuestCategoryId.DailyEvent;
			
			TabItemIconUrl.Set(_previewIconUrl);
			
			// A quest that is not upcoming shows time to deadline, while an upcoming one shows
			// time to start. IsTimerDontVisible is only set in the first branch, so an upcoming
			// quest keeps whatever value it had before.
			if (qState.IsUpcoming == false)
			{
				Time.Set(qState.TimeToDeadLine);
				// A deadline within 0.0001 of zero counts as no timer; for example 0.00005 hides
				// it and 0.5 shows it.
				IsTimerDontVisible.Set(Math.Abs(qState.TimeToDeadLine) < 0.0001);
			}
			else
			{
				Time.Set(qState.TimeToStart);
			}

			IsQuestInProgress.Set(qState.IsProgress);
			// Upcoming quests and daily event quests both get the "GM_Upcoming" text, and that
			// check comes before IsNew. A quest that is only new gets "GM_New", and any other
			// quest gets an empty text with the badge hidden.
			IsBadgePresent.Set(qState.IsNew || qState.IsUpcoming || isDaily);
			BadgeText.Set(qState.IsUpcoming || isDaily ? Localization.Get("GM_Upcoming") : qState.IsNew ? Localization.Get("GM_New") : string.Empty);
		}

		public void OnItemClick()
		{
			if (OnItemClicked != null)
			{
				OnItemClicked(_questId);
			}
		}

		/// <summary>
		/// Reads the quest state again through a fresh read scope and copies only its IsCompleting
		/// flag.
		/// </summary>
		public void TimeEnd()
		{
			using(var user = AppModel.ReadUser())
			{
				var questState = user.Quests.GetStateById(_questId);
                
                if(IsCompletingState != null) IsCompletingState.Set(questState.IsCompleting);
			}
		}

		public void SetActive(bool active)
		{
			Highlighted.Set(active);
		}

		#endregion
	}
}
