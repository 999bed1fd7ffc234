using System;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    /// <summary>
    ///     Описывает кинды слотов
    /// </summary>
    public enum SlotKindId
    {
        /// <summary>
        /// Slot numbers have gaps, for example 2 to 6, 8 and 15 are unassigned.
        /// </summary>
        CommandCenter = 0,
        Standard = 1,
        Bunker = 7,
        ResourceTitanium = 9,
        ResourceUranium = 10,
        ResourceCredits = 11,
        Turrets = 12,
        Robots = 13,
        Decor = 14,
        Gate = 16,
        Consulate = 17,
        Hospital = 18,
    }

    /// <summary>
    ///     Описывает типы кавов
    /// </summary>
    [Flags]
    public enum TargetTypes
    {
        /// <summary>
        ///     Юзер
        /// </summary>
        User = 0x1,

        /// <summary>
        ///     Шахта
        /// </summary>
        Mine = 0x2,

        /// <summary>
        ///     Башня
        /// </summary>
        Tower = 0x4,

        /// <summary>
        ///     Локация
        /// </summary>
        RaidLocation = 0x8,

        /// <summary>
        ///     Сектор
        /// </summary>
        City = 0x10,

        /// <summary>
        /// Values combine as bit flags, so every target is a single bit.
        /// </summary>
        Wonder = 0x20,
        /// <summary>
        /// All has to be widened whenever a new target bit is added.
        /// </summary>
        All = User | Mine | Tower | RaidLocation | City | Wonder,

        /// <summary>
        /// AllCommon leaves out RaidLocation and Wonder.
        /// </summary>
        AllCommon = User | Mine | Tower | City,
    }

    /// <summary>
    /// Описывает группу войск для группировки
    /// </summary>
    public enum TroopsGroupId
    {
        /// <summary>
        /// Аллиен трупер (пехота)
        /// </summary>
        Infantry,

        /// <summary>
        /// Пластид трупер (пехота)
        /// </summary>
        Infantry2, 

        /// <summary>
        /// Скорпио (пехота-ракет)
        /// </summary>
        Artillery,

        /// <summary>
        /// Геркулес (пехота-ракет)
        /// </summary>
        Artillery2,

        /// <summary>
        /// Слон (бронетехника)
        /// </summary>
        Armoured,

        /// <summary>
        /// Слон-Мар (бронетехника)
        /// </summary>
        Armoured2,

        /// <summary>
        /// Валькирия (авиация)
        /// </summary>
        Aerospace,

        /// <summary>
        /// Валькирия-Фантом (авиация)
        /// </summary>
        Aerospace2,

        /// <summary>
        /// Кибердог (робот)
        /// </summary>
        Robots,

        /// <summary>
        /// Мутант (противник для арены)
        /// </summary>
        Bugs,

        /// <summary>
        /// Ракеты
        /// </summary>
        Missile = 20,

        /// <summary>
        /// Герой
        /// </summary>
        Hero = 21,

        /// <summary>
        /// The unit shop's names of the groups its tabs list: human (cybernetic) units on the
        /// infantry tab, androids on the artillery tab, light vehicles on the armoured tab, unit
        /// carriers on the aerospace tab.
        /// </summary>
        Human = Infantry,
        Android = Artillery,
        Light = Armoured,
        Carriers = Aerospace,

        /// <summary>
        /// The troop forms' names of the groups they list around the robots, in the order the
        /// reports and the shop list them: infantry, armoured, artillery, aerospace.
        /// </summary>
        OwnArmy = Infantry,
        OwnEquipment = Armoured,
        Gear = Artillery,
        AbandonedArmy = Aerospace,
    }

    /// <summary>
    ///     Описывает тип войск
    /// </summary>
    public enum TroopsKindId
    {
        /// <summary>
        /// All is -1, so the real kinds number from 0 in declaration order.
        /// </summary>
        All = -1,
        Attacking,
        Defensive,
        Recon,
        Power,

        /// <summary>
        /// No kind chosen; the same value as All.
        /// </summary>
        Default = All
    }
}
