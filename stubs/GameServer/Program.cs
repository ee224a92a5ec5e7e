// Stand-in of the game's REST server: a plain console program on the loopback address. It answers
// each URL the game's RestApi builds, keeps accounts, sessions, energy, chapter progress and
// timers in memory, and serves its data/ folder (config, localization, chapters and story, bank,
// FAQ, games, pictures, blank placeholder art). Settings: GAME_SERVER_PORT (default 8080),
// GAME_SERVER_UPDATE ("optional" or "force": the config asks for an update).
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int p) ? p : 8080;
            string data = Path.Combine(AppContext.BaseDirectory, "data");
            using (var server = new Server(port, data, Environment.GetEnvironmentVariable("GAME_SERVER_UPDATE")))
            {
                server.Start();
                Console.WriteLine("Game server stand-in listening on " + server.BaseUrl);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
            return 0;
        }
    }
}
