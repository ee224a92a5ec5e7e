/*
 * Checks single rules in the game's classes rather than whole journeys: login persistence in
 * GameData, response handling in GameManager, text-slot compaction, scene layout and weather, the
 * e-mail check, timer format, the pending-purchase file, the object pool, localization, popups and
 * the asset cache. Tests that need the engine start a GameRun, which gives a fresh data folder and
 * cleared statics. The rest create the class directly and call a private method by reflection.
 * Private members are found by name, so renaming them breaks these tests at run time, not at
 * compile time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using poco;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules the jobs rest on, each group through the class that holds it.</summary>
    public class RulesTests
    {
        /// <summary>
        /// These are the six PlayerPrefs keys a login writes. The persistence test removes each in
        /// turn to show that any one missing means no stored user.
        /// </summary>
        static readonly string[] PersistedKeys = { "_payload_auth_token", "_payload_is_guest", "_payload_is_email_confirmed", "_payload_avatarId", "_payload_getUserId", "_payload_username" };

        /// <summary>
        /// Builds a successful login answer with the given token: user 7, not a guest, state 1, and
        /// avatar 42 in the session.
        /// </summary>
        static LoginResponse.RootObject Login(string token)
        {
            return new LoginResponse.RootObject
            {
                payload = new LoginResponse.Payload { token = token, user = new LoginResponse.User { id = 7, guest = false, state = 1, username = "ann" } },
                session = new BaseRootObject.Session { avatar = new BaseRootObject.SessionAvatar { id = 42 } }
            };
        }

        /// <summary>
        /// A stored login is read back by a new GameData as a later start would read it. It fails
        /// if any one key is missing, and a login answer carrying errors is refused.
        /// </summary>
        [Fact]
        public void GameData_PersistsTheLogin_AndNeedsAllSixKeys()
        {
            // The run is here for its fresh data folder and reset statics; no frames are stepped.
            using (var game = new GameRun())
            {
                var data = new GameData();
                Assert.True(data.SetLoggedState(Login("tok")));
                var restored = new GameData();
                Assert.True(restored.IsUserPersisted());
                Assert.Equal(42, restored.GetAvatarId());
                Assert.Equal(7, restored.GetUserId());
                Assert.Equal("ann", restored.GetUserName());
                // The auth header is the token after the word Bearer.
                Assert.Equal("Bearer tok", restored.buildAuthDict()["Authorization"]);

                // Each pass writes the full login again, then removes one key, so exactly one key
                // is missing at a time. Without it the user is not persisted and no auth
                // dictionary is built.
                foreach (string key in PersistedKeys)
                {
                    data.SetLoggedState(Login("tok"));
                    PlayerPrefs.DeleteKey(key);
                    var partial = new GameData();
                    Assert.False(partial.IsUserPersisted(), key);
                    Assert.Null(partial.buildAuthDict());
                }

                // An answer with an error is refused and leaves the token from the earlier login
                // in place.
                var refused = Login("other");
                refused.errors.Add("nope");
                Assert.False(new GameData().SetLoggedState(refused));
                Assert.Equal("tok", PlayerPrefs.GetString("_payload_auth_token"));
            }
        }

        /// <summary>
        /// GameManager's response checks. Null errors count as none, and several errors are shown
        /// joined by newlines in one popup. Switching to the state already shown sends no new
        /// chapter list request. An expired session counts as logged out and sends the game to the
        /// title screen.
        /// </summary>
        [Fact]
        public void GameManager_LogoutAndExpiry_ErrorsJoined_RepeatedStateIgnored()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                GameManager manager = GameManager.instance;
                Assert.False(manager.Response_IsLoggedOut(new BaseRootObject()));
                Assert.True(manager.Response_HasErrors(new BaseRootObject { errors = new List<string> { "x" } }));
                Assert.False(manager.Response_HasErrors(new BaseRootObject { errors = null }));

                manager.Response_ShowErrors("api", new BaseRootObject { errors = new List<string> { "A", "B" } }, false);
                Assert.Equal("A\nB", game.PopupText);
                game.Do("do PopupScreen.OkayClickEvent");

                // The chapter list count before and after the switch must match, because the guest
                // is already on the chapters screen.
                int chapterLists = game.Requests("GET chapters?");
                manager.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
                game.Run(1);
                Assert.Equal(chapterLists, game.Requests("GET chapters?"));

                Assert.True(manager.Response_IsLoggedOut(new BaseRootObject { session = new BaseRootObject.Session { expired = true } }));
                // The move to the title screen happens over frames, hence Run before the screen
                // checks.
                game.Run(1);
                Assert.True(game.Active<TitleScreen>());
                Assert.False(manager.getGameData().IsUserLoggedIn());
            }
        }

        /// <summary>
        /// A token the server does not know is treated as a logout: after the chapters screen
        /// initializes and asks the server, the game is on the title screen and the token key is
        /// removed.
        /// </summary>
        [Fact]
        public void GameData_AnUnknownTokenLogsOut()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                PlayerPrefs.SetString("_payload_auth_token", "forged");
                GameManager.instance.getGameData().IsUserPersisted();
                game.Do("do ChapterScreen.CustomInit", 2);
                Assert.True(game.Active<TitleScreen>());
                Assert.False(PlayerPrefs.HasKey("_payload_auth_token"));
            }
        }

        /// <summary>
        /// SortAndCleanTextsArray moves filled slots down to a1, a2 and on, in slot order, keeping
        /// each item's value. A freed slot becomes an item whose text is null rather than a null
        /// slot. For example a2 x, a3 empty, a5 y gives a1 x with value 2, a2 y, and a3 with null
        /// text; a lone a10 moves to a1.
        /// </summary>
        [Fact]
        public void GamePlayScreen_CompactsTextSlotsInOrder()
        {
            // Created through its non-public constructor, outside any scene, because only the
            // private method is exercised.
            var play = (GamePlayScreen)Activator.CreateInstance(typeof(GamePlayScreen), true);
            MethodInfo compact = typeof(GamePlayScreen).GetMethod("SortAndCleanTextsArray", BindingFlags.NonPublic | BindingFlags.Instance);
            var texts = new ChapterDataResponse.Texts();
            texts.a2 = new ChapterDataResponse.TextItem { text = "x", value = 2 };
            texts.a3 = null;
            texts.a5 = new ChapterDataResponse.TextItem { text = "y", value = 5 };
            compact.Invoke(play, new object[] { texts });
            Assert.Equal("x", texts.a1.text);
            Assert.Equal(2, texts.a1.value);
            Assert.Equal("y", texts.a2.text);
            Assert.Null(texts.a3.text);

            var single = new ChapterDataResponse.Texts { a1 = new ChapterDataResponse.TextItem { text = "only" } };
            compact.Invoke(play, new object[] { single });
            Assert.Equal("only", single.a1.text);
            Assert.Null(single.a2.text);

            var last = new ChapterDataResponse.Texts { a10 = new ChapterDataResponse.TextItem { text = "z" } };
            compact.Invoke(play, new object[] { last });
            Assert.Equal("z", last.a1.text);
            Assert.Null(last.a2.text);
            Assert.Null(last.a10.text);
        }

        /// <summary>
        /// GameSceneView lays out figures by name. Three figures sit at x 0, 4 and 8, and scrolling
        /// to an unknown name moves nothing. Zooming on a figure scales it 1.32 times the others
        /// and lowers it to y -3.28, while an unknown zoom name leaves every scale equal.
        /// </summary>
        [Fact]
        public void GameSceneView_SlotsScrollAndZoomByName()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                GameSceneView view = GameSceneView.instance;
                view.EnableDisable(true);
                view.CustomInit();
                // A single 10 by 20 sprite serves every figure, so differences in scale or
                // position come only from the layout.
                Sprite face = Sprite.Create(new Texture2D(10, 20), new Rect(0, 0, 10, 20), Vector2.zero, 100);
                view.StartAdding();
                view.AddCharacterImage("A", face);
                view.AddCharacterImage("B", face);
                view.AddCharacterImage("C", face);
                view.ScrollToCharacter("A");
                game.Run(1.1f);
                // Positions are compared after 1.1 seconds so that any scroll animation has
                // finished.
                Assert.Equal(new[] { 0f, 4f, 8f }, view.imgCharacter.Select(c => c.transform.position.x));
                view.ScrollToCharacter("nobody");
                game.Run(1.1f);
                Assert.Equal(new[] { 0f, 4f, 8f }, view.imgCharacter.Select(c => c.transform.position.x));

                view.SetZoomInCharacter("B");
                view.Anim_ApplyNewSceneView();
                game.Run(3);
                Func<float> zoom = () => view.imgCharacter[1].transform.localScale.x / view.imgCharacter[0].transform.localScale.x;
                // The ratio is taken against the first figure, so it stays 1 when nobody is
                // zoomed.
                Assert.Equal(1.32f, zoom(), 3);
                Assert.Equal(-3.28f, view.imgCharacter[1].transform.position.y, 3);

                view.StartAdding();
                view.AddCharacterImage("A", face);
                view.AddCharacterImage("B", face);
                view.SetZoomInCharacter("nobody");
                view.Anim_ApplyNewSceneView();
                game.Run(3);
                Assert.Equal(1f, zoom(), 3);

                // A zoom kept on an animated figure while the others change frames it as ZoomIn
                // does; a slot that goes to another animated figure keeps only the new one.
                view.StartAdding();
                view.AddCharacterAnimation("Lee", "lee");
                view.SetZoomInCharacter("Lee");
                view.Anim_ApplyNewSceneView();
                game.Run(3);
                view.StartAdding();
                view.AddCharacterAnimation("Lee", "lee");
                view.AddCharacterImage("B", face);
                view.SetZoomInCharacter("Lee");
                view.Anim_ApplyNewSceneView();
                game.Run(3);
                // The animated figure must end at y -9.67 once the second scene with the added
                // figure is applied.
                Assert.Equal(-9.67f, UnityEngine.Object.FindObjectOfType<Spine.Unity.SkeletonAnimation>().transform.position.y, 3);
                view.StartAdding();
                view.AddCharacterAnimation("Jang", "lee_jang_decoupage");
                view.Anim_ApplyNewSceneView();
                game.Run(3);
                // Every SkeletonAnimation in the scene is counted, not only those held by the
                // view.
                Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Spine.Unity.SkeletonAnimation)));
            }
        }

        /// <summary>
        /// Weather turns on only the named effects and turns off the earlier ones. Rain goes off as
        /// soon as the new scene applies, while snow comes on only after about a second, hence the
        /// checks on both sides of Run(1.1f).
        /// </summary>
        [Fact]
        public void GameSceneWeather_SwitchesOnTheNamedEffectsAndOffTheOldOnes()
        {
            using (var game = new GameRun())
            {
                game.Run(1);
                GameSceneWeather weather = GameSceneWeather.instance;
                // Reads a private effect field by name; for an array field the first element
                // stands for the whole effect.
                Func<string, bool> on = name =>
                {
                    object value = typeof(GameSceneWeather).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(weather);
                    return ((Component)(value is Array a ? a.GetValue(0) : value)).gameObject.activeInHierarchy;
                };
                weather.StartAdding();
                weather.SetWeather(new ChapterDataResponse.Function { method = "weather", parameters = new List<string> { "rain", "fire", "hail" } });
                weather.Anim_ApplyNewSceneView();
                Assert.True(on("rain"));
                Assert.True(on("fire"));
                Assert.False(on("snow"));

                weather.StartAdding();
                weather.SetWeather(new ChapterDataResponse.Function { method = "weather", parameters = new List<string> { "snow" } });
                weather.Anim_ApplyNewSceneView();
                Assert.False(on("rain"));
                Assert.False(on("snow"));
                game.Run(1.1f);
                Assert.True(on("snow"));
                Assert.False(on("fire"));
            }
        }

        /// <summary>
        /// isValidEmail accepts a local part with dots, hyphens and underscores and a bracketed
        /// IP-literal domain. It rejects a domain with no dot, a space in the address, and a
        /// five-letter top-level part.
        /// </summary>
        [Fact]
        public void SupportSubScreen_EmailRule()
        {
            Assert.True(SupportSubScreen.isValidEmail("ann.b-c_d@mail.example.com"));
            Assert.True(SupportSubScreen.isValidEmail("ann@[10.0.0.1]"));
            Assert.False(SupportSubScreen.isValidEmail("ann@example"));
            Assert.False(SupportSubScreen.isValidEmail("ann example@mail.com"));
            Assert.False(SupportSubScreen.isValidEmail("ann@mail.abcde"));
        }

        /// <summary>
        /// ConvertSecondsToTimeString is looked up as static or instance, and a screen is created
        /// only when it is an instance method. 3725 seconds is 1 hour, 2 minutes and 5 seconds,
        /// each part two digits, and 0 gives all zeros.
        /// </summary>
        [Fact]
        public void FreeApScreen_TimerFormat()
        {
            MethodInfo format = typeof(FreeApScreen).GetMethod("ConvertSecondsToTimeString", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            object screen = format.IsStatic ? null : Activator.CreateInstance(typeof(FreeApScreen), true);
            Assert.Equal("01:02:05", format.Invoke(screen, new object[] { 3725 }));
            Assert.Equal("00:00:00", format.Invoke(screen, new object[] { 0 }));
        }

        /// <summary>
        /// The pending file holds one line per purchase: product, receipt and transaction separated
        /// by spaces. Removing a completed purchase leaves the other lines exactly as they were.
        /// </summary>
        [Fact]
        public void InAppPurchaseScreen_PendingFile_RemovesOnlyTheCompletedLine()
        {
            using (var game = new GameRun())
            {
                game.Run(4);
                InAppPurchaseScreen bank = InAppPurchaseScreen.instance;
                string file = Path.Combine(game.DataPath, "IAP.txt");
                bank.SavePending("a", "r1", "t1");
                bank.SavePending("b", "r2", "t2");
                bank.RemoveCompletedTransaction("a", "r1", "t1");
                Assert.Equal("b r2 t2" + Environment.NewLine, File.ReadAllText(file));
            }
        }

        /// <summary>
        /// The FAQ pool holds 12 copies. Twelve spawns give distinct objects and the thirteenth
        /// gives the first again, active. A destroyed copy is deactivated and handed out on the
        /// next spawn.
        /// </summary>
        [Fact]
        public void Spawner_HandsOutPooledCopiesInTurn_AndReusesTheOldest()
        {
            using (var game = new GameRun())
            {
                game.Run(0.1f);
                var taken = Enumerable.Range(0, 12).Select(_ => Spawner.Spawn("FAQ")).ToList();
                Assert.Equal(12, taken.Distinct().Count());
                GameObject thirteenth = Spawner.Spawn("FAQ");
                Assert.Same(taken[0], thirteenth);
                Assert.True(thirteenth.activeSelf);

                Spawner.Destroy(taken[5]);
                Assert.False(taken[5].activeSelf);
                Assert.Same(taken[5], Spawner.Spawn("FAQ"));

                // An object that did not come from the pool is really destroyed. That shows a
                // frame later, when Unity's bool conversion of a destroyed object is false.
                var stray = new GameObject("stray");
                Spawner.Destroy(stray);
                game.Run(0.1f);
                Assert.False(stray);
            }
        }

        /// <summary>
        /// GetValueForKey returns the English text, an upper-cased copy when asked, the key itself
        /// when the key is unknown, and missing_key for null. After the locale changes and
        /// LanguageChanged is raised, switching screens and running frames loads the Spanish table.
        /// </summary>
        [Fact]
        public void LocalizationManager_FallsBackToTheKey_AndReloadsOnLanguageChange()
        {
            using (var game = new GameRun())
            {
                game.Run(4);
                Assert.Equal("Oops", LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE"));
                Assert.Equal("OOPS", LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE", true));
                Assert.Equal("NO_SUCH_KEY", LocalizationManager.SharedInstance.GetValueForKey("NO_SUCH_KEY"));
                Assert.Equal("missing_key", LocalizationManager.SharedInstance.GetValueForKey(null));
                Utils.SetLocaleCode("es");
                ActionEvents.LanguageChanged();
                GameManager.instance.SwitchTo((int)Screens.Ourgames);
                game.Run(4);
                Assert.Equal("Vaya", LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE"));
            }
        }

        /// <summary>
        /// Popups report the button through the delegate given: No then OK yields DIALOG_NO then
        /// DIALOG_OK, in click order.
        /// </summary>
        [Fact]
        public void PopupScreen_OkCallsBackTheScript_NoReportsNo()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                var results = new List<int>();
                PopupScreen.instance.DisplayPopupClickEvent("t", "m", (int b) => results.Add(b), false, true);
                game.Do("do PopupScreen.NoClickEvent");
                PopupScreen.instance.DisplayPopupClickEvent("t", "m", (int b) => results.Add(b), false, true);
                game.Do("do PopupScreen.OkayClickEvent");
                Assert.Equal(new[] { PopupScreen.DIALOG_NO, PopupScreen.DIALOG_OK }, results);

                // The script form calls its PopupCallback by name, after the popup has closed.
                PopupScreen.instance.DisplayPopupClickEvent("t", "m", ChapterScreen.instance, false, true);
                // Four seconds let the chapters screen's callback run. It ends on the title screen
                // with the popup closed.
                game.Do("do PopupScreen.OkayClickEvent", 4);
                Assert.False(game.PopupShown);
                Assert.True(game.Active<TitleScreen>());
            }
        }

        /// <summary>
        /// Cached art outlives a start while localization is fetched on every start. The first run
        /// fetches each once; a second start on the same data folder and server does not fetch the
        /// logo again but does fetch localization again, and still shows the logo sprite.
        /// </summary>
        [Fact]
        public void AssetCache_KeepsFilesAcrossStarts_ButFetchesExpirableOnesAgain()
        {
            using (var game = new GameRun())
            {
                game.Run(4);
                Assert.Equal(1, game.Requests("GET art/logo.png"));
                Assert.Equal(1, game.Requests("GET localization"));

                // A run built from an earlier one shares its data folder and server, and its
                // Dispose leaves both to the outer run.
                using (var again = new GameRun(game))
                {
                    again.Run(4);
                    // Both starts talk to the same server, so these counts cover the two starts
                    // together.
                    Assert.Equal(1, game.Requests("GET art/logo.png"));
                    Assert.Equal(2, game.Requests("GET localization"));
                    Assert.Equal("game_ui_logo", TitleScreen.instance.imgTitleScreens[2].sprite.name);
                }
            }
        }
    }
}
