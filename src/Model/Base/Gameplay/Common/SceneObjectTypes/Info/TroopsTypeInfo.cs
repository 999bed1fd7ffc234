/*
 * Extension and helper methods turn TroopsGroupId and TroopsKindId values into sprite names, plain
 * names and localized labels. The data classes describe a troop type as read from JSON under the
 * short attribute keys. A TroopsTypeInfo holds a group, a kind and an array of TroopsLevelInfo,
 * each carrying BattleParameters with a per-group defence list. SupportParameters describes units
 * that boost other troop types, and derives its maximum bonuses from the largest list entry times
 * Capacity. The helpers differ on values they don't list: some return null or an empty string, one
 * falls back to the infantry label and some throw.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Troops;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    public static class TroopsGroupIdExt
    {
        /// <summary>
        /// Only the four base groups have a sprite. Every other value, including the second
        /// variants, Robots, Bugs, Missile and Hero, returns null, so callers must check for it.
        /// </summary>
        public static string GetSpriteName(this TroopsGroupId troopsGroupId)
        {
            switch (troopsGroupId)
            {
                case TroopsGroupId.Infantry:
                    return "TDRu_icon_unit_info_1";
                case TroopsGroupId.Armoured:
                    return "TDRu_icon_unit_info_2";
                case TroopsGroupId.Artillery:
                    return "TDRu_icon_unit_info_4";
                case TroopsGroupId.Aerospace:
                    return "TDRu_icon_unit_info_3";
            }
            return null;
        }

        /// <summary>
        /// Each base group and its second variant map to the same name. Hero has a name here
        /// although GetSpriteName gives it none, and any unlisted value gives an empty string
        /// rather than an exception.
        /// </summary>
        public static string GetName(this TroopsGroupId troopsGroupId)
        {
            switch (troopsGroupId)
            {
                case TroopsGroupId.Infantry:
                case TroopsGroupId.Infantry2:
                    return "Infantry";
                case TroopsGroupId.Artillery:
                case TroopsGroupId.Artillery2:
                    return "Artillery";
                case TroopsGroupId.Armoured:
                case TroopsGroupId.Armoured2:
                    return "Armoured";
                case TroopsGroupId.Aerospace:
                case TroopsGroupId.Aerospace2:
                    return "Aerospace";
                case TroopsGroupId.Robots:
                    return "Robots";
                case TroopsGroupId.Bugs:
                    return "Bugs";
                case TroopsGroupId.Missile:
                    return "Missile";
                case TroopsGroupId.Hero:
                    return "Hero";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Labels come from Localizer.Instance. Hero and any other unlisted value fall through to
        /// the infantry key, so they show the infantry label instead of failing.
        /// </summary>
        public static string GetLocalizedName(this TroopsGroupId troopsGroupId)
        {
            switch (troopsGroupId)
            {
                case TroopsGroupId.Infantry:
                case TroopsGroupId.Infantry2:
                    return Localizer.Instance.Localize("forms-formChoseTroops_infantry");
                case TroopsGroupId.Artillery:
                case TroopsGroupId.Artillery2:
                    return Localizer.Instance.Localize("forms-formChoseTroops_artillery");
                case TroopsGroupId.Armoured:
                case TroopsGroupId.Armoured2:
                    return Localizer.Instance.Localize("forms-formChoseTroops_armoured");
                case TroopsGroupId.Aerospace:
                case TroopsGroupId.Aerospace2:
                    return Localizer.Instance.Localize("forms-formChoseTroops_aviation");
                case TroopsGroupId.Robots:
                    return Localizer.Instance.Localize("controls-common-troopsList-troopsListControl_eliteDef");
                case TroopsGroupId.Bugs:
                    return Localizer.Instance.Localize("controls-common-troopsList-troopsListControl_bugs");
                case TroopsGroupId.Missile:
                    return Localizer.Instance.Localize("forms-formChoseTroops_missiles");
                default:
                    return Localizer.Instance.Localize("forms-formChoseTroops_infantry");
            }
        }
    }


    /// <summary>
    /// Both methods cover only Attacking, Defensive and Recon, and throw
    /// ArgumentOutOfRangeException for any other value.
    /// </summary>
    public static class TroopsKindIdExt
    {
        public static string GetIconName(this TroopsKindId type)
        {
            switch (type)
            {
                case TroopsKindId.Attacking:
                    return "troops_kind_atack";
                case TroopsKindId.Defensive:
                    return "troops_kind_def";
                case TroopsKindId.Recon:
                    return "troops_kind_recon";
                default:
                    throw new System.ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Uses Localization.Get, a different lookup from the Localizer.Instance calls elsewhere in
        /// this code.
        /// </summary>
        public static string GetNameMultiple(this TroopsKindId type)
        {
            switch (type)
            {
                case TroopsKindId.Attacking:
                    return Localization.Get("forms-formGM_offence");
                case TroopsKindId.Defensive:
                    return Localization.Get("forms-formGM_defence");
                case TroopsKindId.Recon:
                    return Localization.Get("forms-formGM_recon");
                default:
                    throw new System.ArgumentOutOfRangeException("type");
            }
        }
    }


    /// <summary>
    /// Fixed data of one troop type: the group and kind pick the labels and icon above, and the
    /// per-level figures sit in LevelInfos.
    /// </summary>
    public class TroopsTypeInfo : ILeveledTypeInfo<TroopsLevelInfo>
    {
        [JsonAttribute("g")]
        public TroopsGroupId GroupId;
        [JsonAttribute("k")]
        public TroopsKindId KindId;
        [JsonAttribute(".g")]
        public TroopsQueueTypeId TroopsQueueType;
        /// <summary>
        /// SceneObjectType.IsStrategist is true exactly when a troop type has this set to a
        /// non-null value.
        /// </summary>
        [JsonAttribute("s")]
        public SupportParameters SupportParameters;

        /// <summary>
        ///     Чем выше приоритет - тем позже юнит будет погибать.
        /// </summary>
        [JsonAttribute("p")]
        public int DiePriority;

        [JsonAttribute(".l")]
        public int? Level;

        [JsonAttribute("lc")]
        public TroopsLevelInfo[] LevelInfos { get; set; }

        #region Ракеты
        
        [JsonAttribute("m")]
        public MissileInfo MissileInfo;

        #endregion

        /// <summary>
        /// Флаг означающий, что юнит является тенью (например ракеты).
        /// </summary>
        [JsonAttribute(".s")]
        public bool IsShadow;

        [JsonAttribute(".r")]
        public bool? IsRedUnit;
    }


    /// <summary>
    /// Figures for one level of a troop type: cost, battle values, speed, carrying capacity and
    /// point values.
    /// </summary>
    public class TroopsLevelInfo
    {
        [JsonAttribute("r")]
        public Resources Resources;

        [JsonAttribute("b")]
        public BattleParameters BattleParameters;

        [JsonAttribute("h")]
        public BattleBehaviour BattleBehaviour;

        [JsonAttribute("s")]
        public double Speed;

        /// <summary>
        ///     Грузоподъемность юнита.
        /// </summary>
        [JsonAttribute("c")]
        public double ResourcesCapacity;

        /// <summary>
        ///     Потребление антигена.
        /// </summary>
        [JsonAttribute("a")]
        public double Antigen;

        /// <summary>
        ///     Очки гарнизона.
        /// </summary>
        [JsonAttribute("z")]
        public double DefensePoints;

        /// <summary>
        ///     Очки атаки.
        /// </summary>
        [JsonAttribute("n")]
        public double AttackPoints;
    }

    /// <summary>
    /// Attack is a single value, while defence is kept per troops group in the Defense list, which
    /// the methods below scan.
    /// </summary>
    public class BattleParameters
    {
        /// <summary>
        ///     Атака юнита.
        /// </summary>
        [JsonAttribute("a")]
        public double Attack;


        [JsonAttribute("d")]
        public List<DefenseItem> Defense;


        [JsonAttribute(".i")]
        public double Intelligence;


        /// <summary>
        /// A linear scan that returns the first entry for the group, so with duplicates the first
        /// one wins, and 0 when no entry matches. With entries Infantry 12 and Armoured 8, asking
        /// for Armoured gives 8 and asking for Missile gives 0.
        /// </summary>
        public double GetDefence(TroopsGroupId groupId)
        {
            foreach (var defenseItem in Defense)
                if (defenseItem.TroopsGroupId == groupId)
                    return defenseItem.Defense;
            return 0;
        }

        /// <summary>
        /// Возвращает среднюю защиту юнита среди всех групп юнитов.
        /// </summary>
        public double GetAverageDefence()
        {
            // Guards the division below: an empty list gives 0 instead of NaN.
            if(Defense.Count == 0)
                return 0;
            double average = 0;
            foreach (var item in Defense)
                average += item.Defense;
            // A plain mean over the entries, not weighted: defences 10, 20 and 30 give 60 / 3 =
            // 20.
            return average/Defense.Count;
        }

        /// <summary>
        /// Возвращает защиту юнита с наибольшим значением среди всех групп юнитов.
        /// </summary>
        public double GetTopDefence()
        {
            // Starts from 0, so an empty list, or one with no positive defence, gives 0.
            double topDefence = 0;
            foreach (var item in Defense)
                if (item.Defense > topDefence)
                    topDefence = item.Defense;
            return topDefence;
        }
    }

    /// <summary>
    /// One defence value tied to a troops group, matched by GetDefence.
    /// </summary>
    public class DefenseItem
    {
        [JsonAttribute("g")]
        public TroopsGroupId TroopsGroupId;
        [JsonAttribute("d")]
        public double Defense;
    }


    /// <summary>
    /// Support data of a strategist troop type: three lists of bonuses per supported troops type,
    /// and a Capacity that scales the largest bonus.
    /// </summary>
    public class SupportParameters
    {
        [JsonAttribute("c")]
        public int Capacity;

        [JsonAttribute("a")]
        public List<SupportItem> Attack;

        [JsonAttribute("i")]
        public List<SupportItem> Intelligence;

        [JsonAttribute("d")]
        public List<SupportItem> Defense;

        /// <summary>
        /// True when the type appears in any of the three lists. Each list is checked for null
        /// first, so a missing list simply doesn't match.
        /// </summary>
        public bool Supports(TroopsTypeId typeId)
        {
            return (Attack != null && Attack.Any(item => item.TroopsTypeId == typeId))
                || (Intelligence != null && Intelligence.Any(item => item.TroopsTypeId == typeId))
                || (Defense != null && Defense.Any(item => item.TroopsTypeId == typeId));
        }

        [JsonSkip]
        public double MaxAttack
        {
            // Largest attack bonus times Capacity: bonuses 0.1 and 0.25 with Capacity 40 give 0.25
            // * 40 = 10. The three Max properties are marked JsonSkip and are computed on each
            // get.
            get { return GetMaxValue(Attack) * Capacity; }
        }

        [JsonSkip]
        public double MaxDefence
        {
            get { return GetMaxValue(Defense) * Capacity; }
        }

        [JsonSkip]
        public double MaxIntelligence
        {
            get { return GetMaxValue(Intelligence) * Capacity; }
        }

        /// <summary>
        /// Returns the TroopsTypeId values, cast to int, from the list that matches the kind:
        /// Attacking reads Attack, Defensive reads Defense and Recon reads Intelligence. ToList
        /// builds a new list taken at call time. Any other kind throws.
        /// </summary>
        public IEnumerable<int> GetSupportedGroup(TroopsKindId currentKind)
        {
            switch (currentKind)
            {
                case TroopsKindId.Attacking:
                    return Attack.Select(x => (int)x.TroopsTypeId).ToList();
                case TroopsKindId.Defensive:
                    return Defense.Select(x => (int)x.TroopsTypeId).ToList();
                case TroopsKindId.Recon:
                    return Intelligence.Select(x => (int)x.TroopsTypeId).ToList();
                default:
                    throw new System.Exception("Invalid TroopsKindId");
            }
        }

        /// <summary>
        /// Starts at 0, so an empty list, or bonuses all at or below 0, makes the matching Max
        /// property 0 whatever Capacity is.
        /// </summary>
        private double GetMaxValue(List<SupportItem> items)
        {
            double maxValue = 0;
            for (var i = 0; i < items.Count; i++)
                if (items[i].Bonus > maxValue)
                    maxValue = items[i].Bonus;
            return maxValue;
        }
    }


    /// <summary>
    /// One bonus a strategist gives to one troops type.
    /// </summary>
    public class SupportItem
    {
        [JsonAttribute("t")]
        public TroopsTypeId TroopsTypeId;
        [JsonAttribute("b")]
        public double Bonus;
    }


    public class BattleBehaviour
    {
        /// <summary>
        /// Идет ли в бою статистика боя в абсолютных значения, если нет - то в процентных.
        /// </summary>
        [JsonAttribute("d")]
        public bool AbsoluteLosses;
        [JsonAttribute("c")]
        public bool CivilUnit;
    }

    /// <summary>
    /// Информация о ракете.
    /// </summary>
    public class MissileInfo
    {
        /// <summary>
        /// целевые объекты. 
        /// </summary>
        [JsonAttribute("t")]
        public TargetTypes AllowedTargetTypes;
    }


    /// <summary>
    /// Localized labels for kind and group. Unlike the extensions above, these throw on any value
    /// they don't list.
    /// </summary>
    public static class TroopsTypeInfoHelper
    {
        /// <summary>
        /// The switch has no default, so the throw after it handles every kind other than the three
        /// listed.
        /// </summary>
        public static string GetUnitKind(TroopsKindId kind)
        {
            switch (kind)
            {
                case TroopsKindId.Attacking:
                    return Localizer.Instance.Localize("forms-unitInfo-troopsKindAttacking");
                case TroopsKindId.Defensive:
                    return Localizer.Instance.Localize("forms-unitInfo-troopsKindDefensice");
                case TroopsKindId.Recon:
                    return Localizer.Instance.Localize("forms-unitInfo-troopsKindRecon");
            }
            throw new System.Exception("invalid unit kind");
        }

        /// <summary>
        /// Bugs returns literal text without localization, and Robots uses a different key from
        /// GetLocalizedName. Hero is not listed here, so it throws.
        /// </summary>
        public static string GetUnitGroup(TroopsGroupId groupId)
        {
            switch (groupId)
            {
                case TroopsGroupId.Infantry:
                case TroopsGroupId.Infantry2:
                    return Localizer.Instance.Localize("forms-formChoseTroops_infantry");
                case TroopsGroupId.Armoured:
                case TroopsGroupId.Armoured2:
                    return Localizer.Instance.Localize("forms-formChoseTroops_armoured");
                case TroopsGroupId.Aerospace:
                case TroopsGroupId.Aerospace2:
                    return Localizer.Instance.Localize("forms-formChoseTroops_aviation");
                case TroopsGroupId.Artillery:
                case TroopsGroupId.Artillery2:
                    return Localizer.Instance.Localize("forms-formChoseTroops_artillery");
                case TroopsGroupId.Bugs:
                    return "Bugs";
                case TroopsGroupId.Robots:
                    return Localizer.Instance.Localize("forms-unitInfo-unitKindRobots");
                case TroopsGroupId.Missile:
                    return Localizer.Instance.Localize("forms-formChoseTroops_missiles");
                default:
                    throw new System.Exception("Invalid group id");
            }
        }
    }
}
