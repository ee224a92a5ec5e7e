/*
 * Two end-to-end xUnit tests drive the game through a GameRun harness with text commands such as
 * do Screen.Method and set Screen.field value, then check screen texts, popups, request counts and
 * stored prefs. The first walks the account screen: its info text, a name change that only goes
 * through after premium energy is won from the free chest, the login link, and deletion that needs
 * a toggle and a confirmation. The second opens support from settings, checks the FAQ rows, and
 * takes the contact form through each validation message until a send succeeds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AccountTests
    {
        [Fact]
        public void Job18_MyAccount_NameChange_MergeSection_DeleteAccount()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.Do("do ChapterScreen.SettingsButtonClickEvent");
                game.Do("do SettingsScreen.MyAccountClickEvent", 2);
                MyAccountScreen account = MyAccountScreen.instance;
                Assert.Equal("Your avatar id <b>1</b>\n\nVersion <b>1.0.0</b>", account.textMyInformation.text);
                Assert.Equal("Player1", account.inputFieldUserName.text);
                Assert.Equal("Change your name for 2 premium energy", account.textChangeNameInformation.text);
                // The merge section is checked by its name, with two leading spaces, inside the
                // text Look returns.
                Assert.Contains("  mergeAccountSection", game.Look());

                game.Do("set MyAccountScreen.inputFieldUserName Anna");
                game.Do("do MyAccountScreen.UpdateUserName inputFieldUserName", 2);
                // With no premium energy yet, the first attempt stops at a popup stating the cost,
                // and the name is only checked after the second attempt.
                Assert.Equal("Changing your name costs 2 premium energy.", game.PopupText);
                game.Do("do PopupScreen.OkayClickEvent", 3);
                // The random chest gives this player 2 premium energy.
                game.Do("do MenuScreen.FreeApClickEvent", 2);
                game.Do("do FreeApScreen.OpenSafeWinsClickEvent", 6);
                game.Do("do MyAccountScreen.UpdateUserName inputFieldUserName", 2);
                Assert.Equal("Anna", GameManager.instance.getGameData().UserName);
                // Premium energy reads 0 after the change, matching the 2 the chest gave minus the
                // 2 the name costs.
                Assert.Equal("0", MenuScreen.instance.txtEnergyPremium.text);
                Assert.Equal("Done", game.PopupText);
                game.Do("do PopupScreen.OkayClickEvent");

                game.Do("do MyAccountScreen.AlreadyWelsanoAccountClickEvent");
                Assert.True(game.Active<LoginScreen>());
                game.Do("do LoginScreen.CloseClickEvent");

                game.Do("do ChapterScreen.SettingsButtonClickEvent");
                game.Do("do SettingsScreen.MyAccountClickEvent", 2);
                game.Do("do MyAccountScreen.DeleteAccountClickEvent");
                // With the deleteAccountThisGame toggle still off, the delete click brings no
                // popup; only after it is set on does the confirmation appear.
                Assert.False(game.PopupShown);
                game.Do("set MyAccountScreen.deleteAccountThisGame on");
                game.Do("do MyAccountScreen.DeleteAccountClickEvent");
                Assert.Equal("Your account will be deleted for ever. Continue?", game.PopupText);
                game.Do("do PopupScreen.OkayClickEvent", 5);
                Assert.Equal(1, game.Requests("DELETE account"));
                Assert.False(PlayerPrefs.HasKey("_payload_auth_token"));
                Assert.True(game.Active<TitleScreen>());
            }
        }

        [Fact]
        public void Job19_Support_FaqRowsOpenTheForm_WhichValidatesThenSends()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.Do("do ChapterScreen.SettingsButtonClickEvent");
                game.Do("do SettingsScreen.SupportClickEvent", 2);
                // The row texts are compared in the order FindObjectsOfType returns them.
                var rows = Object.FindObjectsOfType(typeof(DisplayFAQQuestion)).Cast<DisplayFAQQuestion>().Select(r => r.txtDescription.text);
                Assert.Equal(new[] { "Contact us", "Report a problem", "How do I get energy?" }, rows);

                game.Do("do DisplayFAQQuestion#1.SupportSubScreenClickEvent", 2);
                SupportSubScreen form = SupportSubScreen.instance;
                // errorMessage is non-public, so it is read by reflection to see each validation
                // message the form shows.
                Text error = (Text)typeof(SupportSubScreen).GetField("errorMessage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
                Assert.Equal("Contact us", form.subScreens[0].txtTitle.text);
                game.Do("do SupportSubScreen.PostQueryToServerClickEvent");
                Assert.Equal("The e-mail can't be empty.", error.text);
                game.Do("set SupportSubScreen.inputFieldEmail ann@");
                game.Do("do SupportSubScreen.PostQueryToServerClickEvent");
                Assert.Equal("Please enter a valid e-mail.", error.text);
                game.Do("set SupportSubScreen.inputFieldEmail ann@example.com");
                game.Do("set SupportSubScreen.inputFieldMessage " + new string('a', 30));
                // With 30 characters typed the counter shows 80 - 30 = 50 still needed.
                Assert.Equal("50 more characters (80 minimum)", form.txtCounter.text);
                game.Do("set SupportSubScreen.inputFieldMessage " + new string('a', 80));
                game.Do("do SupportSubScreen.PostQueryToServerClickEvent");
                // Exactly 80 characters is still refused, since the message must be longer than
                // 80; 81 is the first length that sends.
                Assert.Equal("Your message must have more than 80 characters.", error.text);
                Assert.Equal(0, game.Requests("support/contact"));

                game.Do("set SupportSubScreen.inputFieldMessage " + new string('a', 81));
                game.Do("do SupportSubScreen.PostQueryToServerClickEvent", 2);
                Assert.Equal(1, game.Requests("POST support/contact"));
                Assert.Equal("Thank you, we received your message.", game.PopupText);
                game.Do("do PopupScreen.OkayClickEvent");
                Assert.Equal("", form.inputFieldEmail.text);
                Assert.Equal("", form.inputFieldMessage.text);
            }
        }
    }
}
