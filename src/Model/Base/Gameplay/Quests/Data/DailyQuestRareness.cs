/*
 * Rareness tiers numbered Basic one through Epic five; zero names none.
 */
namespace Assets.Model.Base.Gameplay.Quests.Data {
    public enum DailyQuestRareness {
        Basic = 1,
        Common = 2,
        Uncommon = 3,
        Rare = 4,
        Epic = 5,
    }
}
