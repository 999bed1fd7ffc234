/*
 * Offer priorities where zero is High, and Low shares Regular's value two.
 */
namespace Assets.Model.Base.Gameplay.Quests {
    public enum AggresiveOfferPriority {
        High = 0,
        Medium = 1,
        Regular = 2,
        Low = Regular
    }
}
