/*
 * Defines the integer ids that name building and scene-object types, and groups some of them into
 * static arrays so code can test whether an id belongs to a family such as walls or turrets. The
 * constants are plain ints with no enum behind them, so only this class ties a value to its name.
 * The arrays are built once, in textual order, when the class is first used, and the later arrays
 * are made by concatenating earlier ones, so their declaration order matters. A few constants are
 * limits rather than type ids and share the same int type.
 */
using System.Linq;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes
{
    /// <summary>
    /// Because these are const, each value is copied into the calling code at compile time, so
    /// other assemblies see a changed value only after they are rebuilt.
    /// </summary>
    public static class BuildingTypeId
    {
        /// <summary>
        /// Core ids start at 100 but are not in declaration order, for example
        /// BuildingIdHousingEstateOre at 197 and BuildingIdSilverMine at 154. Ids cannot be assumed
        /// to be contiguous or ordered by their position here, and no two type ids in this class
        /// share a value.
        /// </summary>
        public const int BuildingIdSenate = 100;
        public const int BuildingIdConsulate = 101;
        public const int BuildingIdUraniumMine = 102;
        public const int BuildingIdUraniumPreparationFactory = 103;
        public const int BuildingIdTitaniumShaft = 104;
        public const int BuildingIdMetallurgicalComplex = 105;
        public const int BuildingIdHousingEstate = 106;
        public const int BuildingIdHousingEstateOre = 197;
        public const int BuildingIdFinancialCorporation = 107;
        public const int BuildingIdWarehouse = 108;
        public const int BuildingIdBank = 109;
        public const int BuildingIdCommandCenter = 110;
        public const int BuildingIdParade = 111;
        public const int BuildingIdBarracks = 112;
        public const int BuildingIdQuarters = 113;
        public const int BuildingIdMotorizedInfantryFactory = 114;
        public const int BuildingIdArmouredUnitsFactory = 115;
        public const int BuildingIdArtillerySystemsCenter = 116;
        public const int BuildingIdArtillerySystemsCenterAdv = 117;
        public const int BuildingIdAirbase = 118;
        public const int BuildingIdAerospaceComplex = 119;
        public const int BuildingIdBlackMarket = 120;
        public const int BuildingIdSilverMine = 154;
        public const int BuildingIdCyborgLaboratory = 600;
        /// <summary>
        /// Detectors, gun turrets and missile turrets each have five levels. Levels 1 to 4 lie in
        /// 121–136, and level 5 of each lies apart at 145, 146 and 147, so a level cannot be worked
        /// out from an id by arithmetic.
        /// </summary>
        public const int BuildingIdDetectors = 121;
        public const int BuildingIdGunTurrets = 122;
        public const int BuildingIdMissileTurrets = 123;
        public const int BuildingIdTradeGate = 124;
        public const int BuildingIdChamberOfCommerce = 125;
        public const int BuildingIdTransportService = 126;
        public const int BuildingIdResearchCenter = 127;
        public const int BuildingIdDetectors2 = 128;
        public const int BuildingIdDetectors3 = 129;
        public const int BuildingIdDetectors4 = 130;
        public const int BuildingIdDetectors5 = 145;
        public const int BuildingIdGunTurrets2 = 131;
        public const int BuildingIdGunTurrets3 = 132;
        public const int BuildingIdGunTurrets4 = 133;
        public const int BuildingIdGunTurrets5 = 146;
        public const int BuildingIdMissileTurrets2 = 134;
        public const int BuildingIdMissileTurrets3 = 135;
        public const int BuildingIdMissileTurrets4 = 136;
        public const int BuildingIdMissileTurrets5 = 147;
        public const int BuildingIdIndustrialSyndicate = 137;
        public const int BuildingIdIndustrialRadar = 138;
        public const int BuildingIdArsenal = 139;
        public const int BuildingIdTechnologiesStation = 140;
        public const int BuildingIdDefensiveUnits = 141;
        public const int BuildingIdSpecialForcesUnits = 142;
        public const int BuildingIdPlutoniumWarehouse = 143;
        public const int BuildingIdSkillPointCenter = 144;
        public const int BuildingIdIncubator = 148;
        public const int BuildingIdBioreactor = 149;
        public const int BuildingIdBunker = 150;
        public const int BuildingIdGemsLab = 151;
        public const int BuildingIdHospital = 152;
        public const int BuildingIdUraniumOre = 198;
        public const int BuildingIdTitaniumOre = 199;
        /// <summary>
        /// Wall ids come in consecutive triples per level (wall, tower, gate) starting at 200.
        /// Level 4 has a second triple, the Blue set at 212–214, so level 5 starts at 215 rather
        /// than 212.
        /// </summary>
        public const int BuildingIdWallLevel1 = 200;
        public const int BuildingIdWallLevel1Tower = 201;
        public const int BuildingIdWallLevel1Gate = 202;
        public const int BuildingIdWallLevel2 = 203;
        public const int BuildingIdWallLevel2Tower = 204;
        public const int BuildingIdWallLevel2Gate = 205;
        public const int BuildingIdWallLevel3 = 206;
        public const int BuildingIdWallLevel3Tower = 207;
        public const int BuildingIdWallLevel3Gate = 208;
        public const int BuildingIdWallLevel4 = 209;
        public const int BuildingIdWallLevel4Tower = 210;
        public const int BuildingIdWallLevel4Gate = 211;
        public const int BuildingIdWallLevel4Blue = 212;
        public const int BuildingIdWallLevel4TowerBlue = 213;
        public const int BuildingIdWallLevel4GateBlue = 214;
        public const int BuildingIdWallLevel5 = 215;
        public const int BuildingIdWallLevel5Tower = 216;
        public const int BuildingIdWallLevel5Gate = 217;

        /// <summary>
        /// One entry per wall variant in ascending level order, with the level 4 Blue variant
        /// between level 4 and level 5. Because of that extra entry, the index stops matching level
        /// minus one after level 4: level 5 is at index 5.
        /// </summary>
        public static readonly int[] BuildingIdsWalls = {
            BuildingIdWallLevel1,
            BuildingIdWallLevel2,
            BuildingIdWallLevel3,
            BuildingIdWallLevel4,
            BuildingIdWallLevel4Blue,
            BuildingIdWallLevel5,
        };

        /// <summary>
        /// Same six-entry layout as BuildingIdsWalls, so the gate at a given index belongs to the
        /// same variant as the wall at that index.
        /// </summary>
        public static readonly int[] BuildingIdsGates = {
            BuildingIdWallLevel1Gate,
            BuildingIdWallLevel2Gate,
            BuildingIdWallLevel3Gate,
            BuildingIdWallLevel4Gate,
            BuildingIdWallLevel4GateBlue,
            BuildingIdWallLevel5Gate,
        };

        /// <summary>
        /// Five levels in order, so here the index equals level minus one: index 4 is
        /// BuildingIdGunTurrets5 (146).
        /// </summary>
        public static readonly int[] BuildingIdsTurrets = {
            BuildingIdGunTurrets,
            BuildingIdGunTurrets2,
            BuildingIdGunTurrets3,
            BuildingIdGunTurrets4,
            BuildingIdGunTurrets5,
        };

        /// <summary>
        /// Same five-level order as BuildingIdsTurrets, with level 5 at 147.
        /// </summary>
        public static readonly int[] BuildingIdsMissileTurrets = {
            BuildingIdMissileTurrets,
            BuildingIdMissileTurrets2,
            BuildingIdMissileTurrets3,
            BuildingIdMissileTurrets4,
            BuildingIdMissileTurrets5,
        };

        /// <summary>
        /// Same five-level order as the turret arrays, with level 5 at 145.
        /// </summary>
        public static readonly int[] BuildingIdsDetectors = {
            BuildingIdDetectors,
            BuildingIdDetectors2,
            BuildingIdDetectors3,
            BuildingIdDetectors4,
            BuildingIdDetectors5,
        };

        /// <summary>
        /// Towers follow the wall layout, including the Blue level 4 entry at index 4, so index i
        /// here matches index i in BuildingIdsWalls and BuildingIdsGates.
        /// </summary>
        public static readonly int[] BuildingIdsTowers = {
            BuildingIdWallLevel1Tower,
            BuildingIdWallLevel2Tower,
            BuildingIdWallLevel3Tower,
            BuildingIdWallLevel4Tower,
            BuildingIdWallLevel4TowerBlue,
            BuildingIdWallLevel5Tower,
        };

        /// <summary>
        /// Static field initializers run top to bottom, so this line depends on BuildingIdsTurrets
        /// and BuildingIdsMissileTurrets being declared above it. If it were moved above them,
        /// Concat would receive null and the class would fail to initialize. The result holds 10
        /// ids, gun turrets first.
        /// </summary>
        public static readonly int[] BuildingIdsGunMissileTurrets = BuildingIdsTurrets.Concat(BuildingIdsMissileTurrets).ToArray();
        /// <summary>
        /// Same ordering dependency as the line above. The result holds 10 ids: gun turrets first,
        /// then detectors.
        /// </summary>
        public static readonly int[] BuildingIdsGunTurretsDetectors = BuildingIdsTurrets.Concat(BuildingIdsDetectors).ToArray();

        /// <summary>
        /// Built by concatenation, not set union. Because the two combined arrays repeat their
        /// sources, gun turret ids appear three times and missile turret and detector ids twice.
        /// The length is 6+6+5+5+5+6+10+10 = 53, while there are only 33 distinct ids. A Contains
        /// test is unaffected, but counting or iterating sees the repeats.
        /// </summary>
        public static readonly int[] BuildingIdsDefence = BuildingIdsWalls
            .Concat(BuildingIdsGates)
            .Concat(BuildingIdsTurrets)
            .Concat(BuildingIdsMissileTurrets)
            .Concat(BuildingIdsDetectors)
            .Concat(BuildingIdsTowers)
            .Concat(BuildingIdsGunMissileTurrets)
            .Concat(BuildingIdsGunTurretsDetectors)
            .ToArray();

        /// <summary>
        /// Constants have no initialization order, so these can sit below the arrays. Decor objects
        /// 001 to 038 form the unbroken run 280–317: the number in the name plus 279 gives the id,
        /// for example 038 gives 317.
        /// </summary>
        public const int BuildingIdDecorObject001 = 280;
        public const int BuildingIdDecorObject002 = 281;
        public const int BuildingIdDecorObject003 = 282;
        public const int BuildingIdDecorObject004 = 283;
        public const int BuildingIdDecorObject005 = 284;
        public const int BuildingIdDecorObject006 = 285;
        public const int BuildingIdDecorObject007 = 286;
        public const int BuildingIdDecorObject008 = 287;
        public const int BuildingIdDecorObject009 = 288;
        public const int BuildingIdDecorObject010 = 289;
        public const int BuildingIdDecorObject011 = 290;
        public const int BuildingIdDecorObject012 = 291;
        public const int BuildingIdDecorObject013 = 292;
        public const int BuildingIdDecorObject014 = 293;
        public const int BuildingIdDecorObject015 = 294;
        public const int BuildingIdDecorObject016 = 295;
        public const int BuildingIdDecorObject017 = 296;
        public const int BuildingIdDecorObject018 = 297;
        public const int BuildingIdDecorObject019 = 298;
        public const int BuildingIdDecorObject020 = 299;
        public const int BuildingIdDecorObject021 = 300;
        public const int BuildingIdDecorObject022 = 301;
        public const int BuildingIdDecorObject023 = 302;
        public const int BuildingIdDecorObject024 = 303;
        public const int BuildingIdDecorObject025 = 304;
        public const int BuildingIdDecorObject026 = 305;
        public const int BuildingIdDecorObject027 = 306;
        public const int BuildingIdDecorObject028 = 307;
        public const int BuildingIdDecorObject029 = 308;
        public const int BuildingIdDecorObject030 = 309;
        public const int BuildingIdDecorObject031 = 310;
        public const int BuildingIdDecorObject032 = 311;
        public const int BuildingIdDecorObject033 = 312;
        public const int BuildingIdDecorObject034 = 313;
        public const int BuildingIdDecorObject035 = 314;
        public const int BuildingIdDecorObject036 = 315;
        public const int BuildingIdDecorObject037 = 316;
        public const int BuildingIdDecorObject038 = 317;

        /// <summary>
        /// Ids 405–421 are consecutive in declaration order. BuildingIdBarrel3 and
        /// BuildingIdBarrel4 (415, 416) follow the boxes rather than sitting next to the first two
        /// barrels.
        /// </summary>
        public const int BuildingIdBarrel1 = 405;
        public const int BuildingIdBarrel2 = 406;
        public const int BuildingIdAntiTank = 407;
        public const int BuildingIdLampPost = 408;
        public const int BuildingIdLights = 409;
        public const int BuildingIdProjector = 410;
        public const int BuildingIdTurnpike = 411;
        public const int BuildingIdBox1 = 412;
        public const int BuildingIdBox2 = 413;
        public const int BuildingIdBox3 = 414;
        public const int BuildingIdBarrel3 = 415;
        public const int BuildingIdBarrel4 = 416;
        public const int BuildingId2011May9_Fire = 417;
        public const int BuildingId2011May9_Flag = 418;
        public const int BuildingId2011May9_StatueGold = 419;
        public const int BuildingId2011May9_StatueSilver = 420;
        public const int BuildingId2011May9_Tank = 421;
        /// <summary>
        /// Roads take 500 and 501. No constant here uses 502–505; the robot ids start at 506.
        /// </summary>
        public const int BuildingIdRoad01 = 500;
        public const int BuildingIdRoad02 = 501;
        public const int BuildingIdRobot1 = 506;
        public const int BuildingIdRobot2 = 507;
        public const int BuildingIdRobot3 = 508;
        public const int BuildingIdCyborgBarrel = 509;

        public const int BuildingIdRobot21 = 510;
        public const int BuildingIdRobot22 = 511;
        public const int BuildingIdRobot23 = 512;

        /// <summary>
        /// Flag ids form one consecutive run from 601 to 638, 38 entries in declaration order.
        /// </summary>
        public const int BuildingIdUkraineFlagId = 601;
        public const int BuildingIdBelarusFlagId = 602;
        public const int BuildingIdRussiaFlagId = 603;
        public const int BuildingIdGreatBritainFlagId = 604;
        public const int BuildingIdUsaFlagId = 605;
        public const int BuildingIdCanadaFlagId = 606;
        public const int BuildingIdChinaFlagId = 607;
        public const int BuildingIdConfederationFlagId = 608;
        public const int BuildingIdGermanyFlagId = 609;
        public const int BuildingIdMutantFlagId = 610;
        public const int BuildingIdItalyFlagId = 611;
        public const int BuildingIdSouthKoreaFlagId = 612;
        public const int BuildingIdFranceFlagId = 613;
        public const int BuildingIdJollyRogerFlagId = 614;
        public const int BuildingIdWastelandFlagId = 615;
        public const int BuildingIdSpainFlagId = 616;
        public const int BuildingIdTurkeyFlagId = 617;
        public const int BuildingIdAustraliaFlagId = 618;
        public const int BuildingIdScotlandFlagId = 619;
        public const int BuildingIdNorthernIrelandFlagId = 620;
        public const int BuildingIdKazakhstanFlagId = 621;
        public const int BuildingIdIrishFlagId = 622;
        public const int BuildingIdMexicoFlagId = 623;
        public const int BuildingIdSwedenFlagId = 624;
        public const int BuildingIdAzerbaijanFlagId = 625;
        public const int BuildingIdIndonesiaFlagId = 626;
        public const int BuildingIdGeorgiaFlagId = 627;
        public const int BuildingIdPortugalFlagId = 628;
        public const int BuildingIdFinnishFlagId = 629;
        public const int BuildingIdEgyptFlagId = 630;
        public const int BuildingIdDutchFlagId = 631;
        public const int BuildingIdDenmarkFlagId = 632;
        public const int BuildingIdBulgaryFlagId = 633;
        public const int BuildingIdBrazilFlagId = 634;
        public const int BuildingIdNewZealandFlagId = 635;
        public const int BuildingIdPhilippinesFlagId = 636;
        public const int BuildingIdArmeniaFlagId = 637;
        public const int BuildingIdPolandFlagId = 638;

        /// <summary>
        /// BuildingIdSculpture3 is 703, so 702 is not assigned. From 703 the ids run consecutively
        /// up to BuildingIdTowerDecor at 718.
        /// </summary>
        public const int BuildingIdSculpture1 = 700;
        public const int BuildingIdSculpture2 = 701;
        public const int BuildingIdSculpture3 = 703;
        public const int BuildingIdDecorSoldier1 = 704;
        public const int BuildingIdDecorSoldier2 = 705;
        public const int BuildingIdGibbet = 706;
        public const int BuildingIdCyborgHell = 707;
        public const int BuildingIdCyborgPumpkin = 708;
        public const int BuildingIdStalker = 709;
        public const int BuildingIdCyberdog = 710;
        public const int BuildingIdDogStuff = 711;
        public const int BuildingIdCar1 = 712;
        public const int BuildingIdCar2 = 713;
        public const int BuildingIdCar3 = 714;
        public const int BuildingIdCar4 = 715;

        public const int BuildingIdWallDecor1 = 716;
        public const int BuildingIdWallDecor2 = 717;

        public const int BuildingIdTowerDecor = 718;

        /// <summary>
        /// The NY-prefixed ids run from 719 to 734 with 723 not assigned. The two
        /// BuildingIdNY7ChristmasValkyrie entries are 722 and 725, so they are not adjacent.
        /// </summary>
        public const int BuildingIdNY1ChristmasTreeStandard = 719;
        public const int BuildingIdNY2ChristmasTreeRadioactive = 720;
        public const int BuildingIdNY3MajorClaus = 721;
        public const int BuildingIdNY7ChristmasValkyrie1 = 722;
        public const int BuildingIdNY6Yeti = 724;
        public const int BuildingIdNY7ChristmasValkyrie2 = 725;
        public const int BuildingIdNY8Class2GIFTBox = 726;
        public const int BuildingIdNY9AuroraOstentatious = 727;
        public const int BuildingIdNY10Fireworks = 728;
        public const int BuildingIdNY11MemorialFireworks = 729;
        public const int BuildingIdNYSnowman = 730;
        public const int BuildingIdNYDeer = 731;
        public const int BuildingIdNYSledge = 732;
        public const int BuildingIdNYRobot1 = 733;
        public const int BuildingIdNYRobot2 = 734;

        /// <summary>
        /// Ids 735–747 run consecutively through this group and the next three.
        /// </summary>
        public const int BuildingId2012StValentines1 = 735;
        public const int BuildingId2012StValentines2 = 736;
        public const int BuildingId2012StValentines3 = 737;
        public const int BuildingId2012StValentines4 = 738;

        public const int BuildingId2012Feb23Bomb = 739;
        public const int BuildingId2012Feb23Hologram = 740;
        public const int BuildingId2012Feb23Transformer = 741;
        public const int BuildingId2012Feb23Gun = 742;

        public const int BuildingIdFailureToEmitters = 743;

        public const int BuildingId2013StValentines1 = 744;
        public const int BuildingId2013StValentines2 = 745;
        public const int BuildingId2013StValentines3 = 746;
        public const int BuildingId2013StValentines4 = 747;

        /// <summary>
        /// This set takes 755–762, leaving 748–754 unassigned.
        /// </summary>
        public const int BuildingIdNY14Decor1 = 755;
        public const int BuildingIdNY14Decor2 = 756;
        public const int BuildingIdNY14Decor3 = 757;
        public const int BuildingIdNY14Decor4 = 758;
        public const int BuildingIdNY14Decor5 = 759;
        public const int BuildingIdNY14Decor6 = 760;
        public const int BuildingIdNY14Decor7 = 761;
        public const int BuildingIdNY14Decor8 = 762;

        public const int BuildingIdExtractorRig = 800;

        public const int BuildingIdWomanStatue = 801;
        public const int BuildingIdRepairingRobot = 802;

        // Лимит борки мутагеном
        public const int MutagenBarrelsLimit = 22;

        public const int BuildingIdLogisticsCenter = 850;

        /// <summary>
        /// Like MutagenBarrelsLimit, these are limits (10 and 6), not type ids. None of the type
        /// ids in this class equals 22, 10 or 6.
        /// </summary>
        public const int RobotLimitCont = 10;
        public const int HeligetRobotLimitCont = 6;

        /// <summary>
        /// These return to the core range right after BuildingIdSilverMine at 154, which leaves 153
        /// as the only unassigned value between 100 and 156.
        /// </summary>
        public const int BuildingIdHeroBuilding = 155;
        public const int BuildingIdHeroCraftWorkshop = 156;
    }
}
