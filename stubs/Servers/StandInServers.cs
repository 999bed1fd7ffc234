// Stand-in for the game's servers: the auth server and the game server together, sharing their
// accounts, on 127.0.0.1 (port 0: a free one). The start example's command line and the tests
// start them this way.
using System;
using System.IO;

namespace Servers
{
    public class StandInServers : IDisposable
    {
        public StandInServers(int authPort = 0, int gamePort = 0, string dataFolder = null)
        {
            Accounts = new Accounts();
            Game = new GameServer(gamePort, Accounts, dataFolder ?? Path.Combine(AppContext.BaseDirectory, "Data"));
            Auth = new AuthServer(authPort, Accounts, () => Game.Address);
            Game.Start();
            Auth.Start();
        }

        public Accounts Accounts { get; private set; }

        public AuthServer Auth { get; private set; }

        public GameServer Game { get; private set; }

        public void Dispose()
        {
            Auth.Dispose();
            Game.Dispose();
        }
    }
}
