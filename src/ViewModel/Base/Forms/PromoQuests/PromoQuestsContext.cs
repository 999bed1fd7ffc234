/*
 * Builds the promotions form. Each refresh collects the user's promotion quests, sorts them and
 * makes one tab context per quest. It then reselects the tab shown before, or the first tab when
 * that quest is gone. A tab click calls LoadQuestContentById, which records _currentTabQuestId and
 * fills every detail property. OnActionButtonClick then acts on that same quest. The shared state
 * is _promotions (sorted quest id to quest and state), the tab list and the current id.
 */
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Quests;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Stats;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;

namespace Assets.ViewModel.Base.Forms.PromoQuests
{
	public class PromoQuestsContext : FormContext<PromoQuestsContext>
	{
		#region inner

		/// <summary>
		/// Pairs a quest's state with its definition; stored in _promotions under the state's
		/// QuestId.
		/// </summary>
		public class QuestDataContainer
		{
			public QuestState qState;
			public Quest quest;
		}

		#endregion

		#region fields

        public readonly Collection<PromoQuestTabItemContext> PromoTabItems = new Collection<PromoQuestTabItemContext>();
        public readonly Collection<PromoStepItemContext> Steps = new Collection<PromoStepItemContext>();
		public readonly BoolProperty PromoQuestsPresent = new BoolProperty();

		public readonly StringProperty QuestName = new StringProperty();
		public readonly StringProperty MainQuestIcon = new StringProperty();
		public readonly DoubleProperty Timer = new DoubleProperty();
		public readonly BoolProperty HasTimer = new BoolProperty();
		public readonly BoolProperty IsQuestInProgress = new BoolProperty();
		public readonly StringProperty QuestDescription = new StringProperty();

		public readonly BoolProperty RewardIsPresent = new BoolProperty();
		public readonly Collection<TrophyItemContext> Rewards = new Collection<TrophyItemContext>();
		
		public readonly BoolProperty IsMoneyDiscount = new BoolProperty();
		public readonly StringProperty DiscountOldValue = new StringProperty();
		public readonly StringProperty DiscountNewValue = new StringProperty();
		
		public readonly BoolProperty ShowActionButton = new BoolProperty();
	    public readonly IntProperty ActionButtonStateId = new IntProperty();
        public readonly StringProperty ActionButtonText = new StringProperty();
        
        public readonly BoolProperty ProgressBarShow = new BoolProperty();
        public readonly FloatProperty Progress = new FloatProperty();
		public readonly StringProperty ProgressString = new StringProperty();
        
        public readonly StringProperty GenericLimitText = new StringProperty();
        public readonly StringProperty GenericLimitValueText = new StringProperty();
        public readonly BoolProperty LimitShow = new BoolProperty();
		
        /// <summary>
        /// Set to the id of the last quest whose content was loaded, at the very end of
        /// LoadQuestContentById.
        /// </summary>
        public readonly IntProperty SelectedQuestId = new IntProperty(0);
        
        /// <summary>
        /// Reused list that each UpdateUi clears and refills, then hands to PromoTabItems. Every
        /// tab in it routes clicks to LoadQuestContentById.
        /// </summary>
        private List<PromoQuestTabItemContext> contextesForUiCollection = new List<PromoQuestTabItemContext>();
        
        /// <summary>
        /// Replaced by a sorted dictionary on every refresh; the tab order follows this
        /// dictionary's enumeration order.
        /// </summary>
        private Dictionary<int, QuestDataContainer> _promotions = new Dictionary<int, QuestDataContainer>();
        /// <summary>
        /// Starts at 0 and outlives refreshes, which is how the selected tab survives a rebuild.
        /// </summary>
        private int _currentTabQuestId;
		
		#endregion

		public PromoQuestsContext()
		{
		}

		#region private and protected methods

        /// <summary>
        /// Primary sort key by state, lower first. Every promotion's StateId must be one of these
        /// four keys, because OrderBy indexes the map directly. The gap at 2 matches the daily
        /// value in OrderMapDaily.
        /// </summary>
        private static readonly Dictionary<QuestStateId, int> OrderMap = new Dictionary<QuestStateId, int>
        {
            { QuestStateId.New, 0 },
            { QuestStateId.Completed, 1 },
            { QuestStateId.InProgress, 3 },
            { QuestStateId.Upcoming, 4 },
        };

        /// <summary>
        /// Secondary sort key: daily categories get 2 and every other category falls back to 3
        /// through the catch. As a result, within one state daily quests sort ahead of the rest.
        /// </summary>
        private static readonly Dictionary<QuestCategoryId, int> OrderMapDaily = new Dictionary<QuestCategoryId, int>
        {
            { QuestCategoryId.RunningDailyEvent, 2},
            { QuestCategoryId.DailyEvent, 2 },
        };

		protected override void Initialize(UserReadContext user)
		{
			base.Initialize(user);

			TitleText.SetLocalizedValue("forms-formPromotions-title");
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Quests.StatesChanged);
		}

		/// <summary>
		/// Only a Completed current quest triggers a rebuild, after which the normalized refresh is
		/// turned off; other states are ignored.
		/// </summary>
		protected override void RefreshOnNormalized(UserReadContext user)
		{
			var state = user.Quests.GetStateById(_currentTabQuestId);
			switch (state.StateId)
			{
				case QuestStateId.Completed: {
					UpdateUi(user);
					Subscriber.DisableOnNormalized();
					break;
				}
			}
		}

		protected override void Refresh(UserReadContext user)
		{
			UpdateUi(user);
		}

		private void UpdateUi(UserReadContext user)
		{
			var promotionQuests = user.Quests.GetPromotionQuests();

			//if new quests for promotions have not received yet - dont create tabs.
			if (promotionQuests.Count == 0)
			{
				PromoQuestsPresent.Set(false);
				// Clears the tabs so no stale tabs remain when the list comes back empty.
				PromoTabItems.Set(null);
				return;
			}

		    PromoQuestsPresent.Set(true);

			// Add throws on a duplicate QuestId, so each promotion state must have a distinct id.
			_promotions.Clear();
            foreach (var promoQuest in promotionQuests)
            {
                QuestDataContainer container = new QuestDataContainer();
                container.qState = promoQuest.Key;
                container.quest = promoQuest.Value;
                _promotions.Add(promoQuest.Key.QuestId, container);
            }

		    // Sort order is state, then the daily key, then time to deadline, then id. For
		    // example, A is New and daily with deadline 50, B is New and not daily with deadline
		    // 10, and C is InProgress. A gets keys (0, 2) and B gets (0, 3), so the order is A, B,
		    // C despite B's earlier deadline.
		    var ordered = _promotions
                .OrderBy(i => OrderMap[i.Value.qState.StateId])
                .ThenBy(i =>
                {
                    try
                    {
                        return OrderMapDaily[i.Value.quest.CategoryId];
                    }
                    catch (KeyNotFoundException)
                    {
                        return OrderMap[QuestStateId.InProgress];
                    }
                })
                .ThenBy(i => i.Value.qState.TimeToDeadLine)
                .ThenBy(i => i.Key)
                .ToDictionary(i => i.Key, i => i.Value);
		    _promotions = ordered;
            
            FillUiTabsContextesCollection();
            PromoTabItems.Set(contextesForUiCollection);
		    
		    if (PromoTabItems.Count == 0) return; 
		    
		    // A missing id, such as 0 on the first load or a quest that left the list, selects the
		    // first tab. Otherwise the matching tab is clicked again so its details reload from
		    // the new data.
		    if (!_promotions.ContainsKey(_currentTabQuestId))
		    {
		        PromoTabItems[0].OnItemClick();
		    }
		    else
		    {
        	    foreach(var tabItem in PromoTabItems)
        	    {
        	        if (tabItem.GetQuestId() == _currentTabQuestId)
        	        {
        	            tabItem.OnItemClick();
        	        }
        	    }
		    }
		}

        private void FillUiTabsContextesCollection()
        {
            contextesForUiCollection.Clear();
            
            foreach (var questKvp  in _promotions)
            {
                // Fresh tab contexts are made on every rebuild, each with its own click handler.
                var tabItem = new PromoQuestTabItemContext();
                tabItem.SetData(questKvp.Key, questKvp.Value.quest.IconUrl);
                tabItem.OnItemClicked += LoadQuestContentById;
                contextesForUiCollection.Add(tabItem);
            }
        }

        private void LoadQuestContentById(int questId)
        {
            // Recorded before anything else, so reselection in UpdateUi and OnActionButtonClick
            // both use this quest.
            _currentTabQuestId = questId;
        	foreach(var tabItem in contextesForUiCollection)
        	{
        	    tabItem.SetActive(tabItem.GetQuestId() == questId);
        	}
        	
            var questContainer = _promotions[questId];
            MainQuestIcon.Set(questContainer.quest.PictureUrl);
		    QuestName.Set(questContainer.quest.Name);
            double? current = null;
            double? requred = null;
            var progressBarShow = false;
		    // The quest is marked read inside an edit scope every time its tab is loaded.
		    using (var user = AppModel.EditUserOrUseCurrent())
		    {
		        user.Quests.MarkAsRead(questContainer.qState.QuestId);
		    }
		    // Only the first completion feeds the progress bar and the limit value.
		    if (questContainer.qState.Completions != null && questContainer.qState.Completions.Count > 0)
		        questContainer.qState.Completions[0].GetAlreadyCollectedAndRequiredCount(out current, out requred, out progressBarShow);
            ProgressBarShow.Set(progressBarShow);
            // Progress is collected divided by required; for example 3 and 4 give 0.75 and "3/4".
            // When the bar is hidden, Progress and ProgressString keep their previous values.
            if (ProgressBarShow.Value && current.HasValue && requred.HasValue)
            {
                Progress.Set((float)(current.Value / requred.Value));
                ProgressString.Set(string.Format("{0}/{1}",(int)current.Value,(int)requred.Value));
            }

		    long? genericLimit = null;
		    if (questContainer.qState.Completions != null && questContainer.qState.Completions.Count > 0)
                genericLimit = questContainer.qState.Completions[0].GetVisibleParam();

			if (questContainer.qState.StateId == QuestStateId.InProgress)
			{
				if (genericLimit.HasValue && genericLimit.Value > 0)
				{
					// The limit is shown only when both texts exist. "{0}" in the value text is
					// replaced by the invariant number, so 5 turns "{0} left" into "5 left".
					LimitShow.Set(questContainer.quest.GenericLimitText != null 
						&& questContainer.quest.GenericLimitValueText != null);
                    
					if (LimitShow.Value) 
					{
                        // A trailing space is appended after the label text, which is converted to
                        // string.
                        GenericLimitText.Set((string)questContainer.quest.GenericLimitText + " ");
                        GenericLimitValueText.Set(questContainer.quest.GenericLimitValueText.Value
                            .Replace("{0}", genericLimit.Value.ToString(CultureInfo.InvariantCulture)));
					}
				}
				else
				{
					LimitShow.Set(false);
				}

				// The description is IntroText when upcoming, OutroText when completed, and
				// otherwise Text, falling back to IntroText when Text is null.
				if (questContainer.qState.IsUpcoming)
				{
					QuestDescription.Set(questContainer.quest.IntroText);
				}
				else if (questContainer.qState.IsCompleted)
				{
					QuestDescription.Set(questContainer.quest.OutroText);
				}
				else
				{
					QuestDescription.Set(questContainer.quest.Text ?? questContainer.quest.IntroText);
				}

				IsQuestInProgress.Set(true);

				// Turns on the normalized refresh, so RefreshOnNormalized can rebuild the form
				// once this quest becomes Completed.
				Subscriber.EnableOnNormalized();
                

				// With no text steps, Steps is set to an empty list, which clears steps left from
				// the previous quest.
				var steps = new List<PromoStepItemContext>();
				if (questContainer.quest.TextSteps != null && questContainer.quest.TextSteps.Length != 0)
				{
                    foreach (var stepStr in questContainer.quest.TextSteps)
                    {
						PromoStepItemContext step = new PromoStepItemContext();
						step.SetText(stepStr);
						steps.Add(step);
					}
				}
				Steps.Set(steps);

				using (var user = AppModel.ReadUser())
				{
					// The button shows when the quest has a client action or NeedGotoButton says
					// so.
					var notComplited = QuestsHelper.NeedGotoButton(user, questContainer.qState);
					var haveClientAction = questContainer.quest.ClientAction != null;
					ShowActionButton.Set(haveClientAction || notComplited);
				}

			    var button_isBank = questContainer.quest.ClientAction != null && questContainer.quest.ClientAction.Type == ClientActionType.OpenBank;
                // State id 2 marks an open-bank client action, and 0 any other in-progress quest;
                // the other branch uses 1.
                ActionButtonStateId.Set(button_isBank ? 2 : 0);
				ActionButtonText.SetLocalizedValue("forms-formQuest_QuestWizard_start_quest");
			}
			else
			{
			    // Every state other than InProgress comes here, and gets the outro text and the
			    // take-prize button with state id 1.
			    if (genericLimit.HasValue && genericLimit.Value > 0)
			    {
			        LimitShow.Set(questContainer.quest.GenericLimitText != null 
                        && questContainer.quest.GenericLimitValueText != null);
                    
			        if (LimitShow.Value) 
			        {
                        GenericLimitText.Set((string)questContainer.quest.GenericLimitText + " ");
                        GenericLimitValueText.Set(questContainer.quest.GenericLimitValueText.Value
                            .Replace("{0}", genericLimit.Value.ToString(CultureInfo.InvariantCulture)));
			        }
			    }
			    else
			    {
			        LimitShow.Set(false);
			    }
                
			    QuestDescription.Set(questContainer.quest.OutroText);
				IsQuestInProgress.Set(false);
				ShowActionButton.Set(true);
                ActionButtonStateId.Set(1);
				ActionButtonText.SetLocalizedValue("forms-formQuest_QuestWizard_take_prize");
			}

			// A deposit discount hides the rewards even when trophies exist. When rewards are
			// hidden, the Rewards collection keeps its earlier items.
			var discountIsPresent = questContainer.qState.DepositDiscount != null;
		    var rewards = new List<TrophyItemContext>();
		    using (var user = AppModel.ReadUser())
		    {
		        rewards = user.Quests.GetTrophies(questContainer.quest, questContainer.qState).ToList();
		    }
			
			if (!discountIsPresent && rewards.Count > 0)
			{
				RewardIsPresent.Set(true);
				Rewards.Set(rewards);
			}
			else
			{
				RewardIsPresent.Set(false);
			}

			if (discountIsPresent)
			{
				var discount = questContainer.qState.DepositDiscount;
				// The product is matched by id ignoring case and the bundle by bundle id; the
				// bundle may be null. Without a product, the discount fields and IsMoneyDiscount
				// keep their earlier values.
				var product = AppModel.Payments.Products.FirstOrDefault(
				        p => string.Compare(p.ProductId, discount.ProductId, StringComparison.OrdinalIgnoreCase) == 0);
                var bundle = AppModel.Payments.Products.FirstOrDefault(p => p.PaymentBundleId == discount.PaymentBundleId);
			    if (product != null)
			    {
				    IsMoneyDiscount.Set(discount.KindId == DiscountKindId.MoneyDiscount);
				    DiscountOldValue.Set(discount.GetOldPrice(product, bundle));

                    // When the product's price text is empty, it falls back to the amount with "
                    // USD", for example "4.99 USD".
                    DiscountNewValue.Set(!String.IsNullOrEmpty(product.Price) ? product.Price : string.Format("{0} USD", product.Amount));
			    }
			}
			else
			{
				IsMoneyDiscount.Set(false);
			}

            // Seconds left until the deadline by server time. A deadline 90 seconds ahead gives 90
            // and shows the timer; no deadline gives 0 and hides it. A past deadline gives a
            // negative value, which still counts as having a timer.
            var questTimeDeadline = (questContainer.qState.TimeDeadline ?? default(DateTime)) - AppModel.ServerTime.UtcNow;
			var totalSeconds = questContainer.qState.TimeDeadline.HasValue
				? (questTimeDeadline).TotalSeconds
				: 0;
			Timer.Set(totalSeconds);
			HasTimer.Set(Math.Abs(totalSeconds) > 0.0001);

			SelectedQuestId.Set(questId);
        }

		/// <summary>
		/// Acts on the current tab: a completed quest is closed for its reward, one with a client
		/// action runs it, and any other quest opens through QuestsHelper.GotoQuest.
		/// </summary>
		public void OnActionButtonClick()
		{
		    QuestDataContainer tab = null;
		    // Does nothing when the current id has no loaded promotion, such as 0 before any tab
		    // was loaded.
		    var success = _promotions.TryGetValue(_currentTabQuestId, out tab);
			if (!success || tab == null || tab.qState == null)
                return;

			if (tab.qState.StateId == QuestStateId.Completed)
			{
				// The state's bonuses win over the quest's. The reward notification is pushed only
				// when CloseQuestCmd reports success.
				var bonuses = tab.qState.Bonuses ?? tab.quest.Bonuses;
				var trophiesStr = bonuses != null ? bonuses.GetEarnedTrophiesStr() : string.Empty;

				new CloseQuestCmd(tab.qState, null)
                .IfOk(delegate(IGameCmd cmd)
				{
				    AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("notification-reward", trophiesStr), NotificationGroupId.ItemsUse);
				}).Execute();
			}
			else if (tab.quest.ClientAction != null)
			{
				NavigationHelper.PerformClientAction(tab.quest.ClientAction);
			}
			else
			{
				QuestsHelper.GotoQuest(tab.qState);
			}
        }
		#endregion
	}
}
