/*
 * Global mission motivation kinds: Positive zero, Negative one, Rating two.
 */
namespace Assets.Model.Base.Gameplay.Quests.Data {
    public enum GlobalMissionMotivation {
        Positive = 0,
        Negative = 1,
        Rating = 2
    }
}
