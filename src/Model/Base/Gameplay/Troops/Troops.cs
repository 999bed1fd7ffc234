/*
 * Holds an army as a map from troop type id to unit count, with the arithmetic on it: adding,
 * removing with or without errors, scaling, summing and comparing. Every add goes through
 * AddTroops(int, long), which drops non-positive counts and holds the hero unit at exactly one, so
 * the copy constructor, From and the static helpers follow the same rules. The static variants
 * copy their input first and change only the copy. Kind and shadow queries look each type id up in
 * StaticData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Json;
using Assets.Model.Base.Common.Errors;

namespace Assets.Model.Base.Gameplay.Troops
{
    public class Troops
    {
        /// <summary>
        /// Keyed by troop type id as an int, with unit counts as values. Counts written through
        /// AddTroops are always positive, but the field is public and deserialized, so other values
        /// can still appear; IsNegative and IsHuge detect them.
        /// </summary>
        [JsonAttribute("t")]
        public Dictionary<int, long> CountByType = new Dictionary<int, long>();

        public Troops()
        {
        }

        /// <summary>
        /// Copies by re-adding each entry, so the copy gets its own dictionary, non-positive
        /// entries are dropped and a hero entry becomes 1. A null argument gives an empty army.
        /// </summary>
        public Troops(Troops troops)
        {
            AddTroops(troops);
        }

        public Troops(TroopsTypeId typeId, long count)
        {
            AddTroops(typeId, count);
        }

        public Troops(int typeId, long count)
        {
            AddTroops(typeId, count);
        }

        public bool IsEmpty
        {
            // Only this member tolerates a null dictionary; the others dereference CountByType
            // directly.
            get { return CountByType == null || CountByType.Count == 0; }
        }

        public bool ContainsHeroTroop
        {
            // Tests only whether the key is present, not its count.
            get { return CountByType.ContainsKey((int)TroopsTypeId.HeroUnit1); }
        }


        public Troops Clone()
        {
            return new Troops(this);
        }

        public bool IsInvalid()
        {
            // True when any count is below zero or above 999,999,999.
            return IsNegative() || IsHuge();
        }

        public bool IsNegative()
        {
            return CountByType.Any(t => t.Value < 0);
        }

        public bool IsHuge()
        {
            return CountByType.Any(t => t.Value > 999999999);
        }

        public long Get(TroopsTypeId troopsTypeId)
        {
            long count;
            // An absent type leaves count at its default, so the result is 0.
            CountByType.TryGetValue((int)troopsTypeId, out count);
            return count;
        }

        /// <summary>
        /// Entries are copied straight into the result dictionary, bypassing AddTroops, so counts
        /// are kept exactly as stored.
        /// </summary>
        public Troops GetTroopsOfKind(TroopsKindId kind)
        {
            var res = new Troops();
            foreach (var pair in CountByType)
            {
                if (StaticData.GetObjectType(pair.Key).TroopsInfo.KindId == kind)
                    res.CountByType.Add(pair.Key, pair.Value);
            }
            return res;
        }

        /// <summary>
        /// Определяет, состоит ли армия из единиц одного типа.
        /// </summary>
        /// <returns>Если армия состоит из единиц одного типа - вернёт данный тип. В противном случае - вернёт null.</returns>
        public TroopsKindId? GetKindId()
        {
            // An empty army has no kind. Example: with types of kinds A, A and B, the first sets
            // kind to A, the second matches and the third differs, so the result is null.
            if (CountByType.Count == 0)
                return null;
            TroopsKindId? kind = null;
            foreach (var pair in CountByType)
            {
                var tempKind = StaticData.GetObjectType(pair.Key).TroopsInfo.KindId;
                if (!kind.HasValue)
                    kind = tempKind;
                else if (kind.Value != tempKind)
                    return null;
            }
            return kind;
        }

        public bool IsAllShadowTroops
        {
            // All returns true for an empty army, so an empty army counts as all shadow, while
            // IsAnyShadowTroops returns false for it.
            get { return CountByType.Keys.All(typeId => StaticData.GetObjectType(typeId).TroopsInfo.IsShadow); }
        }

        public bool IsAnyShadowTroops
        {
            get { return CountByType.Keys.Any(typeId => StaticData.GetObjectType(typeId).TroopsInfo.IsShadow); }
        }

        public static Troops AddTroops(Troops initial, Troops added)
        {
            // initial is copied first, so neither argument is changed.
            var result = new Troops(initial);
            result.AddTroops(added);
            return result;
        }

        public void AddTroops(Troops troops)
        {
            if (troops == null) return;

            foreach (var pair in troops.CountByType)
                AddTroops(pair.Key, pair.Value);
        }

        public Troops AddTroops(TroopsTypeId typeId, long count)
        {
            return AddTroops((int)typeId, count);
        }

        /// <summary>
        /// Core add. Counts of zero or below change nothing. The hero unit is set to 1 rather than
        /// added, so adding 5 heroes to an army with none or with one still leaves 1. Returns this
        /// for chaining.
        /// </summary>
        public Troops AddTroops(int typeId, long count)
        {
            if (count <= 0) return this;

            if (typeId == (int)TroopsTypeId.HeroUnit1)
            {
                CountByType[typeId] = 1;
                return this;
            }

            if (!CountByType.ContainsKey(typeId))
                CountByType[typeId] = count;
            else
                CountByType[typeId] += count;
            return this;
        }

        public Troops AddTroopsSequence(Dictionary<int, long> troops)
        {
            // Returns null on null input, unlike the void AddTroops(Troops), so a caller that
            // chains on the result has to check it.
            if (troops == null) return null;

            int dictLength = troops.Count;
            // Walks the keys by index with ElementAt and adds each entry through AddTroops, so it
            // filters the same way.
            for (int i = 0; i < dictLength; i++)
            {
                var key = troops.Keys.ElementAt(i);
                this.AddTroops(troops.Keys.ElementAt(i), troops[key]);
            }
            return this;
        }

        /// <summary>
        /// Sums through AddTroops, so several armies that each contain the hero still give a hero
        /// count of 1.
        /// </summary>
        public static Troops SumTroops(IEnumerable<Troops> troopsList)
        {
            var result = new Troops();
            foreach (Troops t in troopsList)
            {
                result.AddTroops(t);
            }
            return result;
        }

        /// <summary>
        /// Takes from this army as much of each requested type as it holds and returns the part
        /// that could not be removed. Example: this army holds 5 of type 3 and 8 are requested, so
        /// type 3 is deleted here and the result holds 3 of type 3.
        /// </summary>
        public Troops RemoveAsManyAsPossible(Troops troops)
        {
            var result = new Troops();

            foreach (var pair in troops.CountByType)
                result.AddTroops(RemoveAsManyAsPossible(pair.Key, pair.Value));

            return result;
        }

        private Troops RemoveAsManyAsPossible(int id, long count)
        {
            var result = new Troops();
            // For an absent type the whole request is the shortfall. The shortfall goes through
            // AddTroops, so a request of zero or less leaves nothing in the result.
            if (!CountByType.ContainsKey(id))
            {
                result.AddTroops(id, count);
                return result;
            }

            // Clamps the request to what is held and records the difference; the equality branch
            // below then deletes the key, so no zero entry remains.
            if (CountByType[id] < count)
            {
                result.AddTroops(id, count - CountByType[id]);
                count = CountByType[id];
            }

            if (CountByType[id] == count)
            {
                CountByType.Remove(id);
                return result;
            }

            CountByType[id] -= count;
            return result;
        }

        /// <summary>
        /// Non-positive requested counts are ignored, and each positive one needs its type present
        /// with at least that count. Passing the army itself always succeeds.
        /// </summary>
        public bool CanRemove(Troops troops)
        {
            if (ReferenceEquals(this, troops))
                return true;

            foreach (var pair in troops.CountByType)
            {
                if (pair.Value <= 0)
                    continue;

                long count;
                if (!CountByType.TryGetValue(pair.Key, out count) || count < pair.Value)
                    return false;
            }
            return true;
        }

        public void RemoveStrategyTroops()
        {
            // Keys are copied into a list so that entries can be removed inside the loop.
            var keys = CountByType.Keys.ToList();
            foreach (var key in keys)
            {
                if(((TroopsTypeId)key).IsStrategyUnit())
                    CountByType.Remove(key);
            }

        }

        /// <summary>
        /// Works on a copy, so if an exception is thrown, initial is left untouched.
        /// </summary>
        public static Troops RemoveTroops(Troops initial, Troops removed)
        {
            var result = new Troops(initial);
            result.RemoveTroops(removed);
            return result;
        }

        /// <summary>
        /// Works like RemoveTroops on a copy, but never throws for missing types or too few units.
        /// </summary>
        public static Troops RemoveTroopsSafe(Troops initial, Troops removed)
        {
            var result = new Troops(initial);
            result.RemoveTroopsSafe(removed);
            return result;
        }

        public void RemoveTroops(Troops troops)
        {
            RemoveTroops(troops, /*error*/true);
        }

        public void RemoveTroopsSafe(Troops troops)
        {
            RemoveTroops(troops, /*error*/false);
        }

        private void RemoveTroops(Troops troops, bool error)
        {
            // With error set, a throw can happen partway through, and types processed before it
            // stay removed from this army.
            foreach (var pair in troops.CountByType)
                RemoveTroops(pair.Key, pair.Value, error);
        }

        private void RemoveTroops(int sceneObjectTypeId, long count, bool error)
        {
            // For a missing type this throws ClientLogicException with Generic_TroopsWrongCount,
            // or skips the type in safe mode.
            if (!CountByType.ContainsKey(sceneObjectTypeId))
            {
                if (error)
                    throw new ClientLogicException(ErrorCode.Generic_TroopsWrongCount,
                        "Unable to remove more troops than exists (needed {0} of {1} type, found 0)",
                        count, sceneObjectTypeId);
                return;
            }

            // When too few units are held, this throws, or in safe mode clamps the count so the
            // entry is deleted below. Example: holding 4 and safely removing 6 sets count to 4 and
            // deletes the key.
            if (CountByType[sceneObjectTypeId] < count)
            {
                if (error)
                    throw new ClientLogicException(ErrorCode.Generic_TroopsWrongCount,
                        "Unable to remove more troops than exists (needed {0} of {1} type, found {2})",
                        count, sceneObjectTypeId, CountByType[sceneObjectTypeId]);

                count = CountByType[sceneObjectTypeId];
            }

            // An exact match deletes the key, so the dictionary keeps no zero counts.
            if (CountByType[sceneObjectTypeId] == count)
            {
                CountByType.Remove(sceneObjectTypeId);
                return;
            }

            CountByType[sceneObjectTypeId] -= count;
        }

        /// <summary>
        /// Scales each count with Math.Round, which by default rounds halves to even: 7 × 0.5 = 3.5
        /// gives 4, and 5 × 0.5 = 2.5 gives 2. Counts that reach 0 are removed, and the hero is
        /// left unscaled.
        /// </summary>
        public void ScaleTroops(double coef)
        {
            // Factors within 0.0001 of 1 are treated as exactly 1, and the loop is skipped.
            if (Math.Abs(coef - 1.0) < 0.0001)
                return;

            var keys = CountByType.Keys.ToList();
            foreach (var key in keys)
            {
                if (key == (int)TroopsTypeId.HeroUnit1)
                    continue;
                long newCount = (long)Math.Round(CountByType[key] * coef);
                if (newCount == 0)
                    CountByType.Remove(key);
                else
                    CountByType[key] = newCount;
            }
        }

        public static Troops ScaleTroops(Troops troops, double coef)
        {
            var result = new Troops(troops);
            result.ScaleTroops(coef);
            return result;
        }

        /// <summary>
        /// Same as ScaleTroops, but the cast truncates toward zero: 7 × 0.5 gives 3, and 1 × 0.9
        /// gives 0, so that type is removed.
        /// </summary>
        public void ScaleTroopsNoRound(double coef)
        {
            if (Math.Abs(coef - 1.0) < 0.0001)
                return;

            var keys = CountByType.Keys.ToList();
            foreach (var key in keys)
            {
                if (key == (int)TroopsTypeId.HeroUnit1)
                    continue;
                long newCount = (long)(CountByType[key] * coef);
                if (newCount == 0)
                    CountByType.Remove(key);
                else
                    CountByType[key] = newCount;
            }
        }

        public static Troops ScaleTroopsNoRound(Troops troops, double coef)
        {
            var result = new Troops(troops);
            result.ScaleTroopsNoRound(coef);
            return result;
        }

        /// <summary>
        /// Built through AddTroops, so a count of zero or less gives an empty army and a hero count
        /// becomes 1.
        /// </summary>
        public static Troops From(int sceneObjectType, long count)
        {
            var result = new Troops();
            result.AddTroops(sceneObjectType, count);
            return result;
        }

        public static Troops From(TroopsTypeId sceneObjectType, long count)
        {
            var result = new Troops();
            result.AddTroops(sceneObjectType, count);
            return result;
        }

        /// <summary>
        /// Sums the units across all types. The hero is stored as 1, so excluding it subtracts 1:
        /// one hero plus 10 other units gives 11, or 10 with excludeHeroTroop.
        /// </summary>
        public long Capacity(bool excludeHeroTroop = false)
        {
            long capacity = 0;
            foreach (var count in CountByType.Values)
            {
                capacity += count;
            }
            if (excludeHeroTroop && CountByType.ContainsKey((int)TroopsTypeId.HeroUnit1))
                capacity--;

            return capacity;
        }


        /// <summary>
        /// Equal when both hold the same number of types and each of the other army's counts
        /// matches; a type absent here reads as 0 through TryGetValue.
        /// </summary>
        public bool Equals(Troops troops)
        {
            if (CountByType.Count != troops.CountByType.Count)
                return false;
            foreach (var pair in troops.CountByType)
            {
                long count;
                CountByType.TryGetValue(pair.Key, out count);
                if (count != pair.Value)
                    return false;
            }
            return true;
        }
    }
}
