namespace Assets.Model.Base.Gameplay.Items.Data
{
    /// <summary>
    /// Описывает типы эффектов, возникающих при использовании предметов
    /// </summary>
    public enum ItemEffectTypeId
    {
        /// <summary>
        /// None is 0, meaning the item has no effect.
        /// </summary>
        None = 0,

        /// <summary>
        /// Увеличивает потребление припасов для войск указанной группы и для указанного коэффициента (ResourceConsumption)
        /// </summary>
        ResourceConsumption = 1,

        /// <summary>
        /// Игнорирует шпионские отчеты противника и не дает возможности отследить местоположение реальной причины атаки.
        /// </summary>
        AntiSpyShield = 2,

        /// <summary>
        /// Скрывает количество войск в секторе, хотя реально там могут находиться гораздо больше.
        /// </summary>
        FakeArmy = 3,

        /// <summary>
        /// Увеличение вместимости каравана
        /// </summary>
        CaravansCapacity = 4,

        /// <summary>
        /// Перезагрузка раздела «Случайное задание» с правом выбора из новых предложенных заданий.
        /// </summary>
        DailyQuestRefreshP = 5,

        /// <summary>
        /// Перезагрузка раздела «Случайное задание» со смещением в нежелательную сторону.
        /// </summary>
        DailyQuestRefreshA = 6,

        /// <summary>
        /// Завершает случайное задание текущего пользователя, которое не является Bonus или Gold.
        /// </summary>
        DailyQuestComplete = 7,

        /// <summary>
        /// Добавляет дополнительную ячейку в «Избранное».
        /// </summary>
        ExtraFavouriteUsers = 8,

        /// <summary>
        /// Увеличивает вместимость хранилища войск.
        /// </summary>
        TroopsCapacity = 9,

        /// <summary>
        /// Увеличивает вместимость альянса..
        /// </summary>
        AllianceExtension = 10,

        /// <summary>
        /// Скрывает войска, вернувшиеся из рейдов.
        /// </summary>
        UnitReturnAutoHide = 11,

        /// <summary>
        /// Позволяет дополнительно посетить локации для зачистки.
        /// </summary>
        AddLocations = 12,

        /// <summary>
        /// Values run in one sequence from 1 to 25 without gaps, so a new effect takes 26.
        /// </summary>
        SectorShield = 13,

        /// <summary>
        /// Увеличивает получение ресурсов - титана.
        /// </summary>
        ResourcesBoostTitanite = 14,

        /// <summary>
        /// Увеличивает получение ресурсов - урана.
        /// </summary>
        ResourcesBoostUranium = 15,

        /// <summary>
        /// Увеличивает получение ресурсов - денег.
        /// </summary>
        ResourcesBoostMoney = 16,

        /// <summary>
        /// AddRaids follows the resource boosts at 17.
        /// </summary>
        AddRaids = 17,

        ConvertOffenceInfestations = 18,

        ConvertDefenceInfestations = 19,

        /// <summary>
        /// Временно изменяет статистику войск
        /// </summary>
        StatEffect = 20,

        /// <summary>
        /// Временно увеличивает количество задействованных исследователей.
        /// </summary>
        AdditionalResearcher = 21,

        /// <summary>
        /// Добавляет серебро.
        /// </summary>
        ResourcesBoostSilver = 22,
        
        /// <summary>
        /// Восстанавливает очки прочности у отряда игрока.
        /// </summary>
        HeroImmediateRecovery = 23,

        /// <summary>
        /// Сбрасывает набранные очки в дращ. волне.
        /// </summary>
        HeroSkillsReset = 24,

        /// <summary>
        /// Value 25 ends the sequence.
        /// </summary>
        ResorucesBoostAny = 25,
    }

    /// <summary>
    /// Описывает типы предметов
    /// </summary>
    public enum ItemKindId
    {
        /// <summary>
        /// Values 2 and 3 are unassigned.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Предоставляют мгновенное получение ресурсов
        /// </summary>
        Resources = 1,

        /// <summary>
        /// Уменьшает время выполнения некоторых операций (строительство и так далее)
        /// </summary>
        TimeBoost = 4,

        /// <summary>
        /// Бонус на определенное количество войск указанной группы
        /// </summary>
        Troops = 5,

        /// <summary>
        /// Содержит присущее блоку количество ресурсы
        /// </summary>
        ChestBox = 6,

        /// <summary>
        /// Уменьшает строительное время здания
        /// </summary>
        ConstructionWorker = 7,

        /// <summary>
        /// Уменьшает исследовательское время для технологии
        /// </summary>
        Technology = 8,

        /// <summary>
        /// Увеличивает статистику войск для указанного типа
        /// </summary>
        Artifact = 9,

        /// <summary>
        /// skinChange
        /// </summary>
        Skin = 10,

        /// <summary>
        /// Позволяет войскам покинуть абсолютно любую активность в игре
        /// </summary>
        MovementBoost = 11,

        /// <summary>
        /// Обхвачивает сектор щитом, который не допускает его захват
        /// </summary>
        SectorShield = 12,

        /// <summary>
        /// использование предмета позволяет изучить одну случайную 
        /// технику (при этом технологии, доступные всем остальным, 
        /// отсекаются, скрывая тем самым факт их использования 
        /// у данного игрока).
        /// </summary>               
        RandomTechnology = 13,

        /// <summary>
        /// Описывает эффект от предмета
        /// </summary>
        ItemEffect = 14,

        /// <summary>
        /// Moves any army in game, including offensive, defensive, 
        /// and recon forces.
        /// </summary>
        AnyTimeArmyCallback = 15,

        /// <summary>
        /// Описывает предмет для строительства здания
        /// </summary>
        ConstractionItem = 16,

        /// <summary>
        /// Описывает набор предметов для строительства зданий
        /// </summary>
        ConstructionItemPack = 17,

        /// <summary>
        /// Описывает предмет для исследования (апгрейда) войск
        /// </summary>
        UnitUpgradeItem = 18,

        /// <summary>
        /// Описывает набор предметов для исследования (апгрейда) войск
        /// </summary>
        UnitUpgradeItemPack = 19,

        /// <summary>
        /// Описывает предметы для выстрела
        /// </summary>
        Missile = 20,

        /// <summary>
        /// Описывает предметы для исследования технологии
        /// </summary>
        TechResearchItem = 21,

        /// <summary>
        /// Описывает набор предметов для исследования технологии
        /// </summary>
        TechResearchItemPack = 22,

        /// <summary>
        /// Пополняет энергию героя
        /// </summary>
        HeroEnergy = 23,

        /// <summary>
        /// Дает опыт герою
        /// </summary>
        HeroExperience = 24,

        /// <summary>
        /// Описывает предмет смены скина для героя
        /// </summary>
        HeroSkinChange = 25,

        /// <summary>
        /// Сбрасывает навыки героя
        /// </summary>
        HeroSkillReset = 26,

        /// <summary>
        /// Kinds the depository tabs list besides the ones above.
        /// </summary>
        HeroGift = 27,
        SectorSkin = 28,
        ResourceBag = 29,
        EventCard = 30,
        UserSkin = 31,
        SectorEffect = 32,
        HeroSkillPoint = 33,
        HeroFavoritePoint = 34,
        Lottery = 35,
        Booster = 36,
        MoneyBag = 37,
        QuestAccelerator = 38
    }

    /// <summary>
    /// Перечисления типов предметов
    /// </summary>
    public enum ItemTypeId
    {
        #region ConstractionItem

        /// <summary>
        /// Item type ids group by topic in separate hundreds: construction from 2300, missiles from
        /// 4900, hero items from 5200.
        /// </summary>
        ConstractionItem = 2300,

        UnitUpgradeItem = 2310,

        TechResearchItem = 2340,

        /// <summary>
        /// Other names of the research and construction items.
        /// </summary>
        Booklet = TechResearchItem,
        WorkPermit = ConstractionItem,

        #endregion

        #region Missile

        /// <summary>
        /// Each missile has a plain and a shadow variant with consecutive ids.
        /// </summary>
        Missle1Unit = 4900,

        Missle1ShadowUnit = 4901,

        Missle2Unit = 4902,

        Missle2ShadowUnit = 4903,

        #endregion

        #region heroSkinChange

        /// <summary>
        /// 5202 is unassigned between resurrection and skill reset.
        /// </summary>
        HeroSkinChange          = 5200,
        HeroResurrection        = 5201,
        HeroSkillsReset         = 5203,
        #endregion
    }
}
