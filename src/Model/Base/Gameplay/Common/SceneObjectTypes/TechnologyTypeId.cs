/*
 * Technology ids with fixed numbers from 1050; members are grouped by building and unit rather
 * than by value, so the numbers are not in listed order.
 */
namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes
{
    /// <summary>
    /// Описывает уникальные идентификаторы технологий
    /// </summary>
    public enum TechnologyTypeId
    {
        CommandCenter = 1050,
        Parade = 1051,
        TradeGate = 1052,
        TransportService = 1053,
        ChamberOfCommerce = 1054,
        FinancialCorporation = 1055,
        MetallurgicalComplex = 1056,
        UraniumPreparationFactory = 1057,
        Barracks = 1058,

        CyberDog = 1059,

        Quarters = 1060,
        Fury = 1061,

        MotorizedInfantryFactory = 1062,
        /// <summary>
        /// Scorpio is 1078, well after its group's factory at 1062.
        /// </summary>
        Scorpio = 1078,

        ArmouredUnitsFactory = 1063,
        Elephant = 1079,

        ArtillerySystemsCenter = 1065,
        Vulcano = 1068,

        ArtillerySystemsCenterAdv = 1066,
        Mars = 1069,

        EmbrasureSystems = 1072,
        EmbrasureSystems2 = 1073,
        EmbrasureSystems3 = 1074,
        EmbrasureSystems4 = 1075,
        /// <summary>
        /// EmbrasureSystems5 and 6 jump to 1089 and 1100 after the run 1072 to 1075.
        /// </summary>
        EmbrasureSystems5 = 1089,
        EmbrasureSystems6 = 1100,

        Airbase = 1076,
        /// <summary>
        /// AerospaceComplex at 1070 is lower than Airbase at 1076 though listed after it.
        /// </summary>
        AerospaceComplex = 1070,
        PhotonCesar = 1071,
        Nike = 1080,

        /// <summary>
        /// Four troop lines of four ids each fill 1081 to 1097, with 1089 taken by
        /// EmbrasureSystems5.
        /// </summary>
        DefensiveTroops1 = 1081,
        DefensiveTroops2 = 1082,
        DefensiveTroops3 = 1083,
        DefensiveTroops4 = 1084,

        SpecialForcesTroops1 = 1085,
        SpecialForcesTroops2 = 1086,
        SpecialForcesTroops3 = 1087,
        SpecialForcesTroops4 = 1088,

        IncubatorTroops1 = 1090,
        IncubatorTroops2 = 1091,
        IncubatorTroops3 = 1092,
        IncubatorTroops4 = 1093,

        EarlyIncubatorTroops1 = 1094,
        EarlyIncubatorTroops2 = 1095,
        EarlyIncubatorTroops3 = 1096,
        EarlyIncubatorTroops4 = 1097,
    }
}
