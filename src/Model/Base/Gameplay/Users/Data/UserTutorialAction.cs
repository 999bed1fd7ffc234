/*
 * Tutorial step actions valued 0, 1 and 2; ExitComplete is written as 1 << 1.
 */
namespace Assets.Model.Base.Gameplay.Users.Data {
    public enum UserTutorialAction {
        EnteredStep = 0,
        ExitSkip = 1,
        ExitComplete = 1 << 1
    }
}
