using JetBrains.Annotations;

namespace Assets.Model.Base.Common.Errors
{
    /// <summary>
    /// Records which flow issued the failing command, so error handling can depend on the context
    /// the request came from.
    /// </summary>
    [UsedImplicitly]
    public enum ErrorSource
    {
        Auth, // executed from authorization window
        SignIn, // executed from sign in window
        InitGame, // executed while the game loads after sign in
        AutoRefresh, // this command executed by timer
        GameCommand // executed from the game context. for example after trading action is confirmed
    }
}
