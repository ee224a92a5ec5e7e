/*
 * Checks the game's start-up in three parts. The first is the path from splash to title screen,
 * with its art, flag and one English localization fetch. The second is a second start built from
 * the first run that reuses its saved login. The third is the update popup in the optional and
 * forced modes chosen by the string passed to GameRun.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartupTests
    {
        [Fact]
        public void Job01_StartUp_LoadsConfigArtAndLocalization_ThenTitle()
        {
            using (var game = new GameRun())
            {
                game.Run(1);
                Assert.True(game.Active<SplashScreen>());
                game.Run(3);
                Assert.True(game.Active<TitleScreen>());
                Assert.False(game.Active<SplashScreen>());
                // The title image at index 2 must carry the logo sprite loaded during start-up.
                Assert.Equal("game_ui_logo", TitleScreen.instance.imgTitleScreens[2].sprite.name);
                Assert.Equal("en", TitleScreen.instance.langFlag.sprite.name);
                Assert.Equal(1, game.Requests("GET localization?lang=en"));

                // A login persisted by this run takes the next start straight to the chapters.
                game.Do("do TitleScreen.PlayNowClickEvent", 3);
                // The second run is built from the first, so it carries the login saved by Play
                // Now and skips the title screen.
                using (var again = new GameRun(game))
                {
                    again.Run(4);
                    Assert.True(again.Active<ChapterScreen>());
                    Assert.False(again.Active<TitleScreen>());
                }
            }
        }

        [Fact]
        public void Job01_StartUp_UpdateRequired_LaterGoesOn_UpdateOpensTheStore()
        {
            using (var game = new GameRun("optional"))
            {
                game.Run(3);
                Assert.True(UpdatePopup.instance.gameObject.activeSelf);
                // In optional mode, Later lets start-up carry on to the title screen.
                game.Do("do UpdatePopup.OnLaterClickEvent", 3);
                Assert.True(game.Active<TitleScreen>());
            }
            using (var game = new GameRun("force"))
            {
                game.Run(3);
                // btnLater is private, so reflection reads it; in forced mode the Later button is
                // hidden.
                Assert.False(((GameObject)typeof(UpdatePopup).GetField("btnLater", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(UpdatePopup.instance)).activeSelf);
                game.Do("do UpdatePopup.OnUpdateClickEvent", 3);
                // Update opens the store page for this app's identifier, and the title screen is
                // never reached.
                Assert.True(game.Printed("OpenURL: https://play.google.com/store/apps/details?id=" + Application.identifier));
                Assert.False(game.Active<TitleScreen>());
            }
        }
    }
}
