/*
 * Interaction kinds numbered 0 to 4; the default value 0 is Robbery.
 */
namespace Assets.Model.Base.Gameplay.UserInteractions {
    public enum ActionType {
        Robbery = 0,
        Intelligence = 1,
        Invade = 2,
        Reinforcement = 3,
        MissileStrike = 4
    }
}
