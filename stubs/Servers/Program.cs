// Stand-in for the game's servers: the program that runs the auth server and the game server
// until it is stopped (Ctrl+C).
//   dotnet run --project stubs/Servers -- [--auth-port N] [--game-port N]
using System;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int authPort = 0, gamePort = 0;
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--auth-port":
                        authPort = int.Parse(args[++i]);
                        break;
                    case "--game-port":
                        gamePort = int.Parse(args[++i]);
                        break;
                    default:
                        Console.Error.WriteLine("Usage: Servers [--auth-port N] [--game-port N]");
                        return 2;
                }
            }

            using (var servers = new StandInServers(authPort, gamePort))
            {
                Console.WriteLine("Auth server: " + servers.Auth.Url);
                Console.WriteLine("Game server: " + servers.Game.Address);

                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.Wait();
            }
            return 0;
        }
    }
}
