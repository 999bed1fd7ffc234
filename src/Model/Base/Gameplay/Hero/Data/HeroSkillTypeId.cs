namespace Assets.Model.Base.Gameplay.Hero.Data
{
    /// <summary>
    /// Тип скилл героя.
    /// </summary>
    public enum HeroSkillTypeId
    {
        /// <summary>
        /// Увеличивает производство денежек в секторе.
        /// </summary>
        ResourceProductionBoostMoney1   = 4001,
        /// <summary>
        /// Each skill line uses a base in steps of ten, and its levels count up from base plus 1;
        /// for example money level 2 is 4002.
        /// </summary>
        ResourceProductionBoostMoney2   = 4002,
        ResourceProductionBoostMoney3   = 4003,

        /// <summary>
        /// Увеличивает производство титана в секторе
        /// </summary>
        ResourceProductionBoostTitanium1    = 4011,
        /// <summary>
        /// The titanium line starts at 4011.
        /// </summary>
        ResourceProductionBoostTitanium2    = 4012,
        ResourceProductionBoostTitanium3    = 4013,

        /// <summary>
        /// Увеличивает производство урана в секторе.
        /// </summary>
        ResourceProductionBoostUranium1 = 4021,
        /// <summary>
        /// The uranium line starts at 4021.
        /// </summary>
        ResourceProductionBoostUranium2 = 4022,
        ResourceProductionBoostUranium3 = 4023,

        /// <summary>
        /// Увеличивает производство бонуса серебра в секторе.
        /// </summary>
        ResourceProductionBoostSilver1  = 4031,
        /// <summary>
        /// The silver line starts at 4031.
        /// </summary>
        ResourceProductionBoostSilver2  = 4032,
        ResourceProductionBoostSilver3  = 4033,

        /// <summary>
        /// Ускоряет строительство зданий в секторе.
        /// </summary>
        BuildingConstructionSpeed1      = 4041,
        /// <summary>
        /// The construction line starts at 4041.
        /// </summary>
        BuildingConstructionSpeed2      = 4042,
        BuildingConstructionSpeed3      = 4043,

        /// <summary>
        /// Увеличивает оборону сектора.
        /// </summary>
        SectorDefence1  = 4051,
        /// <summary>
        /// The sector defence line starts at 4051.
        /// </summary>
        SectorDefence2  = 4052,
        SectorDefence3  = 4053,

        /// <summary>
        /// Увеличивает атаку войск находящихся в отряде сектора.
        /// </summary>
        SquadAttackAll1 = 4061,
        /// <summary>
        /// The squad attack line starts at 4061.
        /// </summary>
        SquadAttackAll2 = 4062,

        /// <summary>
        /// Увеличивает защиту войск находящихся в отряде героя.
        /// </summary>
        SquadDefenceAll1    = 4071,
        /// <summary>
        /// The squad defence line starts at 4071.
        /// </summary>
        SquadDefenceAll2    = 4072,

        /// <summary>
        /// Увеличивает атаку у войск типа пехота для героя.
        /// </summary>
        SquadAttackInfantry = 4080,

        /// <summary>
        /// Увеличивает атаку у войск типа броня для героя.
        /// </summary>
        SquadAttackArmoured = 4081,

        /// <summary>
        /// Увеличивает атаку у войск типа артилерия для героя.
        /// </summary>
        SquadAttackArtillery= 4082,

        /// <summary>
        /// Увеличивает атаку у войск типа авиация для героя.
        /// </summary>
        SquadAttackAirForces= 4083,

        /// <summary>
        /// Увеличивает защиту у войск типа пехота для героя.
        /// </summary>
        SquadDefenceInfantry= 4090,

        /// <summary>
        /// Увеличивает защиту у войск типа броня для героя.
        /// </summary>
        SquadDefenceArmoured= 4091,

        /// <summary>
        /// Увеличивает защиту у войск типа артилерия для героя.
        /// </summary>
        SquadDefenceArtillery   = 4092,

        /// <summary>
        /// Увеличивает защиту у войск типа авиация для героя.
        /// </summary>
        SquadDefenceAirForces   = 4093,

        /// <summary>
        /// Увеличивает объем принимаемых войск для отправки войском сектора LE.
        /// </summary>
        SquadLimit1 = 4101,
        /// <summary>
        /// The squad limit line starts at 4101, after the troop-specific skills at 4080 and 4090.
        /// </summary>
        SquadLimit2 = 4102,

        /// <summary>
        /// Увеличивает вместимость для припасов войскам в секторе LE.
        /// </summary>
        SquadResourcesCapacity1 = 4111,
        /// <summary>
        /// The capacity line starts at 4111.
        /// </summary>
        SquadResourcesCapacity2 = 4112,

        /// <summary>
        /// Увеличивает скорость войску сектора до кол-ва одногонескольких аномалий.
        /// </summary>
        SpeedToMonsters1    = 4121,
        /// <summary>
        /// The speed line starts at 4121.
        /// </summary>
        SpeedToMonsters2    = 4122,

        /// <summary>
        /// Увеличивает количество возможной энергии.
        /// </summary>
        EnergyLimit1    = 4131,
        /// <summary>
        /// The energy limit line starts at 4131.
        /// </summary>
        EnergyLimit2    = 4132,

        /// <summary>
        /// Увеличение времени регенирации.
        /// </summary>
        EnergyRegenerationSpeed1    = 4141,
        /// <summary>
        /// The regeneration line starts at 4141.
        /// </summary>
        EnergyRegenerationSpeed2    = 4142,

        /// <summary>
        /// Бф на урон на одну ед. энергии.
        /// </summary>
        DamagePerEnergy1    = 4151,
        /// <summary>
        /// The damage per energy line starts at 4151.
        /// </summary>
        DamagePerEnergy2    = 4152,

        /// <summary>
        /// Ускорение времени крафта добычи для сектора
        /// </summary>
        CraftSpeed1     = 4161,
        /// <summary>
        /// The craft speed line starts at 4161.
        /// </summary>
        CraftSpeed2     = 4162,

        /// <summary>
        /// Увеличение вероятности крафта добычи для сектора
        /// </summary>
        CraftProbability1   = 4171,
        /// <summary>
        /// The craft probability line starts at 4171.
        /// </summary>
        CraftProbability2   = 4172,

        /// <summary>
        /// Увеличение получаемого опыта для сектора
        /// </summary>
        CraftExperience1    = 4181,
        /// <summary>
        /// The craft experience line starts at 4181 and goes up to level 4 at 4184.
        /// </summary>
        CraftExperience2    = 4182,
        CraftExperience3    = 4183,
        CraftExperience4    = 4184
    }
}
