/*
 * One end-to-end test checks the chapter list a guest sees, then restarts a chapter after one
 * played scene. It reads the season header, three chapter tiles with the first open and the second
 * locked, the promo panel and the chest animation, and the popup a locked tile gives. The restart
 * must send one PUT to chapters/1/restart and no answers, and bring gameplay back to the chapter's
 * opening narrative.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ChapterTests
    {
        /// <summary>
        /// Tile takes a 0-based index into the array FindObjectsOfType returns.
        /// </summary>
        static DisplayChapter Tile(int n) { return (DisplayChapter)Object.FindObjectsOfType(typeof(DisplayChapter))[n]; }

        [Fact]
        public void Job08_ChaptersScreen_RowsLocksRestartAndChest()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                Assert.Equal("Season 1", ((DisplaySeason)Object.FindObjectOfType<DisplaySeason>()).txtGroupName.text);
                Assert.Equal(3, Object.FindObjectsOfType(typeof(DisplayChapter)).Length);
                Assert.False(Tile(0).imgLock.activeSelf);
                Assert.True(Tile(1).imgLock.activeSelf);
                Assert.Equal("The Message", ChapterScreen.instance.txtChapterDesc2TopPanel.text);
                Assert.Equal("Play now", PromoteGame.instance.txtButtonName.text);
                // The expected ratio is 1080 / 600 = 1.8, compared to three decimal places.
                Assert.Equal(1080f / 600f, PromoteGame.instance.aspectRatio.aspectRatio, 3);
                Assert.True(ChapterScreen.instance.chestAnimation.activeSelf);

                game.Do("do DisplayChapter#2.LockedChapterClickEvent");
                Assert.Equal("Finish the chapter before to unlock this one.", game.PopupText);
                game.Do("do PopupScreen.OkayClickEvent");

                // One scene played makes the chapter restartable.
                game.StartChapter();
                game.Advance();
                game.Do("key Escape", 3);
                Assert.True(game.Active<ChapterScreen>());
                Assert.True(Tile(0).btnReload.gameObject.activeSelf);
                game.Do("do DisplayChapter#1.ReloadClickEvent");
                Assert.Equal("Your progress in this chapter will be lost. Restart?", game.PopupText);
                // Answers are counted before the confirm so the later equal count shows the
                // restart sends none.
                int answers = game.Requests("chapters/current/answer/");
                game.Do("do PopupScreen.OkayClickEvent", 0.1f);
                game.TapAsGameplayEnters();
                Assert.Equal(1, game.Requests("PUT chapters/1/restart"));
                Assert.Equal(answers, game.Requests("chapters/current/answer/"));
                Assert.True(game.Active<GamePlayScreen>());
                game.Do("tap");
                Assert.Equal("It is late when your phone lights up on the table.", GamePlayScreen.instance.textNarrative.text);
            }
        }
    }
}
