// Stand-in for the game server: the command line.
//   dotnet run --project stubs/GameServer -- [--port N] [--version V] [--maintenance YYYYMMDDhhmmss] [--turn-over SECONDS] [--turn N]
// Runs until killed or Ctrl-C.
using System;
using System.Globalization;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8284;
            string version = "1.7.2";
            long maintenance = 0;
            int turnOver = World.FirstTurnOverSeconds;
            int turn = -1;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--port":
                            port = int.Parse(args[++i], CultureInfo.InvariantCulture);
                            break;
                        case "--version":
                            version = args[++i];
                            break;
                        case "--maintenance":
                            maintenance = long.Parse(args[++i], CultureInfo.InvariantCulture);
                            break;
                        case "--turn-over":
                            turnOver = int.Parse(args[++i], CultureInfo.InvariantCulture);
                            break;
                        case "--turn":
                            turn = int.Parse(args[++i], CultureInfo.InvariantCulture);
                            break;
                        default:
                            throw new ArgumentException("unknown option " + args[i]);
                    }
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: GameServer [--port N] [--version V] [--maintenance YYYYMMDDhhmmss] [--turn-over SECONDS] [--turn N]");
                return 2;
            }

            GameServer server = new GameServer(port);
            server.Version = version;
            server.MaintenanceTime = maintenance;
            server.World.NextTurnOverTime = World.ToLong(server.World.Clock().AddSeconds(turnOver));
            if (turn >= 0)
            {
                server.World.TurnNum = turn;
            }
            server.Start();
            Console.WriteLine("Game server stand-in listening on " + server.Url);
            Console.WriteLine("Seeded player: nickname " + World.SeedNickname + ", id " + World.SeedId
                + ", password " + World.SeedPassword + "; version " + version + ", maintenance " + maintenance);

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
