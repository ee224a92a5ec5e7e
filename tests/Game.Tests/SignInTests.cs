/*
 * Drives the game through its sign-in, sign-up, password recovery and language flows with a
 * GameRun harness. Text commands set input fields or invoke click handlers by screen and member
 * name. The checks then cover which screen is active, the popup text, and how many requests
 * reached each server route. Tests that need a signed-in player start with AsGuest, and tests that
 * need an existing account create it on the harness before the title screen is reached. Avatar ids
 * taken early are compared later to show that a guest's avatar survives an account sign-up.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SignInTests
    {
        [Fact]
        public void Job02_PlayAsGuest_ShowsChaptersWithEnergyInTheMenu()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                Assert.True(game.Active<ChapterScreen>());
                Assert.False(game.Active<TitleScreen>());
                // Exactly one guest-auth request is expected, so a repeated guest call during
                // start-up would fail here.
                Assert.Equal(1, game.Requests("POST auth/guest"));
                Assert.Equal("20/20", MenuScreen.instance.txtEnergy.text);
            }
        }

        [Fact]
        public void Job03_SignInWithEmail_ChecksFieldsThenSignsIn()
        {
            using (var game = new GameRun())
            {
                // The account exists on the harness before start-up, so the later correct-password
                // attempt has something to match.
                game.CreateAccount("ann@example.com", "secret");
                game.Run(4);
                game.Do("do TitleScreen.LoginClickEvent");
                game.Do("do LoginScreen.SignInWithWelsanoAccountClickEvent");
                // With both fields empty, the click is refused with this message.
                Assert.Equal("The e-mail or the password can't be empty.", game.PopupText);
                game.Do("set LoginScreen.inputEmailAddress ann@example.com");
                game.Do("set LoginScreen.inputPassword abc");
                game.Do("do LoginScreen.SignInWithWelsanoAccountClickEvent");
                Assert.Equal("The password must have at least 4 characters.", game.PopupText);
                // No account request has reached the server even though two sign-ins were refused,
                // so both checks happen before any call; three characters is one short of the
                // four-character minimum.
                Assert.Equal(0, game.Requests("PUT auth/account"));

                game.Do("set LoginScreen.inputPassword wrong-one");
                game.Do("do LoginScreen.SignInWithWelsanoAccountClickEvent", 2);
                // A password of valid length that does not match the stored one is refused only
                // after the server answers.
                Assert.Equal("Wrong e-mail or password.", game.PopupText);

                game.Do("set LoginScreen.inputPassword secret");
                // With the server out of reach the loading overlay goes away again.
                game.DoOffline("do LoginScreen.SignInWithWelsanoAccountClickEvent", 2);
                // Only the overlay is checked for the offline attempt; no popup or screen change
                // is asserted.
                Assert.False(LoadingPanel.instance.gameObject.activeSelf);
                // Retrying the same click online succeeds, which shows the offline failure left
                // the sign-in screen usable.
                game.Do("do LoginScreen.SignInWithWelsanoAccountClickEvent", 3);
                Assert.True(game.Active<ChapterScreen>());
                Assert.Equal("You are logged in.", game.PopupText);
                // A successful sign-in must clear the typed password from its field.
                Assert.Equal("", LoginScreen.instance.inputPassword.text);
            }
        }

        [Fact]
        public void Job04_RecoverPassword_EmptyUnknownAndKnownEmail()
        {
            using (var game = new GameRun())
            {
                game.CreateAccount("ann@example.com", "secret");
                game.Run(4);
                game.Do("do TitleScreen.LoginClickEvent");
                game.Do("do LoginScreen.RecoverAPasswordClickEvent");
                game.Do("do RecoverPasswordScreen.RecoverPasswordClickEvent");
                // An empty e-mail is refused before any recovery request is made.
                Assert.Equal("The e-mail can't be empty.", game.PopupText);
                Assert.Equal(0, game.Requests("auth/recover"));

                game.Do("set RecoverPasswordScreen.inputFieldEmail bob@example.com");
                game.Do("do RecoverPasswordScreen.RecoverPasswordClickEvent", 2);
                // An e-mail with no account is refused by the server.
                Assert.Equal("No account uses this e-mail.", game.PopupText);

                game.Do("set RecoverPasswordScreen.inputFieldEmail ann@example.com");
                game.Do("do RecoverPasswordScreen.RecoverPasswordClickEvent", 2);
                // The confirmation names the e-mail that was entered.
                Assert.Equal("We sent a new password to ann@example.com.", game.PopupText);
            }
        }

        [Fact]
        public void Job05_Facebook_SignUpFromGuestThenSignInAgain()
        {
            using (var game = new GameRun())
            {
                // The sign-in screen, once opened, does not answer the sign-up's Facebook profile.
                game.Run(4);
                // Opening and closing the sign-in screen before playing as guest sets up the case
                // in the comment above: the later Facebook sign-up must still complete.
                game.Do("do TitleScreen.LoginClickEvent");
                game.Do("do LoginScreen.CloseClickEvent");
                game.Do("do TitleScreen.PlayNowClickEvent", 3);
                // The guest's avatar id is kept so the test can check that the sign-up keeps that
                // avatar.
                int guest = GameManager.instance.getGameData().GetAvatarId();
                game.Do("do ChapterScreen.SettingsButtonClickEvent");
                game.Do("do SettingsScreen.MyAccountClickEvent", 2);
                game.Do("do MyAccountScreen.DontHaveWelsanoClickEvent", 2);
                game.Do("do SignupWelsanoAccount.SignUpWithFacebookClickEvent", 3);
                // Single throws unless exactly one register request was recorded, so a duplicate
                // registration fails here.
                var register = game.Server.Bodies.Single(b => b.route == "POST auth/facebook/register").body;
                Assert.Contains(Facebook.Unity.FB.StandInUserId, register);
                Assert.Contains(Facebook.Unity.FB.StandInEmail, register);
                // The sign-up registers only and must not call the Facebook sign-in route.
                Assert.Equal(0, game.Requests("PUT auth/facebook"));
                Assert.Equal(guest, GameManager.instance.getGameData().GetAvatarId());
                Assert.True(game.Active<ChapterScreen>());

                // Signed in again after each log-out.
                for (int n = 1; n <= 2; n++)
                {
                    game.Do("do ChapterScreen.SettingsButtonClickEvent");
                    game.Do("do SettingsScreen.LogoutClickEvent", 4);
                    Assert.True(game.Active<TitleScreen>());
                    game.Do("do TitleScreen.LoginClickEvent");
                    game.Do("do LoginScreen.LoginWithFacebookClickEvent", 3);
                    // The count grows by one per pass, 1 then 2, so each log-out followed by a
                    // Facebook sign-in sends exactly one sign-in request.
                    Assert.Equal(n, game.Requests("PUT auth/facebook"));
                    Assert.True(game.Active<ChapterScreen>());
                    Assert.False(GameManager.instance.getGameData().IsGuestUser);
                }

                // A second sign-up in the session is answered too.
                game.Do("do ChapterScreen.SettingsButtonClickEvent");
                game.Do("do SettingsScreen.LogoutClickEvent", 4);
                game.Do("do TitleScreen.PlayNowClickEvent", 3);
                game.Do("do ChapterScreen.SettingsButtonClickEvent");
                game.Do("do SettingsScreen.MyAccountClickEvent", 2);
                game.Do("do MyAccountScreen.DontHaveWelsanoClickEvent", 2);
                game.Do("do SignupWelsanoAccount.SignUpWithFacebookClickEvent", 3);
                // Two registrations in total, the first sign-up and this one, prove the sign-up
                // still answers after the sign-ins in between.
                Assert.Equal(2, game.Requests("POST auth/facebook/register"));
                Assert.True(game.Active<ChapterScreen>());
            }
        }

        [Fact]
        public void Job06_SignUpWithEmail_MergesTheGuest_AndRefusesATakenEmail()
        {
            using (var game = new GameRun())
            {
                // The taken e-mail exists before the guest starts, so the server can refuse it.
                game.CreateAccount("taken@example.com", "secret");
                game.AsGuest();
                int avatar = GameManager.instance.getGameData().GetAvatarId();
                game.Do("do ChapterScreen.SettingsButtonClickEvent");
                game.Do("do SettingsScreen.MyAccountClickEvent", 2);
                game.Do("do MyAccountScreen.DontHaveWelsanoClickEvent", 2);
                game.Do("set SignupWelsanoAccount.inputEmailAddress taken@example.com");
                game.Do("set SignupWelsanoAccount.inputPassword abc");
                game.Do("do SignupWelsanoAccount.SignUpWithWelsanoAccountClickEvent");
                // The short-password check fires before the server is asked about the e-mail.
                Assert.Equal("The password must have at least 4 characters.", game.PopupText);

                game.Do("set SignupWelsanoAccount.inputPassword secret");
                game.Do("do SignupWelsanoAccount.SignUpWithWelsanoAccountClickEvent", 2);
                Assert.Equal("This e-mail is already taken.", game.PopupText);

                // The error popup is dismissed before the retry.
                game.Do("do PopupScreen.OkayClickEvent");
                game.Do("set SignupWelsanoAccount.inputEmailAddress new@example.com");
                game.Do("do SignupWelsanoAccount.SignUpWithWelsanoAccountClickEvent", 2);
                Assert.True(game.Active<MyAccountScreen>());
                Assert.False(GameManager.instance.getGameData().IsGuestUser);
                // The guest is merged into the new account, so the avatar id from guest play
                // carries over.
                Assert.Equal(avatar, GameManager.instance.getGameData().GetAvatarId());
            }
        }

        [Fact]
        public void Job07_Language_ReloadsTheGameInTheChosenLanguage()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.Do("do ChapterScreen.SettingsButtonClickEvent");
                game.Do("do SettingsScreen.MyAccountClickEvent", 2);
                game.Do("do MyAccountScreen.ChangeLanguageClickEvent");
                // Turns on the toggle of the language row marked #2, which the checks below expect
                // to be Spanish.
                game.Do("set DisplayLanguage#2.tgl on");
                game.Do("do LanguageScreen.UpdateLanguageClickEvent", 6);
                // The change clears the avatar cache once and fetches the Spanish strings once.
                Assert.Equal(1, game.Requests("DELETE avatar/cache"));
                Assert.Equal(1, game.Requests("GET localization?lang=es"));
                Assert.True(game.Active<ChapterScreen>());
                // The chapter text now comes from the new localization, so the chapter screen must
                // have been rebuilt.
                Assert.Equal("Capítulo the-message", ChapterScreen.instance.txtChapterDesc1TopPanel.text);
                Assert.Equal("es", LanguageList.defaultLang);
            }
        }
    }
}
