/*
 * Quest completion codes numbered sparsely from 1 to 56, with troop and resource actions in the
 * twenties and hero actions from 50 on.
 */
namespace Assets.Model.Base.Gameplay.Quests.Completions {
    public enum QuestCompletionByServerCode
    {
        /// <summary>
        /// No member is zero, so default(QuestCompletionByServerCode) has no name and
        /// Enum.IsDefined returns false for it.
        /// </summary>
        ChangeSectorName = 1,
        SaveWarcamp = 2,
        AddClanMember = 5,
        SellDrawingPart = 11,
        ResurrectUnit = 12,
        ResurrectFreeUnit = 13,
        CreateOrAcceptTradingOffer = 15,
        SendTroopsUnit = 20,
        SendTradingUnitWithResources = 21,
        SendTradingUnitWithDrawing = 22,
        RetrievedTroopsFromBunker = 23,
        SentUnitToBunker = 24,
        CaptureMine = 25,
        CollectResourcesFromMine = 26,
        CollectResourcesFromLocalStorage = 27,
        CollectResourcesFromOccupiedSector = 28,
        SendTroopsToBunker = 29,
        CreateAcademy = 31,
        CraftGem = 32,
        CreateAlliance = 33,
        UserHeroItem = 35,
        UpgradeItem = 36,
        UnsealItem = 37,
        ChangeHeroSkin = 50,
        HeroFirstItemCraft = 51,
        MaterialCombine = 52,
        HeroItemCraft = 53,
        HeroItemDisassembly = 54,
        EnemyHeroKill = 55,
        HeroResurrect = 56
    }
}
