/*
 * Registration types; the default value 0 is Unknown and StartNow is 1.
 */
namespace Assets.Model.Base.Gameplay.Users.Data {
    public enum UserRegType {
        Unknown = 0,
        StartNow = 1,
    }
}
