/*
 * Named colour styles for labels, buttons and headers. Values are implicit from 0 in declaration
 * order, so inserting a member renumbers every later one.
 */
namespace Assets.ViewModel.Base.Common {
    public enum ColorType {
        WhiteLabel,
        BlueLabel,
        YellowLabel,
        UraniumLabel,
        TitaniteLabel,
        CreditsLabel,
        CrystalsLabel,
        AntigeneLabel,
        BiochipsLabel,
        NeutralWhiteLabel,

        ClanmateBlueLabel,
        AllyGreenLabel,
        EnemyRedLabel,

        OrangeButton,
        GreenButton,
        BlueButton,
        PurpleButton,
        RedButton,
        CrystalButton,

        OffenceLabel,
        DefenceLabel,
        ReconLabel,

        UraniumHeader,
        TitaniteHeader,
        CreditsHeader,
        CrystalsHeader,
        ArtifactsHeader,
        BiochipsHeader,
        ArtifactsLabel,
        ReconHeader,
        RaidHeader, //"Raid" row header
        DefHeader, //"Def" row header
        AllyGreenHeader,
        EnemyRedHeader,

        ConstructionItems,
        KingLabel,
        UpgradableUnitItemsButton, 
        UpgradableUnitItemsLabel, 
        SilverLabel,

        HeroExperience,
        HeroEnergy,
        
        InactiveGrayLabel,
        RedWarning,

        /// <summary>
        /// Grade colours take 43 (PoorGrade) through 48 (PristineGrade), and their values rise in
        /// the declared grade order.
        /// </summary>
        PoorGrade,
        BasicGrade,
        FineGrade,
        GoodGrade,
        ExceptionalGrade,
        PristineGrade,

        /// <summary>
        /// Black is declared last and so holds 49, the highest value.
        /// </summary>
        Black
    }
}
