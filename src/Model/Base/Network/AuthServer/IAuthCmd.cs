using Assets.Model.Base.Network.GameServer.Utils;

namespace Assets.Model.Base.Network.AuthServer {
    /// <summary>
    /// Defines the interface for asynchronous commands, which executes a request to an authorization server (API Key).
    /// </summary>
    public interface IAuthCmd : ICmd {
        /// <summary>
        /// Request and response are read-only here; the implementer sets them.
        /// </summary>
        AuthRequest Request { get; }
        AuthResponse Response { get; }
    }
}
