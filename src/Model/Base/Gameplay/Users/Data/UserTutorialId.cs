namespace Assets.Model.Base.Gameplay.Users.Data {
    /// <summary>
    /// Unknown is 0; the tutorial ids run from 1 to 16 without gaps.
    /// </summary>
    public enum UserTutorialId {
        Unknown = 0,
        Main = 1,
        GlobalMap = 2,
        Items = 3,
        SendTroops = 4,
        CCFirstLocation = 5,
        Outro = 6,
        Items2 = 7,
        BuildUranium = 8,
        ResearchImplants = 9,
        BuildBarracks = 10,
        TrainTrooper = 11,
        AttackLocation = 12,
        ReadBattleReport = 13,
        Postscript = 14,

        /// <summary>
        /// not a real tutorial, but a server trigger to create the popup
        /// </summary>
        ChoseHero = 15,
        /// <summary>
        /// not a real tutorial, but a server trigger to mark certain window as already opened
        /// </summary>
        CreateHeroItem = 16
    }
}
