namespace Assets.Model.Base.Gameplay.EntityEffects.Data
{
    /// <summary>
    /// Используется для указания статистики, присутствующей в ядре игровой логики
    /// </summary>
    public enum EntityStatKindId
    {
        /// <summary>
        /// Не опрелено
        /// </summary>
        None,

        /// <summary>
        /// Атака
        /// </summary>
        TroopsAttack,

        /// <summary>
        /// Разведка
        /// </summary>
        TroopsIntelligence,

        /// <summary>
        /// Защита от пехоты
        /// </summary>
        TroopsDefenseInfantry,

        /// <summary>
        /// Защита от бронетехники
        /// </summary>
        TroopsDefenseArmoured,

        /// <summary>
        /// Защита от артиллерии
        /// </summary>
        TroopsDefenseArtillery,

        /// <summary>
        /// Защита от авиации
        /// </summary>
        TroopsDefenseAerospace,

        /// <summary>
        /// Защита в среднем
        /// </summary>
        TroopsDefenseAvg,

        /// <summary>
        /// Шанс на пробитие
        /// </summary>
        TroopsDefensePenetration,

        /// <summary>
        /// Количество повреждений наносимых юнитом
        /// </summary>
        TroopsPower,
        
        /// <summary>
        /// Скорость передивжения юнита
        /// </summary>
        TroopsSpeed,

        /// <summary>
        /// Грузоподъемность юнита
        /// </summary>
        TroopsResourcesCapacity,

        /// <summary>
        /// Скорость потребления припасов юнитом
        /// </summary>
        TroopsConsumption,

        /// <summary>
        /// Ускорение тренировки войск
        /// </summary>
        TroopsTrainingTime,

        /// <summary>
        /// Стоимость войск
        /// </summary>
        TroopsShopCost,
        /// <summary>
        /// Стоимость мутации
        /// </summary>
        TroopsMutationCost,

        /// <summary>
        /// Настройка сектора. Оборона
        /// </summary>
        SectorDefense = 20,

        /// <summary>
        /// Настройка сектора. Антиразведка
        /// </summary>
        SectorIntelligenceDefense,

        /// <summary>
        /// Настройка сектора. Золото
        /// </summary>
        SectorMiningMoney,

        /// <summary>
        /// Настройка сектора. Уран
        /// </summary>
        SectorMiningUranium,

        /// <summary>
        /// Настройка сектора. Титан
        /// </summary>
        SectorMiningTitanite,

        /// <summary>
        /// Настройка сектора. Расход резервов
        /// </summary>
        SectorConsumption, 

        /// <summary>
        /// Настройка сектора. Серебро
        /// </summary>
        SectorMiningSilver,

        /// <summary>
        /// Настройка сектора. Ускорение строительства зданий
        /// </summary>
        SectorBuildingsConstructionSpeed,

        /// <summary>
        /// Увеличение скорости изучения технологий для сектора
        /// </summary>
        SectorResearchSpeed,

        /// <summary>
        /// Скрытая статистика, кол-во биочипов
        /// </summary>
        SectorMiningBiochips,

        /// <summary>
        /// Стратегическая атака
        /// </summary>
        StrategicMaxAttack,

        /// <summary>
        /// Стратегическая интеллегенция
        /// </summary>
        StrategicMaxIntelligence,

        /// <summary>
        /// Стратегическая защита от пехоты
        /// </summary>
        StrategicMaxDefInfantry,

        /// <summary>
        /// Стратегическая защита от бронетехники
        /// </summary>
        StrategicMaxDefArmoured,

        /// <summary>
        /// Стратегическая защита от арты
        /// </summary>
        StrategicMaxDefArtillery,

        /// <summary>
        /// Стратегическая защита от авиации
        /// </summary>
        StrategicMaxDefAerospace,

        /// <summary>
        /// Стратегическая вместимость орды
        /// </summary>
        StrategicCapacity = 37,

        /// <summary>
        /// Stat ids form topic ranges: troops from 1, sector from 20, strategic limits up to 37,
        /// mines at 40, caravan and storage from 50, hero from 100.
        /// </summary>
        MineResourceMining = 40,

        /// <summary>
        /// Вместимость каравана бронетанкового завода
        /// </summary>
        SectorCaravanCapacity = 50,

        /// <summary>
        /// Скорость передвижения по глобалке для бронетанкового завода
        /// </summary>
        SectorCaravanSpeed,

        /// <summary>
        /// Объем хранилища для ресов бронетанкового завода
        /// </summary>
        SectorStorageCapacity,

        /// <summary>
        /// Показывает опыт юзера, полученный в бою.
        /// </summary>
        UserBattleExperience,

        /// <summary>
        /// Атака отряда героя.
        /// </summary>
        HeroSquadAttack = 100,

        /// <summary>
        /// Защита выбранного отряда героя. Среднее между пехотой, средней, тяжолой техникой и авиацией.
        /// </summary>
        HeroSquadDefenseAvg,

        /// <summary>
        /// Скорость перемещения отряда героя.
        /// </summary>
        HeroSquadSpeed,

        /// <summary>
        /// Максимальное количество войск, доступное в отряде.
        /// </summary>
        HeroSquadSize = 120,

        /// <summary>
        /// Объем хранилища ресурсов на юните(припасы).
        /// </summary>
        HeroSquadTroopsResourcesCapacity,

        /// <summary>
        /// Верхняя граница энергии(от 0 до EnergyCapacityLimit).
        /// </summary>
        HeroEnergyCapacityLimit = 130,

        /// <summary>
        /// Регенерация энергии каждые 10 тиков.
        /// </summary>
        HeroEnergyRegeneration,

        /// <summary>
        /// Урон в зависимости от текущизх данных по энергии.
        /// </summary>
        HeroDamagePerEnergy,

        /// <summary>
        /// Шанс нанесения критического урона.
        /// </summary>
        HeroCritChance,

        /// <summary>
        /// Бонус к критическому урону.
        /// </summary>
        HeroCritDamage,

        /// <summary>
        /// Уменьшает потерю очков прочности.
        /// </summary>
        HeroDurabilityLossReduction,

        /// <summary>
        /// Ускорение производства крафта.
        /// </summary>
        HeroCraftSpeed = 140,

        /// <summary>
        /// Скорость набора опыта.
        /// </summary>
        HeroCraftExperience,
        /// <summary>
        /// Шанс выпадения крафта.
        /// </summary>
        HeroCraftProbability,

    }

    /// <summary>
    /// Описывает тип фильтра для сбора статистики по юнитам
    /// </summary>
    public enum TroopsFilterId
    {
        /// <summary>
        /// Ids 7 to 9, 13 and 14 are not used.
        /// </summary>
        TroopsInfantry = 1,
        TroopsArmored = 2,
        TroopsArtillery = 3,
        TroopsAerospace = 4,
        TroopsIntelligence = 5,
        AllOffDefTroops = 6,
        CommonIncubatorTroops = 10,
        ArtAirTroops = 11,
        AllTroops = 12,
        HeroTroop = 15
    }
}
