/*
 * App rating outcomes: None is 0, then like and dislike, each with Ok or Cancel.
 */
namespace Assets.Model.Base.Gameplay.Users.Commands {
    public enum AppRateResult {
        None = 0,
        LikeOk = 1,
        LikeCancel = 2,
        DislikeOk = 3,
        DislikeCancel = 4
    }
}
