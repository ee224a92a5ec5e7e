using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// One run of the game as the player starts it: a fresh engine and data folder, the server
    /// stand-in on a free loopback port, the scene built and woken. Frames are stepped on the
    /// engine's clock.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly Server Server;
        public readonly Player Player = new Player();
        public readonly string DataPath;
        readonly bool ownsData;

        public GameRun(string update = null, string dataPath = null, bool start = true)
        {
            ownsData = dataPath == null;
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable(Application.DataPathVariable, DataPath);
            ResetGameStatics();
            EngineHost.Reset();
            EngineHost.Output = null;
            Server = new Server(FreePort(), Path.Combine(AppContext.BaseDirectory, "data"), update);
            Server.Start();
            Environment.SetEnvironmentVariable(Assets.Scripts.Api.RestApi.SERVER_URL_VARIABLE, Server.BaseUrl);
            if (start)
                Player.Start();
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>The game's statics outlive a run: events and plain singletons are cleared, as a new process would have them.</summary>
        static void ResetGameStatics()
        {
            foreach (Type t in typeof(GameManager).Assembly.GetTypes())
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly && (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType == t))
                        f.SetValue(null, null);
        }

        public void Run(float seconds) { EngineHost.Run(seconds); }

        /// <summary>Runs a player command (do, set, key, tap) and lets the game answer.</summary>
        public void Do(string command, float seconds = 1f)
        {
            int before = EngineHost.Printed.Count;
            Player.Execute(command);
            string failure = EngineHost.Printed.Skip(before).FirstOrDefault(l => l.StartsWith("Command failed"));
            Assert.True(failure == null, failure);
            Run(seconds);
        }

        /// <summary>What look prints now.</summary>
        public List<string> Look()
        {
            int before = EngineHost.Printed.Count;
            Player.Look();
            return EngineHost.Printed.Skip(before).ToList();
        }

        public bool Shows(string text) { return Look().Any(l => l.Contains(text)); }
        public bool Printed(string text) { return EngineHost.Printed.Any(l => l.Contains(text)); }
        public bool Active<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Length > 0; }
        public int Requests(string route) { lock (Server.Requests) return Server.Requests.Count(r => r.Contains(route)); }

        /// <summary>Starts and signs in as a guest: the chapters screen.</summary>
        public GameRun AsGuest()
        {
            Run(4);
            Do("do TitleScreen.PlayNowClickEvent", 3);
            return this;
        }

        public void Dispose()
        {
            Server.Dispose();
            if (ownsData)
                try { Directory.Delete(DataPath, true); } catch (Exception) { }
        }
    }
}
