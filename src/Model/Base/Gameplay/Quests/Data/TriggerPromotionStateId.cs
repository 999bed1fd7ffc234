/*
 * Trigger promotion states New zero, IsRead five, Closed eight, Bought nine.
 */
namespace Assets.Model.Base.Gameplay.Quests.Data {
    public enum TriggerPromotionStateId {
        New = 0,
        IsRead = 5,
        Closed = 8,
        Bought = 9
    }
}
