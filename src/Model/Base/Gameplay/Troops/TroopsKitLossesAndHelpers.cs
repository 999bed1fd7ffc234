/*
 * Collects troop counts per troop-type id from several sources and turns game state into fixed key
 * strings for the troops screens. GetFilteredTroops switches on a filter category and hands off to
 * a private gatherer. The gatherers read map units, cached locations, inventory items or alliance
 * wall messages and sum counts into a fresh Dictionary<int, long> through MergeDictionaries.
 * ConvertTroopsList re-keys such a dictionary by SceneObjectType and pairs totals with losses, and
 * the mutation helpers build on that result. TroopsKit and TroopsLosses are plain records tagged
 * with one-letter Json keys. TroopsLocalizationHelper picks a key string from a unit's payload,
 * movement state, order and target type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Units;
using Json;
using UnityEngine;

namespace Assets.Model.Base.Gameplay.Troops
{
    using Assets.Model.Base.Gameplay.Alliances.Data;
    using Assets.Model.Base.Gameplay.Items.Data;
    using Assets.Model.Base.Gameplay.Locations;
    using Assets.Model.Base.Gameplay.Messages.Data;
    using Assets.Model.Base.Gameplay.Static;
    using Assets.ViewModel.Base.Controls;


    /// <summary>
    /// A troop kit record holding an id, level, price, the troops it contains and an attacking
    /// flag, with each field tagged by a one-letter Json key.
    /// </summary>
    public class TroopsKit
    {
        #region Fields

        [Json("i")]
        public int Id;

        [Json("l")]
        public int Level;

        [Json("p")]
        public Assets.Model.Base.Gameplay.Common.Resources Price;

        [Json("t")]
        public Troops Troops;

        [Json("a")]
        public bool Attacking;

        #endregion
    }

    /// <summary>
    /// Troop losses together with the date they were recorded and an expiration date.
    /// </summary>
    public class TroopsLosses
    {
        #region Public Methods and Operators

        /// <summary>
        /// The two DateTime values are value types and are copied as they are. Losses is passed to
        /// the Troops constructor, so the clone gets its own Troops object instead of sharing this
        /// one's reference.
        /// </summary>
        public TroopsLosses Clone()
        {
            return new TroopsLosses { LossesDate = this.LossesDate, ExpirationDate = this.ExpirationDate, Losses = new Troops(this.Losses) };
        }

           /// <summary>
        /// Получить потери по классу.
        /// </summary>
        /// <param name="id">ID класса войск.</param>
        /// <param name="multiplier">Множитель.</param>
        /// <returns>Потери по классу.</returns>
        public int GetCountById(int id, float multiplier = 1.0f)
        {
            // CountByType is keyed by troop id, so the Where matches at most one entry and an
            // absent id sums to 0. The product is a float and is rounded away from zero. For
            // example, 5 losses × 0.5 = 2.5 becomes 3, and 3 × 0.5 = 1.5 becomes 2.
            return (int)Math.Round(this.Losses.CountByType.Where(troop => troop.Key == id).Sum(troop => troop.Value * multiplier), MidpointRounding.AwayFromZero);
        }

        #endregion

        #region Fields

        /// <summary>
        /// When these losses stop applying. Nothing in this class reads it beyond Clone.
        /// </summary>
        [Json("e")]
        public DateTime ExpirationDate;

        /// <summary>
        /// When the losses were recorded. Clone copies it unchanged.
        /// </summary>
        [Json("d")]
        public DateTime LossesDate;

        /// <summary>
        /// Per-type loss counts. GetCountById reads Losses.CountByType directly, so this field must
        /// be set before that call.
        /// </summary>
        [Json("l")]
        public Troops Losses;

        #endregion
    }

    /// <summary>
    /// Содержит методы для фильтрации списка войск пользователя.
    /// </summary>
    public class TroopsFilterHelper
    {
        #region Public Methods and Operators

        /// <summary>
        /// Получить отфильтрованный список войск по заданному критерию.
        /// </summary>
        /// <param name="user">Пользователь, на войска которго производится фильтрация.</param>
        /// <param name="filter">Критерий фильтрации.</param>
        /// <param name="settings">Настройки фильтрации.</param>
        /// <returns>Отфильтрованный список войск.</returns>
        public static Dictionary<int, long> GetFilteredTroops(UserReadContext user, TroopsFilterCategories filter, FilterSettings settings = default(FilterSettings))
        {
            // Each category maps to exactly one source. Some branches return a freshly built and
            // possibly empty dictionary, while others return null: missing message data and any
            // category not listed here. Callers must handle both outcomes.
            switch (filter)
            {
                case TroopsFilterCategories.AllFriendly:
                    {
                        return GetAllFriendlyTroops(user);
                    }

                case TroopsFilterCategories.TroopsReviewCreation:
                // Both categories return the CountByType dictionary of the user's own troops as it
                // comes from Troops.Get(), without copying it here.
                case TroopsFilterCategories.ThisUserAll:
                    {
                        return user.Troops.Get().CountByType;
                    }

                case TroopsFilterCategories.AllyUnitsAll:
                    {
                        // userId is null, so no owner check is applied. The default state filter
                        // InThisSector keeps only ally units in the current sector.
                        return GetTroops(user, UnitFilterOwnerId.Ally, TroopsOrderId.All, null);
                    }

                case TroopsFilterCategories.AllyUnit:
                    {
                        // Unlike AllyUnitsAll, this narrows to settings.OwnerId and passes the
                        // hero-squad flags on. If OwnerId is null, GetTroops skips the owner check
                        // and every ally unit in the sector counts.
                        return GetTroops(user, UnitFilterOwnerId.Ally, TroopsOrderId.All, settings.OwnerId, null, UnitFilterStateId.InThisSector, null, settings.OnlyHeroSquad, settings.WithoutHeroSquad);
                    }

                case TroopsFilterCategories.ThisUserInBunker:
                    {
                        // Only the user's own units whose order is Bunker, in this sector, with
                        // both their regular troops and their hero squads.
                        return GetTroops(user, UnitFilterOwnerId.ThisUser, TroopsOrderId.Bunker, null);
                    }

                case TroopsFilterCategories.ThisUserInOtherSector:
                    {
                        // TargetId and UnitId narrow the result when set. A null for either means
                        // no restriction on that property.
                        return GetTroops(user, UnitFilterOwnerId.ThisUser, TroopsOrderId.All, null, settings.TargetId, UnitFilterStateId.InOtherSector, settings.UnitId, settings.OnlyHeroSquad, settings.WithoutHeroSquad);
                    }

                case TroopsFilterCategories.Moving:
                    {
                        // Owner is Any, so moving units of every owner are counted unless TargetId
                        // or UnitId narrow them.
                        return GetTroops(user, UnitFilterOwnerId.Any, TroopsOrderId.All, null, settings.TargetId, UnitFilterStateId.Moving, settings.UnitId, settings.OnlyHeroSquad, settings.WithoutHeroSquad);
                    }

                case TroopsFilterCategories.AllUnitsInEmitter:
                    {
                        // No owner restriction: every unit in the matching tower or wonder
                        // location counts.
                        return GetTroopsInLocation(user, settings.TargetId, null, settings.OnlyHeroSquad, settings.WithoutHeroSquad);
                    }

                case TroopsFilterCategories.AllyUnitInEmitter:
                    {
                        // Same location lookup as AllUnitsInEmitter, but only units whose
                        // OwnerUserId equals settings.OwnerId. A null OwnerId counts every unit.
                        return GetTroopsInLocation(user, settings.TargetId, settings.OwnerId, settings.OnlyHeroSquad, settings.WithoutHeroSquad);
                    }

                case TroopsFilterCategories.EnemyInThisSector:
                    {
                        // Enemy units in the current sector. No settings are read for this
                        // category.
                        return GetTroops(user, UnitFilterOwnerId.Enemy, TroopsOrderId.All, null);
                    }

                case TroopsFilterCategories.ThisUserMissiles:
                    {
                        // Missiles come from the user's inventory items, not from map units. See
                        // GetMissileTroops.
                        return GetMissileTroops(user);
                    }

                case TroopsFilterCategories.TroopsReviewUserUnits:
                    {
                        // The message and the owner are both needed to pick one user's shared
                        // troops. If either is missing, the result is null rather than an empty
                        // dictionary.
                        if (settings.MessageId == null || settings.OwnerId == null)
                        {
                            return null;
                        }

                        // GetMessage can yield null for an id not on the alliance wall, which is
                        // handled below.
                        var message = user.Alliance.Wall.GetMessage(settings.MessageId.Value);
                        if (message == null)
                        {
                            return null;
                        }

                        // FirstOrDefault yields null when the owner shared no troops in this
                        // message. The result is then null as well.
                        var troops = message.State.SharedTroopsData.FirstOrDefault(i => i.UserId == settings.OwnerId.Value);
                        return troops == null ? null : troops.Troops.CountByType;
                    }

                case TroopsFilterCategories.TroopsReviewAllUnits:
                    {
                        if (settings.MessageId == null)
                        {
                            return null;
                        }

                        var message = user.Alliance.Wall.GetMessage(settings.MessageId.Value);
                        if (message == null)
                        {
                            return null;
                        }

                        // Unlike the per-owner case, the troops shared by every user in the
                        // message are summed into one Troops value, and its per-type counts are
                        // returned.
                        var troops = Troops.SumTroops(message.State.SharedTroopsData.Select(i => i.Troops));
                        return troops.CountByType;
                    }

                default:
                    {
                        // Categories without a branch, for example a new enum value, give null.
                        return null;
                    }
            }
        }

        /// <summary>
        /// Рассчитывает потери в отряде героя.
        /// </summary>
        /// <param name="user">Пользователь, для юнитов которого расчитываются потери.</param>
        /// <param name="messageId">Идентификатор сообщения.</param>
        /// <param name="initialCount">Начальное количество войск.</param>
        /// <param name="totalCount">Количество потерь.</param>
        public static void GetHeroSquadLossesData(UserReadContext user, long messageId, out Dictionary<int, long> initialCount, out Dictionary<int, long> totalCount)
        {
            // First throws InvalidOperationException if no message has this id. The caller must
            // pass an id that is present in user.Messages.Messages.
            var message = user.Messages.Messages.First(msg => msg.Header.Id == messageId);
            var battleResult = message.Body.BattleResult;
            // Both out values are the CountByType dictionaries of the battle result itself.
            // Nothing is copied or combined here.
            initialCount = battleResult.HeroSquadTroopsInitial.CountByType;
            totalCount = battleResult.HeroSquadTroopsLosses.CountByType;
        }

        /// <summary>
        /// Конвертирует словарь войск в словарь войск, заменяя Id на TroopsTypeId. 
        /// Используется на следующих формах: TroopsBattleReportForm, BattlePredictionForm, ResultOfCaptureForm, BattleReportForm.
        /// </summary>
        /// <param name="troops">Словарь войск.</param>
        /// <param name="looses">Словарь потерь войск.</param>
        /// <param name="usedInBattleReport">Метод вызывается из модального окна отчета по бою.</param>
        public static Dictionary<SceneObjectType, TroopsCount> ConvertTroopsList(Dictionary<int, long> troops, Dictionary<int, long> looses, bool usedInBattleReport)
        {
            // The keys come from troops when it is given and from losses otherwise. For example,
            // troops null and losses {5: 2} gives one entry for id 5 with no TotalCount. With
            // troops {5: 10} and losses {7: 1}, id 7 is dropped because only troop keys are
            // walked.
            var troopsDictionary = troops ?? looses;
            if (troopsDictionary == null)
            {
                // Both inputs null gives null, the same as an empty input does at the end.
                return null;
            }

            var result = new Dictionary<SceneObjectType, TroopsCount>();
            foreach (var troop in troopsDictionary)
            {
                var troopTemp = new TroopsCount();
                // Defaults to 0. TryGetValue also writes 0 on a miss, so an id with no recorded
                // losses reports zero losses.
                long lossesCount = 0;
                if (looses != null)
                {
                    looses.TryGetValue(troop.Key, out lossesCount);
                }

                // Losses are stored only for battle reports. Otherwise LooseCount keeps the
                // default value of a new TroopsCount.
                if (usedInBattleReport)
                {
                    troopTemp.LooseCount = lossesCount;
                }

                long totalCount;
                // TotalCount is set only when troops holds the key. When the keys came from losses
                // alone, it stays at its default.
                if (troops != null && troops.TryGetValue(troop.Key, out totalCount))
                {
                    troopTemp.TotalCount = totalCount;
                }

                // The key is the SceneObjectType that StaticData resolves for the id. Add throws
                // ArgumentException if two ids resolve to the same object type.
                result.Add(StaticData.GetObjectType(troop.Key), troopTemp);
            }

            // An empty result is reported as null, so callers test for null only and never see an
            // empty dictionary from here.
            return result.Count == 0 ? null : result;
        }

        /// <summary>
        /// Производит конвертацию войск в словарь войск того типа, который можно мутировать,
        /// заменяя Id на TroopsTypeId. 
        /// </summary>
        /// <param name="troops">Словарь войск.</param>
        /// <param name="maxAntigen">Максимально доступный для мутирования антиген.</param>
        /// <returns>Словарь типов войск с количеством.</returns>
        public static Dictionary<SceneObjectType, TroopsCount> GetAvailableForMutationTroops(Dictionary<int, long> troops, double maxAntigen)
        {
            // Passing no losses and false leaves LooseCount unset. Because the keys come from
            // troops, TotalCount is filled for every entry.
            var troopsConverted = ConvertTroopsList(troops, null, false);
            var returnDictionarry = new Dictionary<SceneObjectType, TroopsCount>();
            if (troopsConverted == null)
            {
                // Unlike ConvertTroopsList, a null or empty input gives an empty dictionary here,
                // not null.
                return returnDictionarry;
            }

            // Keeps types whose level-1 Antigen is below zero, and also NaN, which fails the >=
            // test, and that have a TotalCount. For example, Antigen -2 is kept, while 0 or 3 is
            // dropped. This matches the non-negative test in GetAvailableForMutationTroopsAmount.
            foreach (
                var troop in
                    troopsConverted.Where(
                        troop => !(troop.Key.TroopsInfo.GetLevelInfo(1).Antigen >= 0d) && troop.Value.TotalCount != null))
            {
                returnDictionarry.Add(troop.Key, troop.Value);
            }

            return returnDictionarry;
        }

        /// <summary>
        /// Рассчитывает количество доступных войск для мутации.
        /// </summary>
        /// <param name="troopAntigen">Антиген юнита.</param>
        /// <param name="maxAntigen">Макс. антиген для всех юнитов.</param>
        /// <param name="troopsAmount">Кол-во юнитов </param>
        public static long? GetAvailableForMutationTroopsAmount(double troopAntigen, double maxAntigen, long troopsAmount)
        {
            // Zero or positive antigen means the type can't be mutated, so null is returned
            // instead of an amount.
            if (troopAntigen >= 0)
            {
                return null;
            }

            // The quotient is truncated toward zero by the int cast, then made positive. For
            // example, maxAntigen 10 and troopAntigen -3 give 10 / -3 = -3.33, truncated to -3,
            // and Abs gives 3.
            var maxAmount = Mathf.Abs((int)((float)maxAntigen / (float)troopAntigen));

            // Returns the smaller of the owned amount and the affordable amount. With maxAmount 3,
            // owning 5 gives 3 and owning 2 gives 2.
            return troopsAmount > maxAmount ? maxAmount : troopsAmount;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Получает список всех дружественных юнитов.
        /// </summary>
        /// <param name="context">Пользовательский контекст.</param>
        /// <returns>Список дружественных юнитов.</returns>
        private static Dictionary<int, long> GetAllFriendlyTroops(UserReadContext context)
        {
            // GetTroops builds a new dictionary, and the user's own counts are only read as the
            // donor. The user's troop dictionary is therefore not changed by the merge.
            var friendlyReturned = GetTroops(context, UnitFilterOwnerId.Ally, TroopsOrderId.All, null);
            return MergeDictionaries(friendlyReturned, context.Troops.Get().CountByType);
        }

        /// <summary>
        /// Возвращает юнтов-ракет пользователя.
        /// </summary>
        /// <param name="user">Пользователь, его отряда которого получаем юнитов-ракет.</param>
        /// <returns>Словарь юнтов-ракет.</returns>
        private static Dictionary<int, long> GetMissileTroops(UserReadContext user)
        {
            // Keys are missile type values cast to int, and values are item counts.
            var returned = new Dictionary<int, long>();
            // Only items of the Missile kind are walked. The Where is evaluated once by the
            // foreach below.
            var missiles = user.Items.Items.Where(i => i.Type.KindId == ItemKindId.Missile);
            foreach (var missileItem in missiles)
            {
                // Missile-kind items with no Missile type have no key to count under and are
                // skipped.
                if (missileItem.Type.Missile == null)
                {
                    continue;
                }

                // Counts of items for the same missile type are summed under one key.
                if (returned.ContainsKey((int)missileItem.Type.Missile.Value))
                {
                    returned[(int)missileItem.Type.Missile.Value] += missileItem.Count;
                }
                else
                {
                    returned.Add((int)missileItem.Type.Missile.Value, missileItem.Count);
                }
            }

            return returned;
        }

        /// <summary>
        /// Получает войска в указанном секторе.
        /// </summary>
        /// <param name="context">Пользовательский контекст.</param>
        /// <param name="owner">Владелец юнита.</param>
        /// <param name="orderId">Тип приказа юнита.</param>
        /// <param name="userId">Идентификатор пользователя, владеющего юнитом.</param>
        /// <param name="targetUserId">Идентификатор пользователя, к которому задано перемещение юнита.</param>
        /// <param name="filterStateId">Состояние юнита.</param>
        /// <param name="unitId">Идентификатор юнита.</param>
        /// <param name="onlyHeroSquad">Возвращать ТОЛЬКО войска отряда героя.</param>
        /// <param name="withoutHeroSquad">Возвращать войска БЕЗ отряда героя.</param>
        /// <returns>Список войск в секторе.</returns>
        private static Dictionary<int, long> GetTroops(
            UserReadContext context,
            UnitFilterOwnerId owner,
            TroopsOrderId orderId,
            long? userId,
            long? targetUserId = null,
            UnitFilterStateId filterStateId = UnitFilterStateId.InThisSector,
            long? unitId = null,
            bool? onlyHeroSquad = null,
            bool? withoutHeroSquad = null)
        {
            // Each call builds its own dictionary, so the result never aliases a unit's counts.
            // MergeDictionaries writes into this object in place.
            var returned = new Dictionary<int, long>();
            // Unit type, state, owner relation and order are filtered by GetUnits. The ids and
            // hero-squad flags are checked in memory below.
            var units = context.Units.GetUnits(UnitFilterTypeId.Troops, filterStateId, owner, orderId);
            foreach (var unit in units)
            {
                // A set userId keeps only units owned by that user. A null userId applies no owner
                // check.
                if (userId != null && (unit.OwnerUserId != userId.GetValueOrDefault() || userId == null))
                {
                    continue;
                }

                // targetUserId and unitId work the same way. Each one that is set must match, and
                // a unit failing either is skipped.
                if ((targetUserId != null && (unit.TargetUserId != targetUserId.GetValueOrDefault() || targetUserId == null)) || (unitId != null && (unit.UnitId != unitId.GetValueOrDefault() || unitId == null)))
                {
                    continue;
                }

                if (unit.TroopsPayload.Troops != null)
                {
                    // Regular troops are added unless onlyHeroSquad is true. Both null and false
                    // count as "not only hero squad".
                    if ((onlyHeroSquad != null && !onlyHeroSquad.Value) || onlyHeroSquad == null)
                    {
                        // MergeDictionaries returns the same object it received, so this
                        // assignment keeps the same dictionary.
                        returned = MergeDictionaries(returned, unit.TroopsPayload.Troops.CountByType);
                    }
                }

                // Hero-squad troops are added when withoutHeroSquad isn't true, the squad isn't
                // empty, and onlyHeroSquad isn't false. For example, only=true gives squads alone,
                // without=true gives regular troops alone, and both null gives both. Setting both
                // to true gives an empty result.
                if ((withoutHeroSquad == null || !withoutHeroSquad.Value) && !unit.TroopsPayload.HeroSquadIsNullOrEmpty)
                {
                    if ((onlyHeroSquad != null && onlyHeroSquad.Value) || onlyHeroSquad == null)
                    {
                        returned = MergeDictionaries(returned, unit.TroopsPayload.HeroSquad.Troops.CountByType);
                    }
                }
            }

            return returned;
        }

        /// <summary>
        /// Получает войска в эмиттере.
        /// </summary>
        /// <param name="user">Пользователь, для которого получаем войска.</param>
        /// <param name="targetUserId">Идентификатор локации.</param>
        /// <param name="ownerId">Идентификатор владельца.</param>
        /// <param name="onlyHeroSquad">Возвращать ТОЛЬКО войска отряда героя.</param>
        /// <param name="withoutHeroSquad">Возвращать войска БЕЗ отряда героя.</param>
        /// <returns>Список войск в эмиттере.</returns>
        private static Dictionary<int, long> GetTroopsInLocation(
            UserReadContext user,
            long? targetUserId, 
            long? ownerId,
            bool? onlyHeroSquad = null,
            bool? withoutHeroSquad = null)
        {
            // Every early exit returns this empty dictionary, never null.
            var returned = new Dictionary<int, long>();
            // With no target there is no location to match.
            if (targetUserId == null)
            {
                return returned;
            }

            // Only locations already in the cache are searched. Nothing is loaded here.
            var locations = user.Locations.CachedLocations;

            // A location qualifies only if it is a tower the user's alliance occupies or the
            // alliance's occupied wonder. Its Id must also equal the absolute target id, so a
            // target of -42 and one of 42 both match location 42.
            var location =
                locations.FirstOrDefault(
                    l =>
                        ((l.GameData.TowerData != null
                            && user.Alliance.Towers.OccupiedTowerIds.Contains(l.Id))
                        || (l.GameData.WonderData != null
                            && user.Alliance.OccupiedWonderId != null
                            && user.Alliance.OccupiedWonderId.Value == l.Id)) && l.Id == Math.Abs(targetUserId.Value));

            // Not found or not held by the alliance gives an empty dictionary.
            if (location == null)
            {
                return returned;
            }

            // A null ownerId keeps every unit in the location. Otherwise only units with that
            // OwnerUserId are kept.
            var units = location.GameData.WorldData.Units.Where(u => ownerId == null || (u.OwnerUserId == ownerId.GetValueOrDefault() && ownerId != null));

            foreach (var unit in units)
            {
                // A unit without a payload or regular troops is skipped whole, including its hero
                // squad. GetTroops, by contrast, can still count a squad for such a unit.
                if (unit.TroopsPayload == null || unit.TroopsPayload.Troops == null)
                {
                    continue;
                }

                if (unit.TroopsPayload.Troops != null)
                {
                    // Same rule as in GetTroops: regular troops are added unless onlyHeroSquad is
                    // true.
                    if ((onlyHeroSquad != null && !onlyHeroSquad.Value) || onlyHeroSquad == null)
                    {
                        returned = MergeDictionaries(returned, unit.TroopsPayload.Troops.CountByType);
                    }
                }

                // Same hero-squad rule as in GetTroops, so the two gatherers return matching
                // splits for the same flags.
                if ((withoutHeroSquad == null || !withoutHeroSquad.Value) && !unit.TroopsPayload.HeroSquadIsNullOrEmpty)
                {
                    if ((onlyHeroSquad != null && onlyHeroSquad.Value) || onlyHeroSquad == null)
                    {
                        returned = MergeDictionaries(returned, unit.TroopsPayload.HeroSquad.Troops.CountByType);
                    }
                }
            }

            return returned;
        }

        /// <summary>
        /// Объединяет два словаря.
        /// </summary>
        /// <param name="returnedArray">Возвращаемый массив.</param>
        /// <param name="donorArray">Массив-донор.</param>
        /// <returns>Возвращаемый словарь.</returns>
        private static Dictionary<int, long> MergeDictionaries(Dictionary<int, long> returnedArray, Dictionary<int, long> donorArray)
        {
            // Adds donor counts into returnedArray in place and sums on shared keys. The donor
            // isn't changed. For example, {1: 5} merged with {1: 2, 3: 4} gives {1: 7, 3: 4}. A
            // null donor makes the foreach throw.
            foreach (var kvp in donorArray)
            {
                if (!returnedArray.ContainsKey(kvp.Key))
                {
                    returnedArray.Add(kvp.Key, kvp.Value);
                }
                else
                {
                    returnedArray[kvp.Key] += kvp.Value;
                }
            }

            return returnedArray;
        }

        #endregion

        /// <summary>
        /// Настройки фильтра войск.
        /// </summary>
        public struct FilterSettings
        {
            #region Fields

            /// <summary>
            /// Идентификатор владельца юнита.
            /// </summary>
            public long? OwnerId;

            /// <summary>
            /// Идентификатор юнита.
            /// </summary>
            public long? UnitId;

            /// <summary>
            /// Идентификатор юнита цели.
            /// </summary>
            public long? TargetId;

            /// <summary>
            /// Идентификатор сообщения.
            /// </summary>
            public long? MessageId;

            /// <summary>
            /// Тип владельца юнита.
            /// </summary>
            public MapObjectTypeId MapObjTypeId;

            /// <summary>
            /// Тень юнита.
            /// </summary>
            public bool IsShadow;

            /// <summary>
            /// Позиция на карте.
            /// </summary>
            public MapPos OwnerMapPos;

            /// <summary>
            /// Возвращать ТОЛЬКО войска отряда героя.
            /// </summary>
            public bool? OnlyHeroSquad;

            /// <summary>
            /// Возвращать войска БЕЗ отряда героя.
            /// </summary>
            public bool? WithoutHeroSquad;
            #endregion
        }

        /// <summary>
        /// Содержит данные по фильтрации войск.
        /// </summary>
        public struct Filter
        {
            #region Fields

            /// <summary>
            /// Категория фильтра.
            /// </summary>
            public TroopsFilterCategories CategoryFilter;

            /// <summary>
            /// Тип войск.
            /// </summary>
            public TroopsKindId? KindIdfilter;

            #endregion
        }
    }

    /// <summary>
    /// Maps unit payloads, movement state, orders, filter categories and troop groups to fixed key
    /// strings for display.
    /// </summary>
    public static class TroopsLocalizationHelper
    {
        #region Public Methods

        /// <summary>
        /// The checks run in priority order: trading units first, then units moving back, then the
        /// order itself. The last step dereferences TroopsPayload, so a unit reaching it must have
        /// one.
        /// </summary>
        public static string GetMovingUnitOrderIdTitle(Unit unit)
        {
            // A caravan gets its own key, chosen by whether it is going out or coming back.
            if (unit.TradingPayload != null)
            {
                return unit.StateMovingBack != null
                           ? "forms-commandCenter-movingUnits-caravanReturns"
                           : "forms-commandCenter-movingUnits-caravan";
            }

            // A unit moving back to target 0 shows the Reinforcement title rather than the return
            // title. This test must come before the general moving-back test at 588.
            if (unit.StateMovingBack != null && unit.TargetUserId == 0)
            {
                return GetOrderIdTitle(TroopsOrderId.Reinforcement);
            }

            if (unit.StateMovingBack != null)
            {
                return "forms-common-troopsOrderIdReturn";
            }

            // Any order not covered by GetOrderIdTitle yields an empty string here.
            return GetOrderIdTitle(unit.TroopsPayload.Order);
        }

        /// <summary>
        /// Six orders have keys. Any other value, MissileStrike1 included, gives string.Empty.
        /// </summary>
        public static string GetOrderIdTitle(TroopsOrderId orderId)
        {
            switch (orderId)
            {
                case TroopsOrderId.Reinforcement:
                    {
                        return "forms-common-troopsOrderIdReinforcement";
                    }

                case TroopsOrderId.Robbery:
                    {
                        return "forms-common-troopsOrderIdRobbery";
                    }

                case TroopsOrderId.Intelligence:
                    {
                        return "forms-common-troopsOrderIdIntelligence";
                    }

                case TroopsOrderId.Bunker:
                    {
                        return "forms-common-troopsOrderIdBunker";
                    }

                case TroopsOrderId.Return:
                    {
                        return "forms-common-troopsOrderIdReturn";
                    }

                case TroopsOrderId.Occupation:
                    {
                        return "forms-common-troopsOrderIdOccupation";
                    }

                default:
                    {
                        return string.Empty;
                    }
            }
        }

        /// <summary>
        /// A null filter gives the generic no-troops key. Four categories have their own keys, and
        /// every other category falls through to the same generic key at the end.
        /// </summary>
        public static string GetEmptyListText(TroopsFilterCategories? filter)
        {
            if (filter == null)
            {
                return "forms-commandCenter-NoTroops";
            }

            if (filter != null)
            {
                switch (filter.Value)
                {
                    case TroopsFilterCategories.ThisUserInBunker:
                        {
                            return "forms-bunker-empty";
                        }

                    case TroopsFilterCategories.ThisUserAll:
                        {
                            return "forms-troopsInfo-thisUserAllTroops-empty";
                        }

                    case TroopsFilterCategories.AllFriendly:
                        {
                            return "forms-troopsInfo-allFriendlyTroopsInSector-empty";
                        }

                    case TroopsFilterCategories.AllyUnitsAll:
                        {
                            return "forms-commandCenter-tabTroopsInSector-emptyAllyUnitsList";
                        }
                }
            }

            return "forms-commandCenter-NoTroops";
        }

        /// <summary>
        /// The key depends first on the target type. For UserOrLocation, a non-negative
        /// TargetUserId is a user target, and a negative one is an emitter or deposit chosen by
        /// isEmitter. RaidLocation has its own branch, and any other type throws.
        /// </summary>
        public static string GetMovingUnitTargetTitle(bool isCurrentUser, Unit unit, bool isEmitter)
        {
            switch (unit.TargetTypeId)
            {
                case MapObjectTypeId.UserOrLocation:
                    {
                        if (unit.TargetUserId >= 0)
                        {
                            // For caravans, "from" is chosen when the caravan is coming back or
                            // belongs to another user than AppModel.UserId. Otherwise "to" is
                            // chosen.
                            if (unit.TradingPayload != null)
                            {
                                return unit.StateMovingBack != null || unit.OwnerUserId != AppModel.UserId
                                           ? "forms-commandCenter-movingCaravans-from"
                                           : "forms-commandCenter-movingCaravans-to";
                            }

                            // A unit that is neither a caravan nor carries troops has no title
                            // here and raises an exception.
                            if (unit.TroopsPayload == null)
                            {
                                throw new Exception("MovingUnit: underfined unit aim");
                            }

                            // Another user's units heading to the current user get reinforcement
                            // or attack titles. Other orders fall through to the checks below.
                            if (unit.OwnerUserId != AppModel.UserId && unit.TargetUserId == AppModel.UserId)
                            {
                                if (unit.TroopsPayload.Order == TroopsOrderId.Reinforcement)
                                {
                                    return "forms-commandCenter_movingItemTitle_Reinforcement";
                                }

                                if (unit.TroopsPayload.Order == TroopsOrderId.Occupation
                                    || unit.TroopsPayload.Order == TroopsOrderId.Robbery
                                    || unit.TroopsPayload.Order == TroopsOrderId.Intelligence
                                    || unit.TroopsPayload.Order == TroopsOrderId.MissileStrike1)
                                {
                                    return "forms-commandCenter_movingItemTitle_Attack";
                                }
                            }

                            // This is tested before the specific orders, so any returning unit
                            // gets the recall title whatever its order was. isCurrentUser selects
                            // the wording.
                            if (unit.TroopsPayload.Order == TroopsOrderId.Return || unit.StateMovingBack != null)
                            {
                                return isCurrentUser
                                           ? "forms-commandCenter-movingUnitsFromBunker"
                                           : "forms-commandCenter-movingUnitsRecallFromUser";
                            }

                            if (unit.TroopsPayload.Order == TroopsOrderId.Robbery)
                            {
                                return isCurrentUser
                                           ? "forms-commandCenter-movingUnitsRaidFromUser"
                                           : "forms-commandCenter-movingUnitsRaidToUser";
                            }

                            if (unit.TroopsPayload.Order == TroopsOrderId.Occupation)
                            {
                                return isCurrentUser
                                           ? "forms-commandCenter-movingUnitsInvasionFromUser"
                                           : "forms-commandCenter-movingUnitsInvasionToUser";
                            }

                            if (unit.TroopsPayload.Order == TroopsOrderId.Intelligence)
                            {
                                return "forms-commandCenter-movingUnitsEspionageToUser";
                            }

                            if (unit.TroopsPayload.Order == TroopsOrderId.Reinforcement)
                            {
                                return "forms-commandCenter-movingUnitsReinforcementsToUser";
                            }

                            if (unit.TroopsPayload.Order == TroopsOrderId.Bunker)
                            {
                                return "forms-commandCenter-movingUnitsToBunker";
                            }

                            // Orders not matched above, for example MissileStrike1 sent by the
                            // current user, get the generic unit-to-user key.
                            return "forms-commandCenter-movingUnitsUnitToUser";
                        }

                        // A negative TargetUserId with isEmitter set covers emitters.
                        // TroopsPayload is read without a null check from here on.
                        if (isEmitter)
                        {
                            if (unit.TroopsPayload.Order == TroopsOrderId.Reinforcement
                                && unit.StateMovingBack == null)
                            {
                                return "forms-commandCenter-movingUnitsReinforcementsToEmitter";
                            }

                            if (unit.TroopsPayload.Order == TroopsOrderId.Intelligence
                                && unit.StateMovingBack == null)
                            {
                                return "forms-commandCenter-movingUnitsEspionageToEmitter";
                            }

                            // Any other order toward an emitter reads as a raid while going out
                            // and as a recall once moving back.
                            return unit.StateMovingBack == null
                                       ? "forms-commandCenter-movingUnitsRaidToEmitter"
                                       : "forms-commandCenter-movingUnitsRecallFromEmitter";
                        }

                        // On the deposit path, moving back is tested first, so a returning unit
                        // always gets the recall key whatever its order.
                        if (unit.StateMovingBack != null)
                        {
                            return "forms-commandCenter-movingUnitsRecallFromDeposit";
                        }

                        if (unit.TroopsPayload.Order == TroopsOrderId.Reinforcement)
                        {
                            return "forms-commandCenter-movingUnitsReinforcementsToDeposit";
                        }

                        if (unit.TroopsPayload.Order == TroopsOrderId.Intelligence)
                        {
                            return "forms-commandCenter-movingUnitsEspionageToDeposit";
                        }

                        // Every remaining order sent to a deposit is titled as a raid.
                        return "forms-commandCenter-movingUnitsRaidToDeposit";
                    }

                // Only an outgoing reinforcement gets its own key. All other orders are a raid
                // going out or a recall coming back.
                case MapObjectTypeId.RaidLocation:
                    {
                        if (unit.TroopsPayload.Order == TroopsOrderId.Reinforcement && unit.StateMovingBack == null)
                        {
                            return "forms-commandCenter-movingUnitsReinforcementsToLocation";
                        }

                        return unit.StateMovingBack == null
                                   ? "forms-commandCenter-movingUnitsRaidToLocation"
                                   : "forms-commandCenter-movingUnitsRecallFromLocation";
                    }

                default:
                    {
                        // Any target type other than UserOrLocation and RaidLocation is rejected
                        // with an exception.
                        throw new Exception("Underfined MapObjectType");
                    }
            }
        }

        /// <summary>
        /// Six friendly categories share one title path. isEmitter wins over targetId there.
        /// Otherwise a negative targetId means a location, so -5 gives the location title, while
        /// null or 7 gives the friendly-in-sector title.
        /// </summary>
        public static string GetTroopsInfoTitle(TroopsFilterCategories filter, Unit unit, long? targetId = null, bool isEmitter = false)
        {
            switch (filter)
            {
                case TroopsFilterCategories.AllFriendly:
                case TroopsFilterCategories.ThisUserAll:
                case TroopsFilterCategories.AllyUnitsAll:
                case TroopsFilterCategories.AllyUnit:
                case TroopsFilterCategories.ThisUserInOtherSector:
                case TroopsFilterCategories.AllyUnitInEmitter:
                    {
                        if (isEmitter)
                        {
                            return "forms-emitter-unitsTab-reinforcementUnit";
                        }
                        return targetId != null && (targetId != null && targetId.Value < 0)
                            ? "forms-troopsInfo-title-troopsInLocation"
                            : "forms-commandCenter-inSectorFriendlyTroops";
                    }

                case TroopsFilterCategories.AllUnitsInEmitter:
                    {
                        return "forms-troopsInfo-troopsInEmitter";
                    }

                case TroopsFilterCategories.ThisUserInBunker:
                    {
                        return "forms-commandCenter-inSectorTroopsInBunker";
                    }

                case TroopsFilterCategories.Moving:
                    {
                        // Moving needs a unit for its title. With a null unit the switch breaks
                        // and string.Empty is returned, the same as for categories not listed.
                        if (unit != null)
                        {
                            return GetMovingUnitOrderIdTitle(unit);
                        }

                        break;
                    }
            }

            return string.Empty;
        }

        /// <summary>
        /// Each of six troop groups has a key, and any other value gives string.Empty.
        /// </summary>
        public static string GetTroopsGroupIdTitle(TroopsGroupId groupId)
        {
            switch (groupId)
            {
                case TroopsGroupId.Infantry:
                    {
                        return "forms-formChoseTroops_infantry";
                    }

                case TroopsGroupId.Armoured:
                    {
                        return "forms-formChoseTroops_armoured";
                    }

                case TroopsGroupId.Artillery:
                    {
                        return "forms-formChoseTroops_artillery";
                    }

                case TroopsGroupId.Aerospace:
                    {
                        return "forms-formChoseTroops_aviation";
                    }

                case TroopsGroupId.Robots:
                    {
                        return "controls-common-troopsList-troopsListControl_eliteDef";
                    }

                case TroopsGroupId.Missile:
                    {
                        return "forms-formChoseTroops_missiles";
                    }

                default:
                    {
                        return string.Empty;
                    }
            }
        }

        #endregion
    }
}
