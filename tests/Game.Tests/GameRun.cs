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

        /// <summary>A second start of the game on the same device (data folder) and server as an earlier run.</summary>
        public GameRun(GameRun earlier) : this(null, earlier) { }

        public GameRun(string update = null, GameRun earlier = null)
        {
            ownsData = earlier == null;
            DataPath = earlier?.DataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable(Application.DataPathVariable, DataPath);
            ResetGameStatics();
            EngineHost.Reset();
            EngineHost.Output = null;
            Server = earlier?.Server ?? new Server(FreePort(), Path.Combine(AppContext.BaseDirectory, "data"), update);
            if (earlier == null)
                Server.Start();
            Environment.SetEnvironmentVariable(Assets.Scripts.Api.RestApi.SERVER_URL_VARIABLE, Server.BaseUrl);
            Player.Start();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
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

        /// <summary>Runs a command with the game cut off from the server (its address a loopback port nobody listens on), then joins it again.</summary>
        public void DoOffline(string command, float seconds)
        {
            Environment.SetEnvironmentVariable(Assets.Scripts.Api.RestApi.SERVER_URL_VARIABLE, "http://127.0.0.1:" + FreePort() + "/");
            Do(command, seconds);
            Environment.SetEnvironmentVariable(Assets.Scripts.Api.RestApi.SERVER_URL_VARIABLE, Server.BaseUrl);
        }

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

        /// <summary>Taps the gameplay screen (a first tap finishes the typing), then lets the next scene come.</summary>
        public void Advance(float seconds = 4f)
        {
            if (UnityEngine.Object.FindObjectsOfType(typeof(RedBlueGames.Tools.TextTyper.TextTyper)).Cast<RedBlueGames.Tools.TextTyper.TextTyper>().Any(t => t.IsTyping))
                Do("tap", 0.1f);
            Do("tap", seconds);
        }

        /// <summary>Waits for the chapter title screen to give way to gameplay, then taps at once, during the background's fade.</summary>
        public void TapAsGameplayEnters()
        {
            for (int i = 0; i < 300 && !Active<ChapterTitleScreen>(); i++) EngineHost.Step();
            for (int i = 0; i < 300 && Active<ChapterTitleScreen>(); i++) EngineHost.Step();
            Do("tap", 4);
        }

        /// <summary>From the chapters screen: plays the current chapter up to its first scene.</summary>
        public void StartChapter()
        {
            Do("do ChapterScreen.PlayButtonClickEvent", 6);
        }

        /// <summary>Plays on, scene after scene, as a player would (first answer, a typed name), until the end of chapter screen.</summary>
        public void PlayToEndOfChapter()
        {
            for (int i = 0; i < 40 && !EndOfChapter.instance.gameObject.activeSelf; i++)
            {
                if (GamePlayScreen.instance.answersPanel.gameObject.activeInHierarchy)
                    Do("do GamePlayScreen.OnAnswerButton 0", 4);
                else if (GamePlayPhoneSMS.instance.objAnswers[0].activeInHierarchy)
                    Do("do GamePlayPhoneSMS.OnAnswerButton 0", 4);
                else if (GamePlayScreen.instance.inputBoxPanel.gameObject.activeInHierarchy)
                {
                    Do("set GamePlayScreen.textAskDialogInputField Ann");
                    Do("do GamePlayScreen.OnInputDataOK", 4);
                }
                else
                    Advance();
            }
            Run(3);
        }

        /// <summary>Makes an e-mail account on the server, as another device would have.</summary>
        public void CreateAccount(string email, string password)
        {
            using (var http = new System.Net.Http.HttpClient())
            {
                var body = new System.Net.Http.StringContent("{\"email\":\"" + email + "\",\"password\":\"" + password + "\"}");
                http.PostAsync(Server.BaseUrl + "auth/account", body).Result.EnsureSuccessStatusCode();
            }
        }

        public string PopupText { get { return PopupScreen.instance.txtMessage.text; } }
        public bool PopupShown { get { return PopupScreen.instance.gameObject.activeSelf; } }

        public void Dispose()
        {
            if (!ownsData)
                return;
            Server.Dispose();
            try { Directory.Delete(DataPath, true); } catch (Exception) { }
        }
    }
}
