/*
 * Quest groups numbered contiguously zero to ten, Undefined being zero and so the default.
 */
namespace Assets.Model.Base.Gameplay.Quests.Data {
    public enum QuestGroup {
        Undefined = 0,
        Construction = 1,
        Scientific = 2,
        Military = 3,
        Achievement = 4,
        Promotion = 5,
        TreasureQuest = 6,
        GlobalMission = 7,
        Daily = 8,
        Done = 9,
        Hero = 10,
    }
}
