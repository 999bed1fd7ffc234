using Assets.Model.Base.Network.GameServer.Utils;
using Assets.Model.Base.Network.HttpServer;

namespace Assets.Model.Base.Network.GameServer {
    /// <summary>
    /// Defines the interface for asynchronous commands, which executes a request to a main game server.
    /// </summary>
    public interface IGameCmd : ICmd, IHttpCmd {
        /// <summary>
        /// Session is settable, so a command can take a session value assigned after it is created.
        /// </summary>
        GameRequest Request { get; }
        GameResponse Response { get; }
        int Session { get; set; }
        /// <summary>
        /// True means the command runs without using Session.
        /// </summary>
        bool IgnoreSession { get; }
    }
}
