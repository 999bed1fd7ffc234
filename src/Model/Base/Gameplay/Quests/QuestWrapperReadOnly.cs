/*
 * Answers read-only questions about one user's quests by pairing each opened quest state, keyed by
 * quest id in QuestData.OpenedStateById, with its quest definition in the Quests dictionary. Most
 * queries walk OpenedStates, look up each state's definition through the indexer, filter by
 * category, group, state or deadline, and then sort, mostly by quest weight or deadline. On top of
 * that it builds bank discount data and aggressive-offer priorities, trophy lists, and localized
 * titles, descriptions and icons. The constructor must run first: for non-resident users it turns
 * the opened-state list into the dictionary that every query reads. Quests starts empty here, and
 * the indexer returns null for ids it does not hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Stats;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Controls;

namespace Assets.Model.Base.Gameplay.Quests
{
    public abstract class QuestWrapperReadOnly
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Prototype ids that GetRecommendedQuest never picks, checked against each opened state's
        /// PrototypeId.
        /// </summary>
        private static readonly int[] NotRecommendedPrototypes = new int[0];
        /// <summary>
        /// Offset between the two prototype ids GetDailyEventQuest tries. Given eventPttId 5 it
        /// tries 5 and then 10005; given runningEventPttId 10005 it tries 10005 and then 5.
        /// </summary>
        public const int DailyEventShift = 10000;

        /// <summary>
        /// Public events that subscribers attach to; nothing in this class raises them.
        /// </summary>
        public UserEvent StatesChanged = new UserEvent("QuestWrapper.QuestStatesChanged");
        public UserEvent DailyQuestsChanged = new UserEvent("QuestWrapper.DailyQuestsChanged");
        public UserEvent<QuestState> QuestStateChanged = new UserEvent<QuestState>("QuestWrapper.QuestStateChanged");
        public UserEvent<int> TriggerArrived = new UserEvent<int>("QuestWrapper.TriggerArrived");

        /// <summary>
        /// Updatable copy of the user's quest data. After construction, its OpenedStateById
        /// dictionary is the store that every opened-state query reads.
        /// </summary>
        protected UserQuestData QuestData;
        /// <summary>
        /// Quest definitions keyed by quest id. Loops over OpenedStates that dereference
        /// this[state.QuestId] expect every opened state to have an entry here.
        /// </summary>
        protected Dictionary<int, Quest> Quests;
        /// <summary>
        /// Quest ids that GetKnownQuestsIds reports as known even when they have no opened state.
        /// </summary>
        protected List<int> RemovedStates = new List<int>();
        /// <summary>
        /// Quest ids waiting to be handed out by GetMarkedAsReadQuestIds, which also clears them
        /// and resets ReadQuestIdsAreDirty.
        /// </summary>
        protected List<int> QuestIdsMarkedAsRead = new List<int>();
        protected bool ReadQuestIdsAreDirty;
        protected UserWrapper User;

        protected QuestWrapperReadOnly(User user, UserWrapper wrapper)
        {
            Quests = new Dictionary<int, Quest>();
            ClientStates = new List<QuestState>();
            StatesWithDeadline = new List<QuestState>();

            // MustBeUpdatable is applied before anything is assigned, because the constructor
            // below writes both OpenedStateById and OpenedStates on this object.
            QuestData = user.GameData.QuestData.MustBeUpdatable();
            User = wrapper;
            // Resident wrappers return here, so the list-to-dictionary conversion below is skipped
            // and OpenedStateById keeps whatever the quest data already held.
            if (wrapper.IsResident)
            {
                return;
            }

            // ToDictionary throws ArgumentException if two opened states share a QuestId and
            // ArgumentNullException if the list is null, so every state's QuestId must be unique.
            QuestData.OpenedStateById = QuestData.OpenedStates.ToDictionary(s => s.QuestId);
            // The list is cleared so the dictionary is the only copy of the opened states. The
            // OpenedStates property below reads the dictionary values, not this list.
            QuestData.OpenedStates = null;
        }

        /// <summary>
        /// Both lists start empty in the constructor; this class only exposes them.
        /// </summary>
        public List<QuestState> ClientStates { get; protected set; }
        public List<QuestState> StatesWithDeadline { get; protected set; }
        /// <summary>
        /// Yields the dictionary's values, so the order is dictionary enumeration order. The
        /// sorting methods below impose their own order.
        /// </summary>
        public IEnumerable<QuestState> OpenedStates { get { return QuestData.OpenedStateById.Values; } }
        public UserQuestDataDaily DailyQuestData { get { return QuestData.DailyData; } }
        public UserQuestDataDiscount DiscountData { get { return QuestData.DiscountData; } }

        /// <summary>
        /// Returns an empty sequence when either the fluent data or its id list is null. AsReadOnly
        /// wraps the list, so callers cannot change it through this property.
        /// </summary>
        public IEnumerable<int> CompletedFluentQuests
        {
            get
            {
                if (QuestData.FluentData == null)
                {
                    return Enumerable.Empty<int>();
                }

                return QuestData.FluentData.CompletedQuestIds == null
                    ? Enumerable.Empty<int>()
                    : QuestData.FluentData.CompletedQuestIds.AsReadOnly();
            }
        }

        public bool HasOpenState(int questId)
        {
            return QuestData.OpenedStateById.ContainsKey(questId);
        }

        public bool IsWizardCompleted(WizardKindId kindId)
        {
            if (QuestData.WizardData == null || QuestData.WizardData.CompletedWizards == null)
            {
                return false;
            }

            // CompletedWizards stores plain ints, so the enum is cast before the lookup.
            return QuestData.WizardData.CompletedWizards.Contains((int) kindId);
        }

        /// <summary>
        /// TryGetValue leaves quest null on a miss, so an unknown id yields null rather than
        /// throwing. The methods that check for a null quest depend on this.
        /// </summary>
        public Quest this[int questId]
        {
            get
            {
                Quest quest;
                Quests.TryGetValue(questId, out quest);
                return quest;
            }
        }

        /// <summary>
        /// Linear scan over the opened states that returns the first state with this prototype id,
        /// or null. GetDailyEventQuest relies on the null to fall back to its second id.
        /// </summary>
        public QuestState GetStateByPrototype(int id)
        {
            return OpenedStates.FirstOrDefault(q => q.PrototypeId == id);
        }

        public QuestState GetStateById(int id)
        {
            QuestState state;
            QuestData.OpenedStateById.TryGetValue(id, out state);
            return state;
        }

        /// <summary>
        /// Searches quest definitions, not opened states, so it can find a quest the user has no
        /// state for.
        /// </summary>
        public Quest GetByPrototype(int prototypeId)
        {
            return Quests.Values.FirstOrDefault(q => q.PrototypeId == prototypeId);
        }

        public Quest GetByPrototype(QuestPrototypeId prototypeId)
        {
            return GetByPrototype((int)prototypeId);
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, an id qualifies when it has an opened state
        /// with no Rev, or when it is in RemovedStates. For example, id 4 whose state has Rev 2 is
        /// excluded unless 4 was removed.
        /// </summary>
        public List<int> GetKnownQuestsIds()
        {
            return Quests.Keys
                .Where(q => QuestData.OpenedStateById.ContainsKey(q) && !QuestData.OpenedStateById[q].Rev.HasValue ||
                            RemovedStates.Contains(q))
                .ToList();
        }

        /// <summary>
        /// The counterpart to GetKnownQuestsIds: defined quests whose opened state carries a Rev,
        /// mapped to that Rev value.
        /// </summary>
        public Dictionary<int, int> GetKnownQuestsRevById()
        {
            return Quests.Keys.Where(
                    id => QuestData.OpenedStateById.ContainsKey(id) && QuestData.OpenedStateById[id].Rev.HasValue)
                .ToDictionary(id => id, id => QuestData.OpenedStateById[id].Rev.Value);
        }

        /// <summary>
        /// Uses the chosen ids only when there is exactly one id per selectable slot and every slot
        /// holds at least one bonus with a chosen id. Otherwise it falls back to the state's own
        /// bonuses, then to the quest's. For example, with two slots, [3, 7] is accepted when slot
        /// one holds 3 and slot two holds 7, while [3] falls back.
        /// </summary>
        public QuestBonuses GetBonuses(Quest quest, QuestState state, List<int> selectableBonusesIds = null)
        {
            var selectableBonuses = quest.SelectableBonuses;
            var areNeededBonusesSelected = selectableBonusesIds != null && selectableBonuses != null &&
                                           selectableBonusesIds.Count == quest.SelectableBonuses.Count &&
                                           selectableBonuses.All(
                                               slot => slot.Bonuses.Any(item => selectableBonusesIds.Contains(item.BonusesId)));

            var selectedBonuses = areNeededBonusesSelected
                ? GetSelectedBonuses(quest, selectableBonusesIds)
                : state.Bonuses ?? quest.Bonuses;

            return selectedBonuses;
        }

        /// <summary>
        /// The check is looser than in GetBonuses: any non-null id list is passed to
        /// GetSelectedBonuses. The result can therefore be null when a slot matches no chosen id or
        /// matches more than one.
        /// </summary>
        public QuestBonuses GetEarnedBonuses(Quest quest, QuestState state, List<int> selectableBonusesIds = null)
        {
            var selectableBonuses = quest.SelectableBonuses;
            var areNeededBonusesSelected = selectableBonusesIds != null && selectableBonuses != null;

            var selectedBonuses = areNeededBonusesSelected
                ? GetSelectedBonuses(quest, selectableBonusesIds)
                : state.Bonuses ?? quest.Bonuses;

            return selectedBonuses;
        }

        /// <summary>
        /// Picks exactly one bonus set per selectable slot and merges them all into one result,
        /// starting from an empty QuestBonuses. A null quest or no slots gives an empty result,
        /// while a failed selection gives null.
        /// </summary>
        private QuestBonuses GetSelectedBonuses(Quest quest, List<int> selectableBonusesIds)
        {
            var result = new QuestBonuses();
            if (quest == null || quest.SelectableBonuses == null)
            {
                return result;
            }

            var preSelectedBonuses = quest.SelectableBonuses;
            List<QuestBonuses> selectedBonuses;

            try
            {
                // Single throws when a slot has no matching bonus or more than one. For example, a
                // slot holding ids 3 and 4 with the list [3, 4] fails, and the catch below turns
                // that into a logged error and a null result.
                selectedBonuses =
                    preSelectedBonuses.Select(
                            slot => slot.Bonuses.Single(item => selectableBonusesIds.Contains(item.BonusesId)))
                        .ToList();
            }
            catch (Exception ex)
            {
                Log.Error("Error during selectable bonuses processing", ex);
                return null;
            }

            foreach (QuestBonuses bonuses in selectedBonuses)
            {
                // Merge returns the combined value, so the result is reassigned on each pass.
                result = result.Merge(bonuses);
            }

            return result;
        }

        public Dictionary<QuestState, Quest> GetPromotionQuests()
        {
            return GetQuestsByGroup(QuestGroup.Promotion);
        }

        public List<QuestState> GetSortedPromotionQuests()
        {
            var promotionQuests = new List<QuestState>();
            foreach (var state in OpenedStates)
            {
                // Dereferenced without a null check, so an opened state with no definition in
                // Quests throws here. The same holds for the other loops over OpenedStates below.
                var quest = this[state.QuestId];
                if (quest.Group == QuestGroup.Promotion)
                {
                    promotionQuests.Add(state);
                }
            }

            // Orders by deadline when both deadlines exist, sooner first. Every other pair
            // compares as equal, so states without a deadline keep no fixed position, and
            // List.Sort is not stable.
            promotionQuests.Sort((a, b) =>
                {
                    if (a.TimeDeadline.HasValue && b.TimeDeadline.HasValue &&
                        a.TimeDeadline.Value < b.TimeDeadline.Value)
                    {
                        return -1;
                    }
                    if (a.TimeDeadline.HasValue && b.TimeDeadline.HasValue &&
                        a.TimeDeadline.Value > b.TimeDeadline.Value)
                    {
                        return 1;
                    }
                    return 0;
                });

            return promotionQuests;
        }

        public Dictionary<QuestState, Quest> GetGlobalMissions()
        {
            return GetQuestsByGroup(QuestGroup.GlobalMission);
        }

        public List<QuestState> GetSortedGlobalMissions()
        {
            var globalMissionQuests = new List<QuestState>();
            foreach (var state in OpenedStates)
            {
                var quest = this[state.QuestId];
                if (quest.Group == QuestGroup.GlobalMission)
                {
                    globalMissionQuests.Add(state);
                }
            }

            // Upcoming missions are ranked by time until they start, and running ones by time
            // until their deadline. Ties are left as List.Sort places them.
            globalMissionQuests.Sort((a, b) =>
                {
                    // Compares different clocks per state. For example, an upcoming mission
                    // starting in 100 sorts after a running one whose deadline is 50 away.
                    double timeA = a.IsUpcoming ? a.TimeToStart : a.TimeToDeadLine;
                    double timeB = b.IsUpcoming ? b.TimeToStart : b.TimeToDeadLine;
                    if (timeA < timeB)
                    {
                        return -1;
                    }
                    if (timeA > timeB)
                    {
                        return 1;
                    }
                    return 0;
                });

            return globalMissionQuests;
        }

        public Dictionary<QuestState, Quest> GetQuestsByGroup(QuestGroup group)
        {
            // Keyed by state object, so each opened state can appear at most once.
            var stateToQuest = new Dictionary<QuestState, Quest>();

            foreach (var state in OpenedStates)
            {
                var quest = this[state.QuestId];
                if (quest.Group == group)
                {
                    stateToQuest.Add(state, quest);
                }
            }

            return stateToQuest;
        }

        public List<QuestState> GetFirstDepositStates()
        {
            var firstDepositStates = new List<QuestState>();
            foreach (var state in OpenedStates)
            {
                var quest = this[state.QuestId];
                if (quest.CategoryId != QuestCategoryId.FirstDeposit)
                {
                    continue;
                }

                firstDepositStates.Add(state);
            }

            // Same comparator as the promotion sort: only pairs that both have a deadline are
            // ordered, earliest first, and every other pair compares as equal.
            firstDepositStates.Sort((a, b) =>
                {
                    if (a.TimeDeadline.HasValue && b.TimeDeadline.HasValue &&
                        a.TimeDeadline.Value < b.TimeDeadline.Value)
                    {
                        return -1;
                    }
                    if (a.TimeDeadline.HasValue && b.TimeDeadline.HasValue &&
                        a.TimeDeadline.Value > b.TimeDeadline.Value)
                    {
                        return 1;
                    }
                    return 0;
                });

            return firstDepositStates;
        }

        /// <summary>
        /// Returns null for any quest that is not a bank discount, and GetDepositDiscountQuests
        /// drops those nulls. Values stored on the state override the quest defaults for the
        /// discount and the bonuses. The percent comes from the state's DepositDiscount whenever
        /// that is present.
        /// </summary>
        private DiscountQuestData TryCreateDiscountFromState(QuestState state)
        {
            var quest = this[state.QuestId];
            if (quest.CategoryId != QuestCategoryId.BankDiscount)
            {
                return null;
            }

            var discountData = new DiscountQuestData
                               {
                                   QuestId = state.QuestId,
                                   DepositDiscount = state.DepositDiscount ?? quest.DepositDiscount,
                                   Bonuses = state.Bonuses ?? quest.Bonuses,
                                   TimeDeadline = state.TimeDeadline,
                                   DiscountIcon = quest.DiscountIcon,
                                   DiscountBigIcon = quest.DiscountBigIcon,
                                   Icon2 = quest.IconUrl2,
                                   ExpandedViewAvailable = quest.ExpandedViewAvailable,
                                   DiscountBonusPercents = state.DepositDiscount != null
                                       ? state.DepositDiscount.DiscountPercent
                                       : quest.DiscountBonusPercents,
                                   Name = quest.Name,
                                   Text = quest.Text,
                                   Weight = quest.Weight
                               };

            return discountData;
        }

        public DiscountQuestData GetDepositDiscountQuest(int searchingQuestId)
        {
            // Returns the result for the first state with this quest id. That result is still null
            // when the quest is not a bank discount.
            foreach (var state in OpenedStates)
            {
                if (state.QuestId != searchingQuestId)
                {
                    continue;
                }

                return TryCreateDiscountFromState(state);
            }

            return null;
        }

        public List<DiscountQuestData> GetDepositDiscountQuests()
        {
            return OpenedStates.Select(state => TryCreateDiscountFromState(state)).Where(newItem => newItem != null).ToList();
        }

        /// <summary>
        /// Finds the offer's position in the weight-sorted aggressive-offer list and maps it to a
        /// priority. Null means the quest is not among those offers.
        /// </summary>
        public AggresiveOfferPriority? GetAggressiveOfferPriority(DiscountQuestData data)
        {
            var sortedItems = GetSortedAggressiveOffers();

            var index = -1;
            for (var i = 0; i < sortedItems.Count; i++)
            {
                var discountData = sortedItems[i];
                if (discountData.QuestId == data.QuestId)
                {
                    index = i;
                    break;
                }
            }

            if (index < 0)
            {
                return null;
            }

            return GetPriority(index, sortedItems.Count);
        }

        /// <summary>
        /// Rebuilt from every opened bank-discount quest on each call, so the priorities follow the
        /// current opened states.
        /// </summary>
        private List<DiscountQuestData> GetSortedAggressiveOffers()
        {
            var discounts = GetDepositDiscountQuests();
            var result = new List<DiscountQuestData>();

            for (int i = 0; i < discounts.Count; i++)
            {
                var data = discounts[i];
                // Keeps only first-deposit-styled item discounts. Discounts without a
                // DepositDiscount are skipped.
                if (data == null || data.DepositDiscount == null ||
                    data.DepositDiscount.GraphicsId != DiscountGraphicsId.FirstDeposit ||
                    data.DepositDiscount.KindId != DiscountKindId.ItemsDiscount)
                {
                    continue;
                }

                result.Add(data);
            }

            SortDiscounts(result);

            return result;
        }

        /// <summary>
        /// Two ascending sorts, first by the quest's own Weight and then by the IAP product's
        /// Weight, where a product that is not found counts as 0. The second sort decides the final
        /// order. List.Sort is not stable, so items with equal product weight need not keep the
        /// order from the first sort. Every item must have a non-null DepositDiscount, because its
        /// ProductId is read.
        /// </summary>
        public static void SortDiscounts(List<DiscountQuestData> discounts)
        {
            if (discounts == null)
            {
                return;
            }

            discounts.Sort((leftData, rightData) => leftData.Weight - rightData.Weight);
            discounts.Sort((leftData, rightData) =>
                           {
                               IapProduct leftProduct = AppModel.Payments.FindIapProduct(leftData.DepositDiscount.ProductId);
                               IapProduct rightProduct = AppModel.Payments.FindIapProduct(rightData.DepositDiscount.ProductId);
                               int leftWeight = leftProduct != null ? leftProduct.Weight : 0;
                               int rightWeight = rightProduct != null ? rightProduct.Weight : 0;
                               return leftWeight - rightWeight;
                           });
        }

        /// <summary>
        /// Counts positions from the end of the ascending list. With four offers, index 3 gives
        /// High, index 2 gives Medium, and indexes 1 and 0 give Regular.
        /// </summary>
        private static AggresiveOfferPriority GetPriority(int index, int count)
        {
            switch (count - index - 1)
            {
                case 0:
                    return AggresiveOfferPriority.High;
                case 1:
                    return AggresiveOfferPriority.Medium;
                default:
                    return AggresiveOfferPriority.Regular;
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, each logging why: discount quest,
        /// deposit discount, product, items-discount kind, then the quest definition. True means
        /// every check passed.
        /// </summary>
        public bool IsValidBankItemPackageQuest(int questId)
        {
            var discount = GetDepositDiscountQuest(questId);
            if (discount == null)
            {
                Log.ErrorFormat("Couldn't get deposit discount quest with id {0}.", questId);
                return false;
            }

            var deposit = discount.DepositDiscount;
            if (deposit == null)
            {
                Log.ErrorFormat("DiscountQuestData doesn'n have DepositDiscount entity in it. Quest id: {0}.", questId);
                return false;
            }

            // This lookup goes through PurchaseHelper, while SortDiscounts finds products through
            // AppModel.Payments.
            var product = PurchaseHelper.FindProduct(deposit.ProductId);
            if (product == null)
            {
                Log.ErrorFormat("Couldn't find IapProduct with ProductId = {0}.", deposit.ProductId);
                return false;
            }

            if (deposit.KindId != DiscountKindId.ItemsDiscount)
            {
                Log.ErrorFormat("Discount KindId != ItemsDiscount. Quest id: {0}.", questId);
                return false;
            }

            var quest = this[questId];
            if (quest == null)
            {
                Log.ErrorFormat("No quest with id {0} were found.", questId);
                return false;
            }

            return true;
        }

        public QuestState GetFirstDepositState()
        {
            // The first item of the deadline sort, so a state with the earliest deadline is
            // preferred. When deadlines are missing, which state comes first is not fixed.
            var firstDepositStates = GetFirstDepositStates();
            return firstDepositStates.FirstOrDefault();
        }

        public QuestState GetCurrentLevelUpQuest()
        {
            // Picks the first opened state that is not completed and has a raid-location
            // completion with both StepId and StoryId null. "First" follows dictionary order, so
            // with several matches the choice is not ranked.
            return OpenedStates.FirstOrDefault(state => state.Completions != null && state.Completions.FirstOrDefault(completion =>
                    completion.RaidLocation != null && completion.RaidLocation.StepId == null && completion.RaidLocation.StoryId == null) != null && state.StateId != QuestStateId.Completed);
        }

        public IEnumerable<TrophyItemContext> GetTrophies(Quest quest, QuestState state)
        {
            var result = new List<TrophyItemContext>();

            // Unlike GetBonuses, an empty state bonus set also falls back to the quest's bonuses,
            // not only a null one.
            var bonuses = state.Bonuses;
            if (bonuses == null || bonuses.IsEmpty())
            {
                bonuses = quest.Bonuses;
            }

            if (bonuses == null)
            {
                return result;
            }

            if (bonuses.Experience > 0)
            {
                result.Add(new TrophyItemContext().SetPointsItem(TrophyHelper.Types.Experience, bonuses.Experience));
            }

            if (bonuses.Troops != null)
            {
                result.AddRange(bonuses.Troops.CountByType.Select(
                    troop => new TrophyItemContext().SetTroopItem((TroopsTypeId) troop.Key, troop.Value)));
            }

            if (bonuses.Resources != null)
            {
                var resources = bonuses.Resources;

                // Amounts at or below 0.0001 count as none. GoldMoney gets its own crystal item.
                if (resources.GoldMoney > 0.0001)
                {
                    result.Add(new TrophyItemContext().SetCrystalItem(resources.GoldMoney));
                }

                // Uranium, titanite and money share one resource item. For example, GoldMoney 5
                // and Money 50 give a crystal item of 5 and a resource item holding only the 50
                // money.
                if (resources.Uranium > 0.0001 || resources.Titanite > 0.0001 || resources.Money > 0.0001)
                {
                    // Works on a clone, so zeroing GoldMoney here does not change the bonuses
                    // owned by the state or quest, and the gold is not shown twice.
                    var otherResources = resources.Clone();
                    otherResources.GoldMoney = 0;
                    result.Add(new TrophyItemContext().SetResourceItem(otherResources));
                }
            }

            if (bonuses.Items != null)
            {
                result.AddRange(ItemsHelper.GetItemsTrophies(bonuses));
            }

            return result;
        }

        public string GetGlobalEventMessageFormat(QuestState state, string globalEventNotificationKey)
        {
            // Unlike this[...], the dictionary indexer throws KeyNotFoundException for a QuestId
            // with no definition.
            Quest quest = Quests[state.QuestId];

            if (quest == null || quest.EventTextByKey == null)
            {
                return string.Empty;
            }

            // The order matters: a quest with no event texts returns empty even if it has no
            // deadline, and only after that does a missing deadline select the outro text.
            if (!state.TimeDeadline.HasValue)
            {
                return quest.OutroText;
            }

            var messageFormatByKey = quest.EventTextByKey.Find(
                eventTextPair => eventTextPair.Key == globalEventNotificationKey);

            if (messageFormatByKey == null)
            {
                return string.Empty;
            }

            return messageFormatByKey.Text.Value;
        }

        /// <summary>
        /// Returns null when nothing was marked since the last call. Otherwise it returns the
        /// pending ids once, then clears the list and the flag, so each id is handed out a single
        /// time.
        /// </summary>
        public int[] GetMarkedAsReadQuestIds()
        {
            if (!ReadQuestIdsAreDirty)
            {
                return null;
            }

            ReadQuestIdsAreDirty = false;
            var returnedArray = QuestIdsMarkedAsRead.ToArray();
            QuestIdsMarkedAsRead.Clear();
            return returnedArray;
        }

        public TimeSpan? LeftTimeToDeadLine(QuestState questState)
        {
            if (!questState.TimeDeadline.HasValue)
            {
                return null;
            }

            // Measured against server time, so the span turns negative once the deadline has
            // passed. Null means the state has no deadline.
            return questState.TimeDeadline.Value - AppModel.ServerTime.UtcNow;
        }

        /// <summary>
        /// IsCompleted and IsFailed both require StateId Completed and then split on whether the
        /// completions count as done. A state in any other StateId is neither completed nor failed.
        /// </summary>
        public bool IsCompleted(QuestState state)
        {
            if (state.StateId != QuestStateId.Completed)
            {
                return false;
            }

            return IsCompletionsCompleted(state);
        }

        public bool IsFailed(QuestState state)
        {
            if (state.StateId != QuestStateId.Completed)
            {
                return false;
            }

            return !IsCompletionsCompleted(state);
        }

        public bool IsOpened(int questId)
        {
            foreach (var state in OpenedStates)
            {
                if (state.QuestId == questId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// PvP quests always count as done. Quests in the Features category with a by-building
        /// completion need at least one completed completion. Any other quest needs every
        /// completion completed or marked daily, and null completions count as done. For example, a
        /// non-Features quest with completions [Completed, InProgress, non-daily] is not done. The
        /// definition is dereferenced, so it must exist.
        /// </summary>
        private bool IsCompletionsCompleted(QuestState state)
        {
            var quest = this[state.QuestId];

            var isDailyByBuilding = state.Completions != null && state.Completions.Exists(c => c.ByBuilding != null);

            if (quest.CategoryId == QuestCategoryId.PvP)
            {
                return true;
            }

            if (!isDailyByBuilding || quest.CategoryId != QuestCategoryId.Features)
            {
                foreach (var completion in state.Completions ?? Enumerable.Empty<QuestCompletion>())
                {
                    if (completion.StateId != QuestCompletionStateId.Completed && completion.Daily == null)
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Reaching the end of this loop returns false, so this branch returns true only
                // when some completion is completed.
                foreach(var completion in state.Completions)
                {
                    if (completion.StateId == QuestCompletionStateId.Completed)
                    {
                        return true;
                    }
                }
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// This method and the daily checks below return false when the state's quest has no
        /// definition.
        /// </summary>
        public bool IsGlobalMissionState(QuestState state)
        {
            var quest = this[state.QuestId];
            if (quest == null)
            {
                return false;
            }

            return quest.CategoryId == QuestCategoryId.GlobalMission;
        }

        public bool IsDailyState(QuestState state)
        {
            var quest = this[state.QuestId];
            if (quest == null)
            {
                return false;
            }

            return quest.CategoryId == QuestCategoryId.Daily;
        }

        /// <summary>
        /// Requires the Daily category and a DailyQuestKind that is present and equal to the kind
        /// tested. A daily quest with no kind matches none of the three kind checks.
        /// </summary>
        public bool IsDailyVipState(QuestState state)
        {
            var quest = this[state.QuestId];
            if (quest == null)
            {
                return false;
            }

            return quest.CategoryId == QuestCategoryId.Daily &&
                   quest.DailyQuestKind.HasValue &&
                   quest.DailyQuestKind.Value == DailyQuestKind.Vip;
        }

        public bool IsDailyAllianceState(QuestState state)
        {
            var quest = this[state.QuestId];
            if (quest == null)
            {
                return false;
            }

            return quest.CategoryId == QuestCategoryId.Daily &&
                   quest.DailyQuestKind.HasValue &&
                   quest.DailyQuestKind.Value == DailyQuestKind.Alliance;
        }

        public bool IsDailyPersonalState(QuestState state)
        {
            var quest = this[state.QuestId];
            if (quest == null)
            {
                return false;
            }

            return quest.CategoryId == QuestCategoryId.Daily &&
                   quest.DailyQuestKind.HasValue &&
                   quest.DailyQuestKind.Value == DailyQuestKind.Daily;
        }

        public QuestState GetRecommendedQuest()
        {
            // Fallback result: the first opened state that is not completed. If no state passes
            // the filters below, this one is returned whatever its category. If every state is
            // completed, the method returns null.
            var currentQuest = QuestData.OpenedStateById.Values.FirstOrDefault(quest => quest.StateId != QuestStateId.Completed);
            if (currentQuest == null)
            {
                return null;
            }

            var minWeight = int.MaxValue;

            foreach (var state in QuestData.OpenedStateById.Values)
            {
                var quest = this[state.QuestId];
                if (quest == null)
                {
                    continue;
                }

                // While TrainTrooper is done but ChoseHero or CreateHeroItem is not, only
                // Hero-group quests are considered.
                if (User.Experience.IsTutorialCompleted(UserTutorialId.TrainTrooper) &&
                    (!User.Experience.IsTutorialCompleted(UserTutorialId.ChoseHero) || !User.Experience.IsTutorialCompleted(UserTutorialId.CreateHeroItem)) && quest.Group != QuestGroup.Hero)
                {
                    continue;
                }

                // Keeps only a strictly lower weight, so on equal weights the state seen first
                // stays. For example, eligible quests weighted 5 and then 3 end with the weight-3
                // one.
                if (quest.Weight >= minWeight ||
                    quest.CategoryId == QuestCategoryId.Daily ||
                    quest.CategoryId == QuestCategoryId.FirstDeposit ||
                    quest.CategoryId == QuestCategoryId.GlobalMission ||
                    quest.CategoryId == QuestCategoryId.PvP ||
                    quest.CategoryId == QuestCategoryId.GiftBoxes ||
                    quest.CategoryId == QuestCategoryId.Treasure ||
                    quest.CategoryId == QuestCategoryId.GiftDiscount ||
                    quest.CategoryId == QuestCategoryId.Features ||
                    state.StateId == QuestStateId.Completed ||
                    state.TimeDeadline != null || NotRecommendedPrototypes.Contains(state.PrototypeId))
                {
                    continue;
                }

                // Find returns only the first by-building completion, so only that one is tested
                // below.
                var completion = state.Completions != null && state.Completions.Count > 0
                    ? state.Completions.Find(c => c.ByBuilding != null)
                    : null;

                if (completion != null && completion.ByBuilding != null && completion.ByBuilding.SotId == 138 &&
                    completion.ByBuilding.Level >= 3)
                {
                    continue;
                }

                currentQuest = state;
                minWeight = quest.Weight;
            }

            return currentQuest;
        }

        /// <summary>
        /// The query is lazy, so it runs again on each enumeration and reflects the opened states
        /// at that moment.
        /// </summary>
        public IEnumerable<QuestState> GetCommonCompletedQuests()
        {
            return OpenedStates.Where(state =>
            {
                Quest quest;
                if (state.StateId == QuestStateId.Completed &&
                    Quests.TryGetValue(state.QuestId, out quest))
                {
                    return quest.Group == QuestGroup.Construction ||
                           quest.Group == QuestGroup.Achievement ||
                           quest.Group == QuestGroup.Military ||
                           quest.Group == QuestGroup.Scientific ||
                           quest.Group == QuestGroup.Hero;
                }

                return false;
            });
        }

        /// <summary>
        /// Temporary means the state has a deadline, is not completed, and its quest is not in any
        /// of the listed categories. States with no definition are left out.
        /// </summary>
        public IEnumerable<QuestState> GetTemporaryQuests()
        {
            return OpenedStates.Where(state =>
            {
                Quest quest;
                if (state.TimeDeadline == null || state.StateId == QuestStateId.Completed)
                {
                    return false;
                }
                if (Quests.TryGetValue(state.QuestId, out quest))
                {
                    return quest.CategoryId != QuestCategoryId.Daily &&
                           quest.CategoryId != QuestCategoryId.FirstDeposit &&
                           quest.CategoryId != QuestCategoryId.PvP &&
                           quest.CategoryId != QuestCategoryId.GiftBoxes &&
                           quest.CategoryId != QuestCategoryId.Treasure &&
                           quest.CategoryId != QuestCategoryId.GiftDiscount &&
                           quest.CategoryId != QuestCategoryId.GlobalMission;
                }
                return false;
            });
        }

        public IEnumerable<QuestState> GetTutorialQuests()
        {
            return GetQuests(QuestCategoryId.Tutorial);
        }

        /// <summary>
        /// The group-based wrappers drop states with a deadline and the recommended quest, while
        /// the category-based ones such as tutorial and raid keep them.
        /// </summary>
        public IEnumerable<QuestState> GetConstructionQuests()
        {
            return GetQuests(QuestGroup.Construction);
        }

        public IEnumerable<QuestState> GetResearchQuests()
        {
            return GetQuests(QuestGroup.Scientific);
        }

        public IEnumerable<QuestState> GetMilitaryQuests()
        {
            return GetQuests(QuestGroup.Military);
        }

        public IEnumerable<QuestState> GetRaidQuest()
        {
            return GetQuests(QuestCategoryId.Raid);
        }

        public IEnumerable<QuestState> GetAchievementQuests()
        {
            return GetQuests(QuestGroup.Achievement);
        }

        public IEnumerable<QuestState> GetHeroQuests()
        {
            return GetQuests(QuestGroup.Hero);
        }

        private QuestState GetMilitaryQuestByStats(List<QuestState> militaryQuests, StatsTypeId startsTypeId)
        {
            return militaryQuests.Find(q => CheckAchievementType(q, startsTypeId));
        }

        public List<QuestState> GetSortedMilitaryQuests()
        {
            // Later steps read Completions[0], so every state kept here must have at least one
            // completion.
            var militaryQuests = GetMilitaryQuests().Where(q => q.Completions != null && q.StateId != QuestStateId.Completed).ToList();

            var raidQuest = GetRaidQuest().FirstOrDefault();

            var allUnitMilitaryQuests =
                militaryQuests.Where(q => q.Completions[0].ByTroops != null);

            // The main troop quest is the lowest-weight one that trains troops.
            var unitMainQuest = allUnitMilitaryQuests.OrderBy(q => this[q.QuestId].Weight).FirstOrDefault();

            // When there is no main troop quest, one other troop quest is taken; when there is
            // one, up to two more are taken.
            int unitsToUse = unitMainQuest == null ? 1 : 2;

            // Other troop quests must have a weight above 2 and, when there is a main quest, train
            // a different troop type. The query is lazy and runs at AddRange.
            var unitOtherQuests =
                allUnitMilitaryQuests.Where(
                                           q =>
                                           q.Completions[0].ByTroops != null &&
                                           this[q.QuestId].Weight > 2 &&
                                           (unitMainQuest == null ||
                                            q.Completions[0].ByTroops.TroopsTypeId != unitMainQuest.Completions[0].ByTroops.TroopsTypeId)
                               ).Take(unitsToUse);

            var result = new List<QuestState>();
            // The order of the list is the order of these calls: raid quest, main troop quest,
            // other troop quests, then one quest per listed stats type. Null picks are skipped by
            // Add.
            Add(result, raidQuest);
            Add(result, unitMainQuest);
            result.AddRange(unitOtherQuests);
            Add(result, GetMilitaryQuestByStats(militaryQuests, StatsTypeId.SuccessfulAttack));
            Add(result, GetMilitaryQuestByStats(militaryQuests, StatsTypeId.SuccessfulIntelligence));
            Add(result, GetMilitaryQuestByStats(militaryQuests, StatsTypeId.ReinforcementsSent));
            Add(result, GetMilitaryQuestByStats(militaryQuests, StatsTypeId.ArtilleryTroopsTraining));
            Add(result, GetMilitaryQuestByStats(militaryQuests, StatsTypeId.ArmouredTroopsTraining));
            Add(result, GetMilitaryQuestByStats(militaryQuests, StatsTypeId.AerospaceTroopsTraining));
            Add(result, GetMilitaryQuestByStats(militaryQuests, StatsTypeId.InfantryTroopsTraining));
            Add(result, GetMilitaryQuestByStats(militaryQuests, StatsTypeId.DefensiveBuildings));
            return result;
        }

        /// <summary>
        /// Takes the lowest-weight quest of each listed stats type in a fixed order. The two
        /// daily-based types are skipped when DailyQuestData is null.
        /// </summary>
        public List<QuestState> GetSortedAchievementQuests()
        {
            var achievmentQuests = GetAchievementQuests().ToList();
            var result = new List<QuestState>();
            Add(result, GetMinLevelAchievement(achievmentQuests, StatsTypeId.RatingTop10));
            Add(result, DailyQuestData == null ? null : GetMinLevelAchievement(achievmentQuests, StatsTypeId.DailyQuestCompleted));
            Add(result, DailyQuestData == null ? null : GetMinLevelAchievement(achievmentQuests, StatsTypeId.AllianceDailyQuestCompleted));
            Add(result, GetMinLevelAchievement(achievmentQuests, StatsTypeId.CaravansSent));
            Add(result, GetMinLevelAchievement(achievmentQuests, StatsTypeId.ResourcesMining));
            Add(result, GetMinLevelAchievement(achievmentQuests, StatsTypeId.MoneyMining));
            Add(result, GetMinLevelAchievement(achievmentQuests, StatsTypeId.TitaniteMining));
            Add(result, GetMinLevelAchievement(achievmentQuests, StatsTypeId.UraniumMining));
            // Appends the remaining achievements. A quest whose stats type matches one already in
            // the result is left out, and a quest with no stats type is always appended.
            result.AddRange(achievmentQuests.Where(q => !result.Exists(rq =>
                                                                       {
                                                                           var first = GetAchievementType(rq);
                                                                           var second = GetAchievementType(q);
                                                                           if (first == null || second == null)
                                                                           {
                                                                               return false;
                                                                           }

                                                                           return first == second;
                                                                       })));
            return result;
        }

        public void Add(List<QuestState> list, QuestState state)
        {
            if (state != null) list.Add(state);
        }

        /// <summary>
        /// Returns the lowest-weight state of the given stats type, or null if none. On equal
        /// weights the earlier state stays.
        /// </summary>
        private QuestState GetMinLevelAchievement(IEnumerable<QuestState> states, StatsTypeId typeId)
        {
            var quests = states.Where(q => CheckAchievementType(q, typeId));
            QuestState questToReturn = null;
            foreach (var quest in quests)
            {
                if (questToReturn == null)
                {
                    questToReturn = quest;
                }
                else
                {
                    var a = this[questToReturn.QuestId];
                    var b = this[quest.QuestId];
                    if (b.Weight < a.Weight)
                    {
                        questToReturn = quest;
                    }
                }
            }

            return questToReturn;
        }

        /// <summary>
        /// Uses the first completion that has ByStats. Null means the state has no stats-based
        /// completion.
        /// </summary>
        private StatsTypeId? GetAchievementType(QuestState state)
        {
            if (state.Completions == null || state.Completions.Count <= 0)
            {
                return null;
            }

            var completion = state.Completions.Find(c => c.ByStats != null);
            if (completion == null || completion.ByStats == null)
            {
                return null;
            }

            return completion.ByStats.StatsTypeId;
        }

        private bool CheckAchievementType(QuestState state, StatsTypeId typeId)
        {
            var id = GetAchievementType(state);
            return id == typeId && id != null;
        }

        public IEnumerable<QuestState> GetDailyQuests()
        {
            // OrderBy is stable, so states with the same StateId keep the dictionary's enumeration
            // order.
            return
                OpenedStates.Where(item =>
                                   {
                                       Quest quest;
                                       if (Quests.TryGetValue(item.QuestId, out quest))
                                       {
                                           return quest.CategoryId == QuestCategoryId.Daily;
                                       }
                                       return false;
                                   })
                    .OrderBy(state =>
                             {
                                 // Sort keys: InProgress 0, Completed 1, Available 2, any other
                                 // state 3.
                                 if (state.StateId == QuestStateId.InProgress)
                                 {
                                     return 0;
                                 }

                                 if (state.StateId == QuestStateId.Completed)
                                 {
                                     return 1;
                                 }

                                 if (state.StateId == QuestStateId.Available)
                                 {
                                     return 2;
                                 }

                                 return 3;
                             });
        }

        public bool CheckCompletedDailyQuestsLimit(bool countAllianceQuests)
        {
            // True once at least 10 personal daily quests are completed. With countAllianceQuests
            // set, completed alliance daily quests must also reach 10.
            var countCompleted = OpenedStates.Where(s => s.IsCompleted && IsDailyPersonalState(s)).Count();
            if (!countAllianceQuests)
            {
                return countCompleted >= 10;
            }

            var allianceCompleted = OpenedStates.Where(s => s.IsCompleted && IsDailyAllianceState(s)).Count();
            return countCompleted >= 10 && allianceCompleted >= 10;
        }

        public bool DailyQuestsInProgres()
        {
            var dailyQuests = GetDailyQuests();
            // True when any daily quest has a start time, whatever its StateId.
            return dailyQuests.Any(dq => dq.TimeStarted.HasValue);
        }

        /// <summary>
        /// Opened states of the category that are not completed, ordered by ascending quest weight.
        /// </summary>
        public IEnumerable<QuestState> GetQuests(QuestCategoryId category)
        {
            return OpenedStates.Where(state =>
                                  {
                                      Quest quest;
                                      if (Quests.TryGetValue(state.QuestId, out quest))
                                      {
                                          return quest.CategoryId == category &&
                                                 state.StateId != QuestStateId.Completed;
                                      }

                                      return false;
                                  }).OrderBy(qs => this[qs.QuestId].Weight);
        }

        public IEnumerable<QuestState> GetQuests(QuestGroup group)
        {
            // recommended is null only when every opened state is completed. The StateId check
            // comes before recommended.QuestId in the && chain, so it short-circuits in that case.
            // recommended is computed once, when this method runs, not when the query is
            // enumerated.
            QuestState recommended = GetRecommendedQuest();
            return OpenedStates.Where(state =>
                                  {
                                      Quest quest;
                                      if (Quests.TryGetValue(state.QuestId, out quest))
                                      {
                                          return quest.Group == group &&
                                                 state.StateId != QuestStateId.Completed &&
                                                 state.TimeDeadline == null &&
                                                 state.QuestId != recommended.QuestId;
                                      }

                                      return false;
                                  }).OrderBy(qs => this[qs.QuestId].Weight);
        }

        public Quest GetDailyEventQuest(int? eventPttId, int? runningEventPttId = null)
        {
            int primaryPttId;
            int secondaryPttId;
            // An explicit event id takes precedence over the running one. When both are null,
            // there is nothing to search.
            if (eventPttId.HasValue)
            {
                primaryPttId = eventPttId.Value;
                secondaryPttId = eventPttId.Value + DailyEventShift;
            }
            else if(runningEventPttId.HasValue)
            {
                primaryPttId = runningEventPttId.Value;
                secondaryPttId = runningEventPttId.Value - DailyEventShift;
            }
            else
            {
                return null;
            }

            var state = GetStateByPrototype(primaryPttId) ?? GetStateByPrototype(secondaryPttId);

            if (state == null)
            {
                return null;
            }

            // The dictionary indexer throws KeyNotFoundException if the found state's quest has no
            // definition.
            return Quests[state.QuestId];
        }

        /// <summary>
        /// Looks up the title for the stats type and puts the required value where "$" appears. For
        /// example, with val 50 every "$" becomes "50". Each missing level of static data yields an
        /// empty string.
        /// </summary>
        private string GetAchivementName(StatsTypeId typeId, double val)
        {
            var result = string.Empty;
            if (StaticData.Current.QuestData == null)
            {
                Log.Error("Quest static data  == null ^(");
                return result;
            }

            var staticData = StaticData.Current;
            if (staticData == null)
            {
                return result;
            }

            var questData = staticData.QuestData;
            if (questData == null)
            {
                return result;
            }

            if (questData.AchievementQuestTitle == null)
            {
                return result;
            }

            LocalizedText value;
            if (StaticData.Current.QuestData.AchievementQuestTitle.TryGetValue((int) typeId, out value))
            {
                // string.Format here uses the current culture, so fractional values follow its
                // decimal separator.
                result = value.Value.Replace("$", string.Format("{0}", val));
            }

            return result;
        }

        private string GetAchivementIntro(StatsTypeId typeId)
        {
            var result = string.Empty;
            if (StaticData.Current.QuestData == null)
            {
                Log.Error("Quest static data  == null ^(");
                return result;
            }

            LocalizedText achievementQuestDescription;
            if (StaticData.Current.QuestData.AchievementQuestDescription.TryGetValue((int) typeId,
                out achievementQuestDescription))
            {
                // No placeholder replacement is done for intro text, unlike the title and outro.
                result = achievementQuestDescription;
            }

            return result;
        }

        private string GetAchivementOutro(StatsTypeId typeId, double val)
        {
            var result = string.Empty;
            if (StaticData.Current.QuestData == null)
            {
                Log.Error("Quest static data  == null ^(");
                return result;
            }

            LocalizedText achievementQuestDescription;
            if (StaticData.Current.QuestData.AchievementQuestCompletion.TryGetValue((int) typeId,
                out achievementQuestDescription))
            {
                // Replaces every "$" with the value formatted by the current culture.
                result = achievementQuestDescription.Value.Replace("$", string.Format("{0}", val));
            }

            return result;
        }

        /// <summary>
        /// Priority: for a completed state, the quest's outro text or else a generated one.
        /// Otherwise the first completion's achievement text or technology research/upgrade text,
        /// then the intro text, then the plain text, then empty.
        /// </summary>
        public string GetQuestDescription(QuestState questState, Quest quest)
        {
            if (questState.StateId == QuestStateId.Completed && !string.IsNullOrEmpty(quest.OutroText))
            {
                return quest.OutroText;
            }

            if (questState.StateId == QuestStateId.Completed)
            {
                return GenerateQuestOutro(questState.QuestId);
            }

            if (questState.Completions != null && questState.Completions.AotAny())
            {
                if (questState.Completions[0].ByStats != null)
                {
                    var stats = questState.Completions[0].ByStats;
                    var text = questState.StateId == QuestStateId.Completed
                        ? GetAchivementOutro(stats.StatsTypeId, stats.ValueRequired)
                        : GetAchivementIntro(stats.StatsTypeId);
                    if (!string.IsNullOrEmpty(text))
                    {
                        return text;
                    }
                }
                else if(questState.Completions[0].ByTechnology != null)
                {
                    var tech = questState.Completions[0].ByTechnology;
                    var level = tech.Level;
                    // A technology level above 1 is an upgrade; level 1 or less is a first
                    // research.
                    if (level > 1)
                    {
                        return Localizer.Instance.Localize("forms-formQuest_description_technologyUpgrade");
                    }
                    return Localizer.Instance.Localize("forms-formQuest_description_technologyResearch");
                }
            }

            if (!string.IsNullOrEmpty(quest.IntroText))
            {
                return quest.IntroText;
            }

            if (!string.IsNullOrEmpty(quest.Text))
            {
                return quest.Text;
            }

            return string.Empty;
        }

        public string GenerateQuestOutro(long questId)
        {
            // For non-negative ids this gives 1 to 7. For example, id 15 gives 15 % 7 + 1 = 2 and
            // the key "quests_outro_text_2".
            var codeId = (questId % 7) + 1;
            return Localization.Get("quests_outro_text_" + codeId);
        }

        public string GetQuestIcon(QuestState questState, Quest quest, SceneObjectType requiredType)
        {
            // An explicit icon URL always wins. Otherwise the icon comes from the required type's
            // graphics for the first completion.
            if (!string.IsNullOrEmpty(quest.IconUrl))
            {
                return quest.IconUrl;
            }

            if (questState.Completions == null || !questState.Completions.AotAny())
            {
                return string.Empty;
            }

            if (requiredType == null)
            {
                return string.Empty;
            }

            var completion = questState.Completions[0];
            if (completion.ByBuilding != null)
            {
                // Building completions use the frame for the required building level.
                return requiredType.GraphicsInfo.GetLevelInfo(completion.ByBuilding.Level).FrameName;
            }

            if (completion.ByTechnology != null || completion.ByTroops != null)
            {
                // Technology and troop completions use the level-0 frame.
                return requiredType.GraphicsInfo.GetLevelInfo(0).FrameName;
            }
            return string.Empty;
        }

        public string GetQuestTitle(QuestState questState, Quest quest, SceneObjectType requiredType)
        {
            // An explicit name wins. Otherwise the title is built from the first completion, and
            // all but the stats case need a required type.
            if (!string.IsNullOrEmpty(quest.Name))
            {
                return quest.Name;
            }

            var result = string.Empty;
            if (questState.Completions == null || !questState.Completions.AotAny())
            {
                return result;
            }

            var completion = questState.Completions[0];
            if (completion.ByBuilding != null && requiredType != null)
            {
                // Level 1 or below reads as a build, and higher levels as an upgrade that includes
                // the level.
                result = completion.ByBuilding.Level <= 1
                    ? Localization.Format("forms-formQuest_QuestBuilding_build", requiredType.Name)
                    : Localization.Format("forms-formQuest_QuestBuilding_upgrade", requiredType.Name,
                                          completion.ByBuilding.Level);
            }
            else if (completion.ByTechnology != null && requiredType != null)
            {
                result = completion.ByTechnology.Level <= 1
                    ? string.Format("{0} {1}", Localization.Format("building-quest-learn-text"), requiredType.Name)
                    : string.Format("{0} {1} {2}", Localization.Get("building-quest-upgrade-tech-text"), requiredType.Name,
                                    Localization.Format("controls-userProfileControl-userProfileControl_level",
                                                        completion.ByTechnology.Level));
            }
            else if (completion.ByTroops != null && requiredType != null)
            {
                result = string.Format("{0} {1}", Localization.Get("building-quest-train-text"), requiredType.Name);
                // The count is added only when more than one unit is required. For example, 5
                // troops append the formatted count, but 1 does not.
                if (completion.ByTroops.CountRequired > 1)
                {
                    result += " " + Localization.Format("forms-formChangeDraws_itemRenderers_drawItemRenderer_count",
                                                        completion.ByTroops.CountRequired);
                }
            }
            else if (completion.ByStats != null)
            {
                // Stats titles do not need requiredType; the name comes from static achievement
                // titles with "$" replaced by the required value.
                result = GetAchivementName(completion.ByStats.StatsTypeId, completion.ByStats.ValueRequired);
            }
            return result;
        }
    }
}
