using System;
using System.Collections.Generic;
using System.Linq;
using Json;

namespace Assets.Model.Base.Gameplay.Quests.Data
{
    public class UserQuestData : IUpdatable<UserQuestData>
    {
        [Json("n")]
        public int LastQuestId;

        [Json("q")]
        public List<QuestState> OpenedStates;

        [Json("c")]
        public List<int> WizardCompletedPrototypeIds; 

        [Json("o")]
        public UserQuestDataConstruction ConstructionData;

        [Json("g")]
        public UserQuestDataGift GiftData;

        [Json("z")]
        public UserQuestDataMines MinesData;

        [Json("x")]
        public UserQuestDataFeatures FeatureData;

        [Json("e")]
        public UserQuestDataDiscount DiscountData;

        [Json("b")]
        public UserQuestDataRobbery RobberyData;

        [Json("l")]
        public UserQuestDataFluent FluentData;

        [Json("a")]
        public UserQuestDataDaily DailyData;

        [Json("s")]
        public UserQuestDataFirstDeposit FirstDepositData;

        [Json("k")]
        public UserQuestDataWizard WizardData;

        [JsonSkip]
        public Dictionary<int, QuestState> OpenedStateById;

        /// <summary>
        /// Copies the scalar and sub-object fields from the incoming snapshot by reference, then
        /// merges the opened quest states one by one, keyed by QuestId, so existing QuestState
        /// objects are updated in place rather than replaced.
        /// </summary>
        public void Update(UserEditContext user, UserQuestData other)
        {
            // The other.* objects are assigned by reference, so this instance and the source
            // snapshot share them afterwards.
            LastQuestId = other.LastQuestId;
            WizardCompletedPrototypeIds = other.WizardCompletedPrototypeIds;
            ConstructionData = other.ConstructionData;
            GiftData = other.GiftData;
            MinesData = other.MinesData;
            FeatureData = other.FeatureData;
            DiscountData = other.DiscountData;
            RobberyData = other.RobberyData;
            FluentData = other.FluentData;
            DailyData = other.DailyData;
            FirstDepositData = other.FirstDepositData;
            WizardData = other.WizardData;
            // OpenedStates поэлементно
            var otherDictById = other.OpenedStates.ToDictionary(q => q.QuestId);
            // ToDictionary throws on a duplicate QuestId and on a null OpenedStates, so the
            // incoming list must hold each quest at most once.
            UpdatableUtils.Update(
                user, ref OpenedStateById, otherDictById,
                (u, t, o) => t.Update(u, o));

            // Runs only after the opened states are merged, so filtering and caching see the new
            // set of states.
            user.Quests.FilterTopAchievement();

            user.Quests.CacheStates();
            // The change notification is queued last, after the states are cached, so listeners
            // read the refreshed cache.
            user.Quests.StatesChanged.Enqueue();
        }

        /// <summary>
        /// Folds each field into the hash with the usual multiply-by-397-then-xor step; a null
        /// field adds 0. Overflow wraps, since the project does not use checked arithmetic here.
        /// </summary>
        public int CalcHash()
        {
            int ret = LastQuestId;
            // For example, with LastQuestId 5 this gives 1985 xor the construction hash.
            ret = ret*397 ^ (ConstructionData != null ? ConstructionData.GetHashCode() : 0);
            ret = ret*397 ^ (GiftData != null ? GiftData.GetHashCode() : 0);
            ret = ret*397 ^ (MinesData != null ? MinesData.GetHashCode() : 0);
            ret = ret*397 ^ (FeatureData != null ? FeatureData.GetHashCode() : 0);
            ret = ret*397 ^ (DiscountData != null ? DiscountData.GetHashCode() : 0);
            ret = ret*397 ^ (RobberyData != null ? RobberyData.GetHashCode() : 0);
            ret = ret*397 ^ (FluentData != null ? FluentData.GetHashCode() : 0);
            ret = ret * 397 ^ (DailyData != null ? DailyData.GetHashCode() : 0);
            ret = ret * 397 ^ (FirstDepositData != null ? FirstDepositData.GetHashCode() : 0);
            // OpenedStateById is hashed, not OpenedStates, so the result reflects the merged
            // dictionary; WizardData and OpenedStates are left out of the hash.
            ret = ret * 397 ^ (OpenedStateById != null ? OpenedStateById.CalcHash(kvp => kvp.Value.CalcHash()) : 0);
            ret = ret * 397 ^ (WizardCompletedPrototypeIds != null ? WizardCompletedPrototypeIds.CalcHash() : 0);
            return ret;
        }
    }

    /// <summary>
    /// Saved progress for construction quests; the single-letter Json keys are the wire names and
    /// must not change.
    /// </summary>
    public class UserQuestDataConstruction
    {
        [Json("t")]
        public DateTime? LastNullOpeningTime;

        /// <summary>
        /// Пройденные квесты на постройку юнитов
        /// </summary>
        [Json("c")]
        public List<int> TroopsCompletedPrototypeIds;
    }

    /// <summary>
    /// Daily quest refresh and reward state, stored between sessions.
    /// </summary>
    public class UserQuestDataDaily
    {
        /// <summary>
        /// Время первого обновления квеста (для отсекания одинаковых квестов в случае превышения числа обновлений)
        /// </summary>
        [Json("f")]
        public DateTime FirstRefreshTime;

        /// <summary>
        /// Время последнего обновления квеста (для контроля какие обновления не надо применять)
        /// </summary>
        [Json("r")]
        public DateTime LastRefreshTime;

        /// <summary>
        /// Время последнего бесплатного обновления для випа
        /// </summary>
        [Json("v")]
        public DateTime LastVipRefreshTime;

        /// <summary>
        /// Количество обновлений квеста сегодня (для контроля за 2-х кратным обновлением)
        /// </summary>
        [Json("n")]
        public int RefreshesNumber;

        /// <summary>
        /// Был ли сгенерированы сундуки
        /// </summary>
        [Json("a")]
        public bool WasChestAlreadyGiven;

        /// <summary>
        /// Осталось сгенерировать активаторов
        /// </summary>
        [Json("l")]
        public int ActivatorsToGiveLeft;

        /// <summary>
        /// Время последнего активатора
        /// </summary>
        [Json("d")]
        public DateTime LastTimeActivatorGiven;
    }

    /// <summary>
    /// Keyed by prototype id, with the number of discounts left as the value.
    /// </summary>
    public class UserQuestDataDiscount
    {
        [Json("d")]
        public Dictionary<int, int> DiscountsLeftByPrototypeId;

        [Json("l")]
        public Misc.GlobalEvents.GlobalEventDiscountId LastDiscountId; 
    }

    public class UserQuestDataFeatures
    {
        /// <summary>
        /// Время, когда был закрыт квест фичи мутаген
        /// </summary>
        [Json("t")]
        public DateTime LastMutagenClosedTime;

        /// <summary>
        /// Время, когда был закрыт квест фичи робот
        /// </summary>
        [Json("r")]
        public DateTime LastRobotClosedTime;

        /// <summary>
        /// Время, когда был закрыт квест фичи StrategyUnit
        /// </summary>
        [Json("u")]
        public DateTime LastStrategyUnitClosedTime;

        /// <summary>
        /// Количество пропущений квеста
        /// </summary>
        [Json("s")]
        public int RobotSkippedTimes;

        /// <summary>
        /// Количество пропущений квеста
        /// </summary>
        [Json("m")]
        public int MutagenSkippedTimes;

        /// <summary>
        /// Количество пропущений квеста
        /// </summary>
        [Json("z")]
        public int StrategyUnitSkippedTimes;

        /// <summary>
        /// Пройдена ли вторая часть квеста - о том, что мы зашли в новый раунд.
        /// </summary>
        [Json("n")]
        public bool StrategyUnitNewRound;

        /// <summary>
        /// Пройденные квесты на постройку обьектов
        /// </summary>
        [Json("c")]
        public List<int> ProcessedPrototypeIds;

        /// <summary>
        /// Идентификатор пропущенного StrategyUnit. Null если его еще не пропускали.
        /// </summary>
        [Json("o")]
        public int? SkippedStrategyUnitPrototypeId;

        /// <summary>
        /// Время, когда был закрыт квест фичи Турель
        /// </summary>
        [Json("j")]
        public DateTime LastTurretClosedTime;

        /// <summary>
        /// Количество пропущений квеста Турель
        /// </summary>
        [Json("e")]
        public int TurretSkippedTimes;

        /// <summary>
        /// Время, когда был закрыт квест фичи Рабочие
        /// </summary>
        [Json("k")]
        public DateTime LastWorkersClosedTime;

        /// <summary>
        /// Количество пропущений квеста Рабочие
        /// </summary>
        [Json("g")]
        public int WorkersSkippedTimes;
    }

    /// <summary>
    /// Progress of the first deposit quest chain; the nullable times stay null until the matching
    /// event has happened.
    /// </summary>
    public class UserQuestDataFirstDeposit
    {
        [Json("c")]
        public List<int> CompletedQuestIds;

        [Json("d")]
        public DateTime? NextAggressiveDepositQuestTime;

        [Json("f")]
        public DateTime? FirstQuestGivenInGroup1Time;

        [Json("s")]
        public DateTime? FirstQuestGivenInGroup2Time;

        [Json("g")]
        public int LastGroupId;

        [Json("l")]
        public int LastGivenPrototypeId;

        [Json("n")]
        public int CurrentDepositCount;
    }

    public class UserQuestDataFluent
    {
        [Json("c")]
        public List<int> CompletedQuestIds;
    }

    public class UserQuestDataGift
    {
        /// <summary>
        /// Идентификаторы квестов QuestPrototype, продуктов для покупки (цен, обьектов, юнитов и т.п.), которые дали подарки.
        /// </summary>
        [Json("p")]
        public List<int> ProcessedPrototypeIds;

        /// <summary>
        /// Идентификаторы квестов QuestGiftPrototype, которые дали подарки.
        /// </summary>
        [Json("g")]
        public List<int> ProcessedGiftIds;

        /// <summary>
        /// Время, когда был квест на день рождения.
        /// </summary>
        [Json("b")]
        public DateTime? LastBirthdayTime;

        /// <summary>
        /// Идентификатор игрока в Мэйл.ру, необходимый для награждения в gameAPI.
        /// </summary>
        [Json("m")]
        public string MailruMinigameUserId;

        /// <summary>
        /// Бонусы, посчитанные на основе часов, проведенных в игре между логинами.
        /// </summary>
        [Json("a")]
        public QuestBonuses AchievementsRecountBonuses;

        [Json("j")]
        public bool CompletedJoinGroupQuest;

        [Json("l2")]
        public int? LastReturnedPlayerQuestPrototypeId;

        [Json("t2")]
        public DateTime? LastReturnedPlayerQuestTime;
    }

    /// <summary>
    /// Time and prototype ids of the most recent mines quest completion.
    /// </summary>
    public class UserQuestDataMines
    {
        [Json("t")]
        public DateTime LastCompletedTime;

        [Json("c")]
        public List<int> LastMinesCompletedPrototypeIds;
    }

    public class UserQuestDataRobbery
    {
        [Json("r")]
        public DateTime FirstTodayRobberyTime;

        [Json("c")]
        public int RobberyQuestCompletedTimes;
    }

    /// <summary>
    /// Created with an empty list, so a fresh instance never holds null here.
    /// </summary>
    public class UserQuestDataWizard
    {
        [Json("l")]
        public List<Int32> CompletedWizards = new List<int>(); 
    }

    /// <summary>
    /// The score still needed to reach the nearest bonus, together with that bonus.
    /// </summary>
    public class VirtualBonus
    {
        public long DiffToNearestBonus;
        public QuestBonuses NearestBonus;
    }
}
