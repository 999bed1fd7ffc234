/*
 * Builds the daily quests form's view state: a personal list and a clan list of quest item
 * contexts, each filled from the user's daily quests matched against static quest descriptions,
 * plus a refresh countdown, completion counts and two mutually exclusive description flags. On
 * first refresh the tab with more completed quests is selected. Each refresh then force-reloads
 * the selected tab and recomputes the completion-limit flag before the timer, since SetTimer reads
 * that flag. Tab switches reload a list only when it is empty, while the start and reward
 * callbacks handed to each item force a reload of that kind.
 */
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Clans;

namespace Assets.ViewModel.Base.Forms.DailyQuests
{
	public class DailyQuestsContext : FormContext<DailyQuestsContext.State>
	{
		public class State
		{
			public DailyQuestKind Type = DailyQuestKind.Daily;
		}

		/// <summary>
		/// Makes the automatic tab choice in Refresh happen once per context instance, so later
		/// refreshes keep the tab the user picked.
		/// </summary>
		private bool _firstLoad = true;

		public readonly Collection<DailyQuestItemContext> PersonalItems = new Collection<DailyQuestItemContext>();
		public readonly Collection<DailyQuestItemContext> ClanItems = new Collection<DailyQuestItemContext>();

		/// <summary>
		/// Set while building items once an in-progress quest is met, so that quest and every later
		/// item in sorted order get the start button disabled; it is reset after each load.
		/// Example: sorted [Completed, InProgress, Available] gives buttons true, false, false.
		/// </summary>
		private bool _someQuestInProgress;
		private bool _noQuests;
		/// <summary>
		/// Cached by Refresh for SetTimer, which must run after it; RefreshOnNormalized reuses the
		/// last cached value.
		/// </summary>
		private bool _completedQuestsLimitReached;

		public readonly IntProperty TabIndex = new IntProperty();
		public readonly StringProperty Time = new StringProperty();
		public readonly BoolProperty VipsEnabled = new BoolProperty();
		public readonly BoolProperty PersonalItemsEnded = new BoolProperty();
		public readonly BoolProperty ClanItemsEnded = new BoolProperty();
		public readonly BoolProperty DailiesDescriptionEnabled = new BoolProperty();
		public readonly BoolProperty EnterClanDescriptionEnabled = new BoolProperty();
		public readonly BoolProperty IsCompletedQuestsLimitReached = new BoolProperty();
		public readonly IntProperty CompletedPersonalQuestsCount = new IntProperty();
		public readonly IntProperty CompletedClanQuestsCount = new IntProperty();

		public DailyQuestsContext() { }

		protected override void Initialize(UserReadContext user)
		{
			// A tab change from the view goes through SetTab(false), so an already filled list is
			// not rebuilt.
			TabIndex.OnChange += SetTab;
			VipsEnabled.Set(false);
			SetDailiesDescriptionOrEnterClan(true);
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Quests.DailyQuestsChanged);
			Subscriber.Enable(user.Quests.QuestStateChanged);
			Subscriber.EnableOnNormalized(user);
		}

		private void SetTab()
		{
			SetTab(false);
		}

		/// <summary>
		/// Resets to the dailies description first; the clan tab flips it to the enter-clan text
		/// when the user has no alliance. Index values other than 0 and 1 load nothing.
		/// </summary>
		private void SetTab(bool needToResetContent)
		{
			SetDailiesDescriptionOrEnterClan(true);
			switch (TabIndex.Value)
			{
				case 0: using (var user = AppModel.ReadUser()) { LoadQuests(user, DailyQuestKind.Daily, needToResetContent); } break;
				case 1: using (var user = AppModel.ReadUser()) { TryShowAllianceTab(user, needToResetContent); } break;
			}
		}

		protected override void Refresh(UserReadContext user)
		{
			if (_firstLoad)
			{
				// Example: 2 completed personal against 3 completed clan quests selects tab 1; a
				// tie stays on the daily tab.
				var completedQuestsKind = GetTabWithMostComplitetdQuests(user);
				if (completedQuestsKind == DailyQuestKind.Alliance) TabIndex.Set(1);
				_firstLoad = false;
			}

			SetTab(true);

			_completedQuestsLimitReached = user.Quests.CheckCompletedDailyQuestsLimit(user.Alliance.UserInAlliance);
			IsCompletedQuestsLimitReached.Set(_completedQuestsLimitReached);

			SetTimer(user);
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			SetTimer(user);
		}

		/// <summary>
		/// Empty text when the limit is reached. Otherwise it counts down to LastRefreshTime plus
		/// RefreshDelayHours while refreshes remain and that moment has not passed, else to the
		/// next midnight of normalized time. Example: last refresh 10:00, delay 4 hours, now 12:30
		/// gives 1h30m; at 15:00 the target has passed, so it shows 9h to midnight.
		/// </summary>
		private void SetTimer(UserReadContext user)
		{
			var timeToRefresh = string.Empty;
			if (!_completedQuestsLimitReached)
			{
				var lastRefreshTime = user.Quests.DailyQuestData.LastRefreshTime;
				var newRefreshTime = lastRefreshTime.AddHours(StaticData.Current.DailyQuestData.RefreshDelayHours);
				var timeLeft = newRefreshTime - user.Normalization.Time;
				if (user.Quests.DailyQuestData.RefreshesNumber < StaticData.Current.DailyQuestData.RefreshesNumberPerDay
					&& timeLeft.TotalSeconds >= 0)
				{
					timeToRefresh = DateFormatHelper.GetDateTimeString(timeLeft, DateFormatModes.Full, false, false, false);
				}
				else
				{
					var tomorow = user.Normalization.Time.Date.AddDays(1);
					timeLeft = tomorow - user.Normalization.Time;
					timeToRefresh = DateFormatHelper.GetDateTimeString(timeLeft, DateFormatModes.Full, false, false, false);
				}
			}

			Time.Set(timeToRefresh);
		}

		private void TryShowAllianceTab(UserReadContext user, bool needToResetContent)
		{
			if (!user.Alliance.HasAlliance)
			{
				SetDailiesDescriptionOrEnterClan(false);
				return;
			}

			LoadQuests(user, DailyQuestKind.Alliance, needToResetContent);
		}

		private void SetDailiesDescriptionOrEnterClan(bool needDescription)
		{
			DailiesDescriptionEnabled.Set(needDescription);
			EnterClanDescriptionEnabled.Set(!needDescription);
		}

		private void LoadQuests(UserReadContext user, DailyQuestKind kind, bool mustReload)
		{
			// Daily selects PersonalItems; any other kind selects ClanItems.
			var collection = kind == DailyQuestKind.Daily ? PersonalItems : ClanItems;
			if (collection.Count > 0 && !mustReload)
			{
				return;
			}
			collection.Set(null);

			var completedPersonalQuestsCount = 0;
			var completedClanQuestsCount = 0;

			var quests = user.Quests.GetDailyQuests().ToList();
			// Leaves the emptied list and the counters unchanged only when there are no quests and
			// no DailyQuestData.
			_noQuests = quests.Count == 0 && user.Quests.DailyQuestData == null;
			if (_noQuests)
			{
				return;
			}
			// Every matched quest is counted here whatever tab is loading, so both completion
			// counters cover all quests; clan completions count only while the user is in an
			// alliance. Quests without a description, or of the other kind, are then dropped.
			var questItems = quests.Select(questState =>
			{
				var questDescription = StaticData.Current.DailyQuestData.QuestDescriptions
					.SingleOrDefault(q => q.QuestId == questState.PrototypeId - 180000);

				if (questDescription == null)
				{
					return null;
				}

				switch (questDescription.Kind)
				{
					case DailyQuestKind.Daily:
						{
							if (questState.StateId == QuestStateId.Completed) completedPersonalQuestsCount++;
						}
						break;
					case DailyQuestKind.Alliance:
						{
							if (user.Alliance.HasAlliance && questState.StateId == QuestStateId.Completed) completedClanQuestsCount++;
						}
						break;
				}

				if (questDescription.Kind != kind)
				{
					return null;
				}

				return questState;
			}).Where(i => i != null).ToList();

			// Order: completed first, then in progress, then longer DurationMinutes of the first
			// completion first, then description name by ordinal comparison. Example: two
			// available quests of 30 and 60 minutes put the 60-minute one first.
			questItems.Sort((a, b) =>
			{
				var result = 0;

				if (a.StateId == QuestStateId.Completed && b.StateId != QuestStateId.Completed)
				{
					return -1;
				}
				if (a.StateId != QuestStateId.Completed && b.StateId == QuestStateId.Completed)
				{
					return 1;
				}

				if (a.StateId == QuestStateId.InProgress && b.StateId != QuestStateId.InProgress)
				{
					return -1;
				}
				if (a.StateId != QuestStateId.InProgress && b.StateId == QuestStateId.InProgress)
				{
					return 1;
				}

				result = System.Math.Sign(b.Completions[0].Daily.DurationMinutes.CompareTo(a.Completions[0].Daily.DurationMinutes));
				if (result != 0)
				{
					return result;
				}

				var questDescriptionA = StaticData.Current.DailyQuestData.QuestDescriptions
					.SingleOrDefault(q => q.QuestId == a.PrototypeId - 180000);

				var questDescriptionB = StaticData.Current.DailyQuestData.QuestDescriptions
					.SingleOrDefault(q => q.QuestId == b.PrototypeId - 180000);

				result = string.Compare(questDescriptionA.Name, questDescriptionB.Name, System.StringComparison.Ordinal);

				return result;
			});

			var items = questItems.Select(questState =>
			{
				var questInfo = new DailyQuestItemContext.State();
				var questDescription = StaticData.Current.DailyQuestData.QuestDescriptions
					.SingleOrDefault(q => q.QuestId == questState.PrototypeId - 180000);
				if (questState.StateId == QuestStateId.InProgress)
				{
					_someQuestInProgress = true;
				}

				questInfo.Description = questDescription;
				questInfo.StateFinder.SetObject(questState);
				questInfo.Quest = user.Quests[questState.QuestId];
				// Start is enabled for Available or Completed quests unless an in-progress quest
				// came earlier in this loop.
				questInfo.StartButtonEnabled = (questState.StateId == QuestStateId.Available ||
					questState.StateId == QuestStateId.Completed) && !_someQuestInProgress;
				questInfo.OnQuestStarted = OnQuestStarted;
				// Completed quests get no completion callback.
				if (questState.StateId != QuestStateId.Completed)
				{
					questInfo.OnQuestCompleted = OnQuestCompleted;
				}
				questInfo.OnRewardCollected = OnRewardCollected;

				return questInfo;
			}).Where(i => i != null).ToList();

			CollectionUtils.Set2(collection, items);

			_someQuestInProgress = false;

			CompletedPersonalQuestsCount.Set(completedPersonalQuestsCount);
			CompletedClanQuestsCount.Set(completedClanQuestsCount);
			PersonalItemsEnded.Set(PersonalItems.Count == 0);
			// Stays false without an alliance even though the clan list is then empty.
			ClanItemsEnded.Set(user.Alliance.HasAlliance && ClanItems.Count == 0);
		}

		/// <summary>
		/// Same matching and counting as LoadQuests, over all daily quests; ties return Daily.
		/// </summary>
		DailyQuestKind GetTabWithMostComplitetdQuests(UserReadContext user)
		{
			var quests = user.Quests.GetDailyQuests().ToList();

			var completedPersonalQuestsCount = 0;
			var completedClanQuestsCount = 0;

			foreach (var quest in quests)
			{
				var questDescription = StaticData.Current.DailyQuestData.QuestDescriptions
					.SingleOrDefault(q => q.QuestId == quest.PrototypeId - 180000);

				if (questDescription == null)
				{
					continue;
				}

				switch (questDescription.Kind)
				{
					case DailyQuestKind.Daily:
						{
							if (quest.StateId == QuestStateId.Completed) completedPersonalQuestsCount++;
						}
						break;
					case DailyQuestKind.Alliance:
						{
							if (user.Alliance.HasAlliance && quest.StateId == QuestStateId.Completed) completedClanQuestsCount++;
						}
						break;
				}
			}
			return completedPersonalQuestsCount >= completedClanQuestsCount ? DailyQuestKind.Daily : DailyQuestKind.Alliance;
		}

		private void OnQuestStarted(DailyQuestKind kind)
		{
			using (var user = AppModel.ReadUser())
			{
				LoadQuests(user, kind, true);
			}
		}

		/// <summary>
		/// Enables the start button on every item of that kind's list without reloading it.
		/// </summary>
		private void OnQuestCompleted(DailyQuestKind kind)
		{
			var isQuestFulled = true;
			var collection = kind == DailyQuestKind.Daily ? PersonalItems : ClanItems;
			foreach (var item in collection)
			{
				item.SetStartButtonEnabled(isQuestFulled);
			}
		}

		private void OnRewardCollected(DailyQuestKind kind)
		{
			using (var user = AppModel.ReadUser())
			{
				LoadQuests(user, kind, true);
			}
		}

		private void OnEnterClan()
		{
			AppViewModel.Forms.Open(FormType.ClanForm, new ClanContext.State()
			{
				TabToOpen = ClanContext.Tab.Recommendations,
				NeedToGoBack = true
			});
		}
	}
}
