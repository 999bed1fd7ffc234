/*
 * Worker states; the default value 0 is Disabled, Ready is 1 and Busy is 2.
 */
namespace Assets.Model.Base.Gameplay.Users {
    public enum WorkerState {
        Disabled = 0,
        Ready = 1,
        Busy = 2
    }
}
