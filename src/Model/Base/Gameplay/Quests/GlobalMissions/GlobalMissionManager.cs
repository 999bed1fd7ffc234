/*
 * Keeps a per-instance cache of global mission UI data keyed by prototype id, and offers static
 * helpers that turn a quest's reward configuration and the player's collected points into reward
 * entries for display. Earned rewards go through GetEarnedBonuses. It picks a multiplier from the
 * mission's total progress, then takes the reward slots from the state or scales them from
 * threshold scales or a min/max graph. BonusScaleToContent then flattens those slots into plain
 * entries and choice entries. GetNextBonuses follows the same two configuration branches to
 * preview what the next step gives and how many points remain. A final pair of methods renders
 * earned entries as one comma-separated string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions.Data;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;

namespace Assets.Model.Base.Gameplay.Quests.GlobalMissions
{
    /// <summary>
    /// The UI data cache is the only instance state; the static methods below work from their
    /// arguments and StaticData.Current and never touch it.
    /// </summary>
    public class GlobalMissionManager
    {
        /// <summary>
        /// Cache of UI data by mission prototype id. UpdateUiDataCache only adds or replaces
        /// entries, and Clear removes all of them at once.
        /// </summary>
        private readonly Dictionary<int, GlobalMissionUiData> _globalMissionsUiData = new Dictionary<int, GlobalMissionUiData>();

        /// <summary>
        /// Drops every cached entry, so GetUiData returns the default value for any id until the
        /// cache is filled again.
        /// </summary>
        public void Clear()
        {
            _globalMissionsUiData.Clear();
        }

        /// <summary>
        /// Получить информацию по гллобальным заданиям
        /// </summary>
        /// <param name="prototypeId"> идентификатор задания</param>
        /// <returns></returns>
        public GlobalMissionUiData GetUiData(int prototypeId)
        {
            GlobalMissionUiData uiData; 

            // TryGetValue leaves uiData at its default when the id is not cached, so callers
            // receive that value instead of an exception.
            _globalMissionsUiData.TryGetValue(prototypeId, out uiData);

            return uiData;
        }

        /// <summary>
        /// Обновление информации по всем глобальным квестам
        /// </summary>
        /// <param name="data"></param>
        public void UpdateUiDataCache(Dictionary<int, GlobalMissionUiData> data)
        {
            // A null or empty update is ignored and leaves the cache as it was.
            if (data == null || !data.Any())
            {
                return;
            }

            // Merges rather than replaces: existing ids are overwritten, new ids are added, and
            // ids absent from data stay cached. For example, a cache holding ids 1 and 2, updated
            // with ids 2 and 3, ends up holding 1, the new 2 and 3.
            foreach (var pair in data)
            {
                _globalMissionsUiData[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Получить текущий множитель бонуса для глобальной миссии
        /// </summary>
        public static double GetGlobalMultiplier(UserReadContext user, Quest quest, QuestState state, long userPoints)
        {
            // Starts at 1, so an alliance-behaviour quest whose user has no alliance achievements
            // keeps a neutral multiplier.
            double globalMultiplier = 1;

            if (quest.IsAllianceGlobalMission)
            {
                // Alliance missions pay the mission multiplier only once the player's own points
                // reach MinPersonalBonusInAllianceGlobalMission. For example, with a threshold of
                // 50, userPoints 30 gives 1.0 and userPoints 60 gives the value from the progress
                // table.
                globalMultiplier = userPoints < StaticData.Current.MinPersonalBonusInAllianceGlobalMission ? 1.0 : GetGlobalMultiplier(quest, state);
            }
            else if (quest.UseAllianceBehaviour)
            {
                // Uses the same personal threshold rule, applied only when the user's raw data
                // reports alliance achievements available; otherwise the multiplier stays 1.
                if (user.RawGameData.IsAllianceAchievementsAvailable)
                {
                    globalMultiplier = userPoints < StaticData.Current.MinPersonalBonusInAllianceGlobalMission ? 1.0 : GetGlobalMultiplier(quest, state);
                }
            }
            else
            {
                // Non-alliance missions use the progress table with no personal threshold, so a 0
                // from that table is returned unchanged.
                globalMultiplier = GetGlobalMultiplier(quest, state);
            }

            return globalMultiplier;
        }

        /// <summary>
        /// Получить коллекцию заработанных бонусов для глобальной миссии
        /// </summary>
        public static void GetEarnedBonuses(UserReadContext user, Quest quest, QuestState state, out List<GlobalMissionBonusContent> bonuses, out List<GlobalMissionSpecialBonus> specialBonuses)
        {
            // Both out lists are created before the guard, so callers get empty, non-null lists
            // even when quest, state or completion data is missing.
            bonuses = new List<GlobalMissionBonusContent>();
            specialBonuses = new List<GlobalMissionSpecialBonus>();

            if (quest == null || state == null || state.GlobalMissionComplition == null)
            {
                return;
            }

            // The player's own collected points drive both the personal threshold in the
            // multiplier and the scaling of the rewards.
            long userCollectedCount = state.GlobalMissionComplition.BonusUserCurrent;
            double globalMultiplier = GetGlobalMultiplier(user, quest, state, userCollectedCount);

            // Slots already stored on the state take priority. Otherwise threshold scales are used
            // when configured, and the min/max graph in SelectableBonuses is used when they are
            // not.
            var selectableBonuses = state.SelectableBonuses ??
                                    (quest.GlobalMissionBonuses != null
                                        ? ScaleEarnedScale(quest.GlobalMissionBonuses, userCollectedCount)
                                        : ScaleEarnedSelectableBonuses(quest.SelectableBonuses, userCollectedCount));

            BonusScaleToContent(selectableBonuses, globalMultiplier, ref bonuses, ref specialBonuses);
        }

        public static void GetNextBonuses(Quest quest, QuestState state, out List<GlobalMissionBonusContent> bonuses, out List<GlobalMissionSpecialBonus> specialBonuses)
        {
            // Unlike GetEarnedBonuses there is no null guard here: quest, state and
            // state.GlobalMissionComplition must all be non-null.
            long userCollectedCount = state.GlobalMissionComplition.BonusUserCurrent;

            // Branches the same way as GetEarnedBonuses, so the preview comes from the same
            // configuration as the earned rewards.
            if (quest.GlobalMissionBonuses != null)
            {
                GetNextBonusesByScale(quest.GlobalMissionBonuses, userCollectedCount, out bonuses, out specialBonuses);
            }
            else
            {
                GetNextBonusesByGraph(quest.SelectableBonuses, userCollectedCount, out bonuses, out specialBonuses);
            }
        }

        /// <summary>
        /// Asks each scale for the rewards reached at the given points and wraps each non-null
        /// result in a slot with the scale's group title. Scales with nothing reached produce no
        /// slot.
        /// </summary>
        private static List<SelectableBonusSlot> ScaleEarnedScale(List<BonusScale> scales, long points)
        {
            var selectableBonusesList = new List<SelectableBonusSlot>();

            foreach (var bs in scales)
            {
                var bonusesList = bs.GetCurrent(points, null);

                if (bonusesList != null)
                {
                    selectableBonusesList.Add(new SelectableBonusSlot
                    {
                        GroupTitleKey = bs.GroupTitleKey,
                        Bonuses = bonusesList
                    });
                }
            }

            return selectableBonusesList;
        }

        /// <summary>
        /// Previews each scale's next threshold above the current points. EarsToNext is the
        /// distance to that threshold; for example, 120 points with the next threshold at 200 gives
        /// 80. The multiplier is fixed at 1 for previews.
        /// </summary>
        private static void GetNextBonusesByScale(List<BonusScale> scales, long points, out List<GlobalMissionBonusContent> bonuses, out List<GlobalMissionSpecialBonus> specialBonuses)
        {
            bonuses = new List<GlobalMissionBonusContent>();
            specialBonuses = new List<GlobalMissionSpecialBonus>();

            foreach (var bs in scales)
            {
                long nextPoints;
                List<QuestBonuses> nextBonusesList;

                if (bs.TryGetNext(points, out nextPoints, out nextBonusesList))
                {
                    // A single next reward becomes plain entries. Several rewards become one
                    // choice entry per option, each tagged with the scale's group title.
                    if (nextBonusesList.Count == 1)
                    {
                        bonuses.AddRange(QuestBonusToContent(nextBonusesList.Single(), 1, nextPoints - points));
                    }
                    else
                    {
                        foreach (var nextBonus in nextBonusesList)
                        {
                            specialBonuses.Add(new GlobalMissionSpecialBonus
                                               {
                                                    BonusId = nextBonus.BonusesId,
                                                    TitleKey = bs.GroupTitleKey,
                                                    Content =  QuestBonusToContent(nextBonus, 1, nextPoints - points)
                                               });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Произвести скалирование бонусов в селектабле согласно полученным очкам
        /// </summary>
        private static List<SelectableBonusSlot> ScaleEarnedSelectableBonuses(List<SelectableBonusSlot> selectableBonuses, long points)
        {
            var scaledBonuses = new List<SelectableBonusSlot>();

            foreach (var sbs in selectableBonuses)
            {
                var sbsScaled = new SelectableBonusSlot();

                foreach (var bonus in sbs.Bonuses)
                {
                    // Strategy troops are stripped from the clone, not from the quest's own bonus,
                    // before min/max scaling by points.
                    var tempBonus = bonus.Clone();

                    if (tempBonus.Troops != null)
                    {
                        tempBonus.Troops.RemoveStrategyTroops();
                    }

                    var scaledBonus = tempBonus.ScaleMinMax(points);

                    // посчитать и добавить юниты всех типстратегических юнитов по соотношениюскольких юнитов нужно заменить (strategyTroopType, countReplace).
                    if (!sbs.SkipStrategyUnitsCalc && bonus.Troops != null && bonus.Troops.Capacity(false) > 0)
                    {
                        // Recomputes strategy troops from the scaled ordinary troops, using the
                        // original bonus only for its StrategicUnitsMultiplier. The guard checks
                        // the original bonus, so this runs only when the configured reward itself
                        // has troops.
                        AddStrategyTroopsIfNeeded(ref scaledBonus.Troops, bonus);
                    }

                    // Rewards that scale to nothing are dropped rather than shown as empty
                    // entries.
                    if (scaledBonus.IsEmpty()) continue;

                    // The list is created lazily, so a slot with no surviving rewards stays null
                    // and is left out below.
                    if (sbsScaled.Bonuses == null)
                        sbsScaled.Bonuses = new List<QuestBonuses>();
                    sbsScaled.Bonuses.Add(scaledBonus);
                }

                // The scaled slot carries only Bonuses; the source slot's GroupTitleKey is not
                // copied onto it.
                if (sbsScaled.Bonuses != null)
                    scaledBonuses.Add(sbsScaled);
            }

            return scaledBonuses;
        }

        /// <summary>
        /// Graph-based preview: for each reward in a slot it finds the next point value at which
        /// the reward grows and the amount of that growth. A slot with exactly one preview becomes
        /// a plain entry and a slot with exactly two becomes choice entries; any other count is not
        /// shown.
        /// </summary>
        private static void GetNextBonusesByGraph(List<SelectableBonusSlot> selectableBonuses, long userCollectedCount, out List<GlobalMissionBonusContent> bonuses, out List<GlobalMissionSpecialBonus> specialBonuses)
        {
            bonuses = new List<GlobalMissionBonusContent>();
            specialBonuses = new List<GlobalMissionSpecialBonus>();

            foreach (var sbs in selectableBonuses)
            {
                var sbsContent = new List<GlobalMissionBonusContent>();

                foreach (var bonus in sbs.Bonuses)
                {
                    // Rewards whose next point value is not ahead of the current points are
                    // skipped, for example once MaxUserCollectedCount is reached.
                    int nextEarsCount = GetNextItems(bonus, userCollectedCount);
                    if (nextEarsCount - userCollectedCount <= 0)
                    {
                        continue;
                    }

                    var tempBonus = bonus.Clone();

                    if (tempBonus.Troops != null)
                    {
                        tempBonus.Troops.RemoveStrategyTroops();
                    }

                    // plusBonus is the increment at the next step, not the total, so the clone is
                    // scaled to that count and the preview shows what will be added.
                    int plusBonus = GetPlusBonus(tempBonus, userCollectedCount);

                    // SingleOrDefault throws if a scaled reward converts to more than one entry,
                    // so each graph reward must yield at most one kind of content. Rewards
                    // yielding no entries are skipped.
                    var content = QuestBonusToContent(tempBonus.ScaleByCount(plusBonus)).SingleOrDefault();
                    if (content == null)
                    {
                        continue;
                    }

                    // Replaces the 0 set by QuestBonusToContent with the points still needed; for
                    // example, next 300 minus current 250 gives 50.
                    content.EarsToNext = nextEarsCount - userCollectedCount;
                    sbsContent.Add(content);
                }

                if (sbsContent.Count == 1)
                {
                    bonuses.Add(sbsContent.First());
                }
                else if (sbsContent.Count == 2)
                {
                    // Choice entries built here get no TitleKey, unlike those from the scale path.
                    foreach (var content in sbsContent)
                    {
                        specialBonuses.Add(new GlobalMissionSpecialBonus
                                           {
                                               BonusId = content.BonusId,
                                               Content = new List<GlobalMissionBonusContent>() {content}
                                           });
                    }
                }
            }
        }

        public static void AddStrategyTroopsIfNeeded(ref Troops.Troops troops, QuestBonuses bonuses)
        {
            if (troops == null)
                return;

            // Pairs each troop type with the first scene object type whose support parameters
            // support it. The list is built in full before the loop, so AddTroops never runs while
            // CountByType is being enumerated.
            var list = troops.CountByType.Select(pair => new
            {
                TroopType = pair.Key,
                Count = pair.Value,
                StrategyTroopType = StaticData.Current.SceneObjectTypes.FirstOrDefault(type => type.TroopsInfo != null && type.TroopsInfo.SupportParameters != null && type.TroopsInfo.SupportParameters.Supports((TroopsTypeId) pair.Key))
            }).ToList();

            foreach (var arg in list)
            {
                // Troop types with no supporting strategy unit, or whose strategy unit is not
                // among the black market troop types, get nothing added.
                if (arg.StrategyTroopType == null) continue;
                
                if (StaticData.Current.BlackMarketData.TroopTypes == null || StaticData.Current.BlackMarketData.TroopTypes.All(type => ((int) type.TroopsTypeId != arg.StrategyTroopType.Id))) continue;
                
                // Adds one strategy unit per Capacity of multiplied ordinary units, rounded down.
                // For example, 250 units with multiplier 0.4 and capacity 20 give floor(100 / 20)
                // = 5; a result of zero adds nothing.
                int strategyTroopsCount = (int) Math.Floor(arg.Count * bonuses.StrategicUnitsMultiplier / arg.StrategyTroopType.TroopsInfo.SupportParameters.Capacity);
                if (strategyTroopsCount > 0)
                    troops.AddTroops(((TroopsTypeId) arg.StrategyTroopType.Id), ((long) strategyTroopsCount));
            }
        }

        /// <summary>
        /// Вычисление точного значения от каких чисел осуществляется плавная прибавка
        /// при накоплении координат в следующих функциях:
        /// int displayMinValue = bonus.MinBonusValue, displayMaxValue = bonus.GetMaxBonusValue()
        /// </summary>
        private static int GetNextItems(QuestBonuses bonus, long xCount)
        {
            // Returns the next collected-points value at which this reward's displayed amount
            // increases. The amount follows a linear graph from MinBonusValue at
            // MinUserCollectedCount to the maximum value at MaxUserCollectedCount, in steps of
            // BonusValueStep.
            int floorBonusValue = bonus.FloorBonusValue;
		    int minBonusValue = bonus.MinBonusValue;
		    int maxBonusValue = bonus.GetMaxBonusValue();
		    int minUserCollectedCount = bonus.MinUserCollectedCount;
		    int maxUserCollectedCount = bonus.MaxUserCollectedCount;
		    int stepBonusValue = bonus.BonusValueStep;

		    // Counts the whole bonus steps using integer division, so BonusValueStep must be
		    // non-zero or this line throws.
		    var borderBonusValue = (maxBonusValue - minBonusValue)/stepBonusValue;
		    var stepValue = ((double)stepBonusValue)/((maxBonusValue - minBonusValue));
		    // stepCountBonus is the number of points needed per bonus step. For example, bonus
		    // 10..50 in steps of 10 over points 100..500 gives 4 steps, stepValue 0.25, 100 points
		    // per step and a border at 100 + 4 * 100 = 500.
		    var stepCountBonus = ((maxUserCollectedCount-minUserCollectedCount))*stepValue;
		    var borderUserCollectedCount = minUserCollectedCount+borderBonusValue*stepCountBonus;
		    double showpoint;
         // With no points yet, a positive floor value puts the first change at point 1. Otherwise
         // the first change is at MinUserCollectedCount, or one step in when that is 0.
         if (xCount == 0)
         {
             if (floorBonusValue > 0)
             {
                 showpoint = 1;
             }
             else
             {
                 if (minUserCollectedCount == 0)
                 {
                     showpoint = stepCountBonus;
                 }
                 else
                 {
                     showpoint = minUserCollectedCount;
                 }
             }
         }
         else
         {
             // Below the start of the graph the next change is at MinUserCollectedCount. When the
             // floor equals the minimum, nothing changes there, so the next change is one step
             // later.
             if (xCount < minUserCollectedCount)
             {
                 if (floorBonusValue != minBonusValue)
                 {
                     showpoint = minUserCollectedCount;
                 }
                 else
                 {
                     showpoint = (minUserCollectedCount + stepCountBonus);
                 }
             }
             else
             {
                 // On the graph, counts completed steps plus one and multiplies by the rounded
                 // step size. In the example, 250 points gives floor(150 / 100 + 1) = 2, so
                 // showpoint = 100 + 100 * 2 = 300, while 300 points gives 400.
                 var raz = Math.Floor((xCount - minUserCollectedCount) / stepCountBonus + 1);
                 showpoint = minUserCollectedCount + Math.Round(stepCountBonus) * raz;
             }
         }

		    // Past the last whole step or at the maximum, the result is MaxUserCollectedCount,
		    // which GetNextBonusesByGraph treats as nothing left to show.
		    if (xCount > borderUserCollectedCount || xCount >= maxUserCollectedCount)
		    {
			    return maxUserCollectedCount;
           }

           // If the computed point equals the current count, the result moves one more step on;
           // the value is truncated to int.
           return Math.Abs(showpoint - xCount) < 0.0001 ? ((int)(showpoint + stepCountBonus)) : ((int)showpoint);
        }

        /// <summary>
        /// Вычисление точного значения от каких чисел осуществляется плавная прибавка
        /// при накоплении координат в следующих функциях:
        /// bonus.MinBonusValue, bonus.BonusValueStep
        /// </summary>
        private static int GetPlusBonus(QuestBonuses bonus, long xCount)
        {
            // Returns how much the reward grows at the point found by GetNextItems, using matching
            // cases. With floor 5, min 10, step 10 and points starting at 100: 0 points gives 5,
            // 50 points gives 10 - 5 = 5, and 250 points gives 10.
            int floorBonusValue = bonus.FloorBonusValue;
            int minBonusValue = bonus.MinBonusValue;
            int minUserCollectedCount = bonus.MinUserCollectedCount;
            int maxUserCollectedCount = bonus.MaxUserCollectedCount;
            int stepBonusValue = bonus.BonusValueStep;

           int result;
           if (xCount == 0)
           {
               if (floorBonusValue > 0)
               {
                   result = floorBonusValue;
               }
               else
               {
                   result = minBonusValue;
               }
           }
           else
           {
               // At or past the maximum nothing more is added; GetNextBonusesByGraph skips such
               // rewards before calling this.
               if (xCount >= maxUserCollectedCount)
               {
                   result = 0;
               }
               else
               {
                   if (xCount < minUserCollectedCount)
                   {
                       if (minBonusValue > 0 && minBonusValue != floorBonusValue)
                       {
                           result = minBonusValue - floorBonusValue;
                       }
                       else
                       {
                           result = stepBonusValue;
                       }
                   }
                   else
                   {
                       result = stepBonusValue;
                   }
               }
           }

           return result;
        }

        private static double GetGlobalMultiplier(Quest quest, QuestState state)
        {
            // Missing data yields 0, not 1, and so does a total below every key.
            if (quest == null || state == null || quest.PositiveComplitionBonus == null)
            {
                return 0;
            }

            // Walks PositiveComplitionBonus from last to first and returns the value of the first
            // entry whose key is at most BonusTotalCurrent. With keys in ascending order this is
            // the highest reached threshold: keys 0, 100 and 500 with values 1, 1.5 and 2 and a
            // total of 300 give 1.5.
            foreach (var key in quest.PositiveComplitionBonus.Reverse())
            {
                if (key.Key <= state.GlobalMissionComplition.BonusTotalCurrent)
                {
                    return key.Value;
                }
            }

            return 0;
        }

        /// <summary>
        /// Splits one reward into separate display entries: one per positive resource kind, drawing
        /// part, troop type, artifact type and item type, plus one each for experience and workers.
        /// </summary>
        private static List<GlobalMissionBonusContent> QuestBonusToContent(QuestBonuses questBonus, double globalMultiplier = 1, long nextRewardPoints = 0)
        {
            var bonuses = new List<GlobalMissionBonusContent>();

            // The whole resource block is skipped when IsNegative returns true.
            if (questBonus.Resources != null && !questBonus.Resources.IsNegative())
            {
                if (questBonus.Resources.GoldMoney > 0)
                {
                    bonuses.Add(new GlobalMissionBonusContent { Resources = Common.Resources.FromGoldMoney(questBonus.Resources.GoldMoney) });
                }

                if (questBonus.Resources.Uranium > 0)
                {
                    bonuses.Add(new GlobalMissionBonusContent { Resources = Common.Resources.FromUranium(questBonus.Resources.Uranium) });
                }

                if (questBonus.Resources.Titanite > 0)
                {
                    bonuses.Add(new GlobalMissionBonusContent { Resources = Common.Resources.FromTitanite(questBonus.Resources.Titanite) });
                }

                if (questBonus.Resources.Money > 0)
                {
                    bonuses.Add(new GlobalMissionBonusContent { Resources = Common.Resources.FromMoney(questBonus.Resources.Money) });
                }

                if (questBonus.Resources.Biochips > 0)
                {
                    bonuses.Add(new GlobalMissionBonusContent { Resources = Common.Resources.FromBiochips(questBonus.Resources.Biochips) });
                }

                if (questBonus.Resources.BlackCrystals > 0)
                {
                    bonuses.Add(new GlobalMissionBonusContent { Resources = Common.Resources.FromBlackCrystals(questBonus.Resources.BlackCrystals) });
                }
            }

            if (questBonus.DrawingParts != null && questBonus.DrawingParts.Count > 0)
            {
                foreach (DrawingPart part in questBonus.DrawingParts)
                {
                    bonuses.Add(new GlobalMissionBonusContent() {DrawingPart = part});
                }
            }

            if (questBonus.Troops != null && questBonus.Troops.Capacity(false) > 0)
            {
                foreach (var pair in questBonus.Troops.CountByType)
                {
                    bonuses.Add(new GlobalMissionBonusContent { Troops = new Troops.Troops(pair.Key, pair.Value) });
                }
            }

            if (questBonus.Experience > 0)
            {
                bonuses.Add(new GlobalMissionBonusContent { Experience = questBonus.Experience });
            }

            if (questBonus.ConstructionWorkers > 0)
            {
                bonuses.Add(new GlobalMissionBonusContent { ConstructionWorkers = questBonus.ConstructionWorkers });
            }

            if (questBonus.ArtifactTypes != null && questBonus.ArtifactTypes.Count > 0)
            {
                foreach (int type in questBonus.ArtifactTypes)
                {
                    bonuses.Add(new GlobalMissionBonusContent { ArtifactType = type });
                }
            }

            if (questBonus.Items != null && questBonus.Items.Count > 0)
            {
                // Items with the same type id are merged into one entry with summed counts; for
                // example, counts 3 and 2 of one type become a single entry of 5.
                foreach (var group in questBonus.Items.GroupBy(i => i.Type.Id))
                {
                    bonuses.Add(new GlobalMissionBonusContent { Item = new ItemObject(group.Key, group.Sum(i => i.Count)) });
                }
            }

            // Stamping runs after every entry is built, so all entries from this reward share the
            // same BonusId, Multiplier and EarsToNext.
            foreach (GlobalMissionBonusContent item in bonuses)
            {
                item.BonusId = questBonus.BonusesId;
                item.Multiplier = globalMultiplier;
                item.EarsToNext = nextRewardPoints;
            }

            return bonuses;
        }

        /// <summary>
        /// Appends to the caller's lists. All single-reward slots come first as plain entries, then
        /// each two-reward slot gives one choice entry per option with the slot's title. Slots of
        /// any other size are ignored.
        /// </summary>
        private static void BonusScaleToContent(List<SelectableBonusSlot> selectableBonuses, double multiplier, ref List<GlobalMissionBonusContent> bonuses, ref List<GlobalMissionSpecialBonus> specialBonuses)
        {
            foreach (var g in selectableBonuses.Where(s => s.Bonuses.Count == 1))
            {
                var bonus = g.Bonuses.Single();
                // Rewards flagged SkipGlobalMultiplier always get 1 instead of the mission
                // multiplier.
                var content = QuestBonusToContent(bonus, !bonus.SkipGlobalMultiplier ? multiplier : 1, 0);
                
                bonuses.AddRange(content);
            }

            foreach (var g in selectableBonuses.Where(s => s.Bonuses.Count == 2))
            {
                foreach (var bonus in g.Bonuses)
                {
                    var content = QuestBonusToContent(bonus, !bonus.SkipGlobalMultiplier ? multiplier : 1);
                    specialBonuses.Add(new GlobalMissionSpecialBonus
                                       {
                                           BonusId = bonus.BonusesId,
                                           TitleKey = g.GroupTitleKey,
                                           Content = content
                                       });
                }
            }
        }

        private static string GetGlobalMissionsEarnedBonusesStr(IEnumerable<GlobalMissionBonusContent> earnedBonuses)
        {
            // Joins the entries' ToString text, each followed by ", ", leaving a trailing
            // separator for the public overload to remove.
            return earnedBonuses.Aggregate(string.Empty, (current, globalMissionBonusContent) => current + (globalMissionBonusContent + String.Format("{0} ", ",")));
        }

        public static string GetGlobalMissionsEarnedBonusesStr(List<GlobalMissionBonusContent> earnedBonuses, List<GlobalMissionBonusContent> specialBonuses)
        {
            string bonusesStr = GetGlobalMissionsEarnedBonusesStr(earnedBonuses);

            // A null special list adds nothing.
            if (specialBonuses != null)
            {
                bonusesStr += GetGlobalMissionsEarnedBonusesStr(specialBonuses);
            }

            // Cuts from the last comma onward, which removes the trailing ", "; for example, "A,
            // B, " becomes "A, B". With no entries there is no comma, and an empty string is
            // returned.
            int index = bonusesStr.LastIndexOf(",", StringComparison.Ordinal);
            if (index >= 0)
            {
                bonusesStr = bonusesStr.Remove(index);
            }

            return bonusesStr;
        }
    }
}
