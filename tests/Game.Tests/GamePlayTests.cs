/*
 * Two end-to-end tests play chapters through the GameRun harness. The first loads a chapter and
 * steps through each kind of scene it meets: narrative, an NPC line, the player's line and
 * thoughts, a sound, answer buttons, a text input, a vibration with an event image, and an
 * animation, checking what is shown and which answer requests reach the local server. The second
 * ends a chapter, votes, moves to the next chapter and its SMS phone, then checks that one
 * chapter's rain does not carry over when another starts from the list. Requests are counted
 * before and after some steps to show that a step sends nothing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GamePlayTests
    {
        [Fact]
        public void Job09_PlayAChapter_EveryKindOfScene()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.Do("do ChapterScreen.PlayButtonClickEvent", 1);
                Assert.True(game.Active<ChapterTitleScreen>());
                game.Run(5);
                Assert.Equal("Loading in progress (6/6)", ChapterTitleScreen.instance.textLoadingProgress.text);
                GamePlayScreen play = GamePlayScreen.instance;
                Assert.True(game.Active<GamePlayScreen>());
                Assert.Equal("place_street", GameSceneView.instance.imgBackground.GetComponent<SpriteRenderer>().sprite.name);
                string narrative = "It is late when your phone lights up on the table.";
                // Before the first tap the opening narrative is not yet shown.
                Assert.NotEqual(narrative, play.textNarrative.text);
                game.Do("tap", 0.1f);
                Assert.Equal(narrative, play.textNarrative.text);

                // An answer the server did not get is sent again by the next tap.
                game.DoOffline("tap", 2);
                game.Do("tap", 4);
                // The count of 1 after both taps shows the resend arrives once and the offline
                // attempt adds nothing to the count.
                Assert.Equal(1, game.Requests("chapters/current/answer/1"));
                game.Do("tap", 0.1f);
                Assert.Equal("Mike", play.textNPCHeader.text);
                Assert.Equal("Hey! Did you get my message?", play.textNPCMiddle.text);
                Assert.Equal("npc_mike", GameSceneView.instance.imgCharacter[0].GetComponent<SpriteRenderer>().sprite.name);

                game.Advance();
                game.Do("tap", 0.1f);
                Assert.Equal("Which message? I saw nothing.", play.mePanelText.text);
                game.Advance(7);
                game.Do("tap", 0.1f);
                Assert.True(play.mePanelThoughts.gameObject.activeSelf);
                Assert.Equal("Maybe I should not have come here...", play.mePanelThoughtsText.text);
                game.Advance();
                Assert.True(game.Printed("Sound: url_http___127_0_0_1_"));
                game.Do("tap", 0.1f);
                Assert.Equal("Anna", play.textNPCHeader.text);
                game.Advance();

                Assert.True(play.answersPanel.gameObject.activeSelf);
                // Three answers are shown and compared; the fourth answer button stays hidden.
                Assert.Equal(new[] { "Open the door", "Stay quiet", "Call Mike" }, play.answerObjText.Take(3).Select(t => t.text));
                Assert.False(play.answerObj[3].activeSelf);
                game.Do("do GamePlayScreen.OnAnswerButton 1", 4);
                Assert.Equal(1, game.Requests("chapters/current/answer/2"));

                Assert.True(play.inputBoxPanel.gameObject.activeSelf);
                // An empty input is refused: the answer count does not change and the input panel
                // stays open.
                int answers = game.Requests("chapters/current/answer/");
                game.Do("do GamePlayScreen.OnInputDataOK", 2);
                Assert.Equal(answers, game.Requests("chapters/current/answer/"));
                Assert.True(play.inputBoxPanel.gameObject.activeSelf);
                // The value carries a leading and a trailing space, yet the sent body holds Ann
                // without them.
                game.Do("set GamePlayScreen.textAskDialogInputField  Ann ");
                game.Do("do GamePlayScreen.OnInputDataOK", 4);
                Assert.Contains(game.Server.Bodies, b => b.body == "{ \"inputs\": { \"1\": \"Ann\"} }");

                Assert.True(game.Printed("Vibrate: 0,100,25,200,25"));
                Assert.Equal("url_http___127_0_0_1_" + game.Server.BaseUrl.Split(':')[2].TrimEnd('/') + "_art_event_photo_png", play.eventImage.sprite.name);
                game.Advance();
                Assert.Contains(Object.FindObjectsOfType(typeof(Spine.Unity.SkeletonAnimation)).Cast<Spine.Unity.SkeletonAnimation>(), s => s.name == "lee_anim(Clone)");
            }
        }

        [Fact]
        public void Job10_EndOfChapter_VoteThenNextChapterWithItsPhone()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.StartChapter();
                game.PlayToEndOfChapter();
                Assert.True(EndOfChapter.instance.gameObject.activeSelf);
                // The next-chapter button stays hidden until a vote is accepted.
                Assert.False(EndOfChapter.instance.btnNextChapter.activeSelf);

                // A vote the server did not get can be given again.
                game.DoOffline("do EndOfChapter.BtnLikeClicked", 2);
                Assert.Equal("", EndOfChapter.instance.textThanks.text);
                game.Do("do EndOfChapter.BtnLikeClicked", 2);
                // A dislike after the accepted like sends nothing: one POST to vote/1 and no
                // request with /vote/0.
                game.Do("do EndOfChapter.BtnDislikeClicked", 2);
                Assert.Equal(1, game.Requests("POST chapters/1/vote/1"));
                Assert.Equal(0, game.Requests("/vote/0"));
                Assert.Equal("Thanks for your vote!", EndOfChapter.instance.textThanks.text);
                Assert.True(EndOfChapter.instance.btnNextChapter.activeSelf);

                // Answers are counted before moving on so the equal count afterwards shows
                // starting chapter 2 sends none.
                int answers = game.Requests("chapters/current/answer/");
                game.Do("do EndOfChapter.BtnNextChapterClicked", 0.1f);
                game.TapAsGameplayEnters();
                Assert.Equal(answers, game.Requests("chapters/current/answer/"));
                Assert.Equal(1, game.Requests("PUT chapters/2/start"));
                game.Advance(5);
                Assert.Equal(1, game.Requests("GET sms/2"));
                var bubbles = GamePlayPhoneSMS.instance.container.GetComponentsInChildren<SMSView>();
                Assert.Equal(new[] { "Are you coming tonight?", "Yes, at nine.", "Don't be late.", "Where are you?" }, bubbles.Select(b => b.textMessage.text));
                Assert.Equal("On my way", GamePlayPhoneSMS.instance.objAnswersText[1].text);

                // Chapter 3 rains; left there, chapter 1 starts with no weather.
                game.PlayToEndOfChapter();
                // The icon the last vote moved to the centre is back in its place.
                Assert.Equal(-200f, EndOfChapter.instance.likeResultYes.transform.localPosition.x);
                game.Do("do EndOfChapter.BtnLikeClicked", 2);
                game.Do("do EndOfChapter.BtnNextChapterClicked", 8);
                // Advance is called at most four times while waiting for the rain, so a chapter
                // without it cannot loop forever.
                for (int i = 0; i < 4 && !game.Shows("rain0: particles"); i++) game.Advance();
                Assert.True(game.Shows("rain0: particles"));
                game.Do("key Escape", 3);
                game.Do("do DisplayChapter#1.PlayButtonClickEvent", 8);
                Assert.True(game.Active<GamePlayScreen>());
                Assert.False(game.Shows("rain0: particles"));
            }
        }
    }
}
