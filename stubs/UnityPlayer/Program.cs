// Unity player stand-in: the start of the game. It builds the scene, runs frames paced to the wall
// clock and reads commands, one a line, from standard input. With --with-server it also starts the
// game server stand-in on this machine (port GAME_SERVER_PORT, default 8080). Settings: GAME_SERVER_URL
// (the server's address, as RestApi reads it) and GAME_DATA_PATH (the data folder).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Assets.Scripts.Api;
using UnityEngine;

namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            GameServer.Server server = null;
            if (Array.IndexOf(args, "--with-server") >= 0)
            {
                int port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int p) ? p : 8080;
                server = new GameServer.Server(port, Path.Combine(AppContext.BaseDirectory, "data"), Environment.GetEnvironmentVariable("GAME_SERVER_UPDATE"));
                server.Start();
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(RestApi.SERVER_URL_VARIABLE)))
                    Environment.SetEnvironmentVariable(RestApi.SERVER_URL_VARIABLE, server.BaseUrl);
                Console.WriteLine("Game server stand-in listening on " + server.BaseUrl);
            }

            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            var player = new Player();
            player.Start();
            var clock = Stopwatch.StartNew();
            long frame = 0;
            bool running = true;
            while (running && !EngineHost.QuitRequested)
            {
                EngineHost.Step();
                frame++;
                while (running && UnityEngine.Time.time >= player.WaitUntil && commands.TryTake(out string command))
                    running = player.Execute(command);
                if (commands.IsCompleted && UnityEngine.Time.time >= player.WaitUntil) running = false;
                long ahead = (long)(frame * EngineHost.FrameStep * 1000) - clock.ElapsedMilliseconds;
                if (ahead > 0) Thread.Sleep((int)ahead);
            }
            server?.Dispose();
            return 0;
        }
    }
}
