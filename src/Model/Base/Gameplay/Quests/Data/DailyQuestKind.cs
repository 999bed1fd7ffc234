/*
 * Daily quest kinds numbered from one; zero, the default, matches none.
 */
namespace Assets.Model.Base.Gameplay.Quests.Data {
    public enum DailyQuestKind {
        Daily = 1,
        Alliance = 2,
        Vip = 3,
    }
}
