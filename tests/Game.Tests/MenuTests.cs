/*
 * Drives the game's menus end to end through GameRun. Each test starts a fresh run, signs in as a
 * guest, then sends player commands that name a screen and a method. It then checks which screens
 * are active, the UI texts, the stored PlayerPrefs and the requests the server saw. The seconds
 * passed to Do are how long the game may answer before the checks read its state. Each run is
 * disposed at the end of its using block, which stops its server and deletes its data folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Covers the in-game options: both toggles store 0 in their audio prefs, the music choice
        /// survives closing the screen, exit returns to chapters, and the bank opens over gameplay.
        /// </summary>
        [Fact]
        public void Job11_InGameOptions_TogglesAreStored_ExitGoesToChapters_BankOpens()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.StartChapter();
                game.Do("do GamePlayScreen.GamesOptionsClickEvent");
                Assert.True(game.Active<GameOptionsScreen>());
                // With a fresh data folder nothing is stored yet, so the music toggle starts on.
                Assert.True(GameOptionsScreen.instance.musicToggle.isOn);
                game.Do("set GameOptionsScreen.musicToggle off");
                game.Do("set GameOptionsScreen.backgroundEffectToggle off");
                // GetInt defaults to 1 here, so these checks pass only if the toggles really wrote
                // 0; the background-effect toggle is read back through the sfx key.
                Assert.Equal(0, PlayerPrefs.GetInt("_audio_music_enabled", 1));
                Assert.Equal(0, PlayerPrefs.GetInt("_audio_sfx_enabled", 1));
                // Turning music off must also stop the gameplay track, seen as a line in the
                // engine's printed output.
                Assert.True(game.Printed("Sound stopped: music_gameplay"));
                game.Do("do GameOptionsScreen.CloseTheScreenClickEvent");
                game.Do("do GamePlayScreen.GamesOptionsClickEvent");
                // The screen was closed and opened again, so this shows the off state outlasts the
                // screen being shown once.
                Assert.False(GameOptionsScreen.instance.musicToggle.isOn);
                Assert.Equal(0, PlayerPrefs.GetInt("_audio_music_enabled", 1));

                // Three seconds give the switch back to the chapters screen time to finish before
                // the screen checks.
                game.Do("do GameOptionsScreen.ExitTheGameClickEvent", 3);
                Assert.True(game.Active<ChapterScreen>());
                Assert.False(game.Active<GamePlayScreen>());

                game.StartChapter();
                game.Do("do GamePlayScreen.InAppClickEvent", 2);
                // The bank opens on top of gameplay: both screens are active at once.
                Assert.True(game.Active<InAppPurchaseScreen>());
                Assert.True(game.Active<GamePlayScreen>());
            }
        }

        /// <summary>
        /// The side menu slides fully in (anchored x of 0) and shows a new guest's full energy, 20
        /// of 20, so the bar fill is 1. Clicking the menu area closes it, and a screen opened from
        /// the menu closes the menu first.
        /// </summary>
        [Fact]
        public void Job12_SideMenu_SlidesInWithEnergy_ClosesAndOpensItsScreens()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.Do("do ChapterScreen.MenuButtonClickEvent");
                Assert.True(game.Active<MenuScreen>());
                Assert.Equal(0f, ((RectTransform)MenuScreen.instance.transform).anchoredPosition.x);
                Assert.Equal("20/20", MenuScreen.instance.txtEnergy.text);
                Assert.Equal(1f, MenuScreen.instance.imgEnergyFillBar.fillAmount);
                game.Do("do MenuScreen.MenuScreenClickEvent");
                Assert.False(game.Active<MenuScreen>());

                game.Do("do ChapterScreen.MenuButtonClickEvent");
                game.Do("do MenuScreen.OurGamesClickEvent");
                Assert.False(game.Active<MenuScreen>());
                Assert.True(game.Active<OurGamesScreen>());
            }
        }

        /// <summary>
        /// Covers the bank: a declined payment shows a failure popup and sends nothing, a paid one
        /// is credited once, and resending the same transaction adds nothing.
        /// </summary>
        [Fact]
        public void Job13_Bank_UnpaidFails_PaidIsCredited_RepeatedTransactionIsNot()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.Do("do ChapterScreen.MenuButtonClickEvent");
                // Two seconds let the bank fill its product views before their texts are read.
                game.Do("do MenuScreen.BankClickEvent", 2);
                InAppPurchaseScreen bank = InAppPurchaseScreen.instance;
                // The best product fills the screen's own fields. The other two are DisplayInApp
                // rows, compared in the order FindObjectsOfType returns them.
                Assert.Equal("Bag of energy", bank.txtName.text);
                Assert.Equal("+5", bank.txtBanner.text);
                Assert.Equal("$2.99", bank.txtPurchaseAmount.text);
                Assert.Equal(new[] { "$0.99", "$6.99" }, Object.FindObjectsOfType(typeof(DisplayInApp)).Cast<DisplayInApp>().Select(d => d.txtPurchaseAmount.text));
                Assert.Equal(new[] { "Handful of energy", "Chest of energy" }, Object.FindObjectsOfType(typeof(DisplayInApp)).Cast<DisplayInApp>().Select(d => d.txtName.text));

                // Billing declines until AnswerPaid(true), so the purchase fails on the device and
                // the server gets no purchase request.
                game.Do("do InAppPurchaseScreen.InAppBestProductClickEvent", 2);
                Assert.Equal("IAP Failed\nPurchase of energy_medium failed: PaymentDeclined", game.PopupText);
                Assert.Equal(0, game.Requests("bank/purchase"));
                game.Do("do PopupScreen.OkayClickEvent");

                // From here billing answers paid. The fireworks are checked as off first, so
                // seeing them on later ties them to this purchase.
                BillingStandIn.AnswerPaid(true);
                Assert.False(bank.fireworks.activeSelf);
                game.Do("do InAppPurchaseScreen.InAppBestProductClickEvent", 2);
                Assert.Equal("You received 35 PAs.", game.PopupText);
                Assert.True(bank.fireworks.activeSelf);
                Assert.Equal("35", MenuScreen.instance.txtEnergyPremium.text);
                // Once the server has confirmed the purchase, the pending-purchase file in the
                // data folder is left empty.
                string pending = Path.Combine(game.DataPath, "IAP.txt");
                Assert.Equal("", File.ReadAllText(pending));

                // The same transaction left pending is sent again and not credited twice.
                string purchase = game.Server.Bodies.Single(b => b.route == "POST bank/purchase").body;
                // Transaction and token are taken from the body the server actually received, so
                // the pending entry saved below is the purchase already credited.
                string transaction = (string)Newtonsoft.Json.Linq.JObject.Parse(purchase)["transactionId"];
                string receipt = (string)Newtonsoft.Json.Linq.JObject.Parse(purchase)["purchaseToken"];
                bank.SavePending("energy_medium", receipt, transaction);
                game.Do("do InAppPurchaseScreen.ResendPendingIAPs", 2);
                // Two purchase requests in all, but the balance is still 35, and the pending file
                // is gone or empty.
                Assert.Equal(2, game.Requests("bank/purchase"));
                Assert.Equal("35", MenuScreen.instance.txtEnergyPremium.text);
                Assert.False(File.Exists(pending) && File.ReadAllText(pending).Length > 0);
            }
        }

        /// <summary>
        /// Free energy. Opening the screen shows an interstitial ad and a daily chest marked OPEN.
        /// Opening the chest plays a rewarded video, asks the server once and lifts energy from 20
        /// to 40, above the cap of 20, with the bar still at 1. The random chest then adds 2 more.
        /// </summary>
        [Fact]
        public void Job14_FreeEnergy_DailyChestThenRandomChest()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.Do("do ChapterScreen.MenuButtonClickEvent");
                game.Do("do MenuScreen.FreeApClickEvent", 2);
                Assert.True(game.Printed("Ad shown: interstitial"));
                // The timer text is a private field on FreeApScreen, so it is read through Field.
                Assert.Equal("OPEN", (string)Field("dailyRewardTimerText"));

                game.Do("do FreeApScreen.OpenDailyEarningClickEvent", 10);
                Assert.True(game.Printed("Ad shown: rewarded video"));
                Assert.Equal(1, game.Requests("rewards/daily/open"));
                Assert.Equal("40/20", MenuScreen.instance.txtEnergy.text);
                Assert.Equal(1f, MenuScreen.instance.imgEnergyFillBar.fillAmount);
                // After the daily reward the rate-us prompt appears; Later dismisses it before the
                // timer is reloaded.
                Assert.True(RateUs.SharedInstance.gameObject.activeSelf);
                game.Do("do RateUs.OnLaterClickEvent");
                game.Do("do FreeApScreen.LoadDailyReward", 2);
                // Once opened, the daily chest shows a countdown just under 24 hours.
                Assert.StartsWith("23:59:", (string)Field("dailyRewardTimerText"));

                game.Do("do FreeApScreen.OpenSafeWinsClickEvent", 6);
                Assert.Equal(1, game.Requests("rewards/chest/open"));
                Assert.Equal("42/20", MenuScreen.instance.txtEnergy.text);
                // Reward views are searched including inactive ones; one of them must show x2.
                Assert.Contains(Object.FindObjectsOfType(typeof(RandomRewardView), true).Cast<RandomRewardView>(), r => r.GetComponentsInChildren<UnityEngine.UI.Text>(true).Any(t => t.text == "x2"));
            }
        }

        /// <summary>
        /// Reads the text of a private UnityEngine.UI.Text field on the current FreeApScreen by
        /// reflection. A wrong name makes GetField return null, and the test then fails with an
        /// exception.
        /// </summary>
        static object Field(string name)
        {
            var text = (UnityEngine.UI.Text)typeof(FreeApScreen).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(FreeApScreen.instance);
            return text.text;
        }

        /// <summary>
        /// Our games lists two rows with their art. The first row's ratio must match a 1080 by 600
        /// picture to 3 decimals, which is 1.8. Discover on the row addressed as #2 opens that
        /// game's store page, seen as an OpenURL line.
        /// </summary>
        [Fact]
        public void Job15_OurGames_RowsWithArt_DiscoverOpensTheStore()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.Do("do ChapterScreen.MenuButtonClickEvent");
                game.Do("do MenuScreen.OurGamesClickEvent", 2);
                var rows = Object.FindObjectsOfType(typeof(DisplayOurGame)).Cast<DisplayOurGame>().ToList();
                Assert.Equal(2, rows.Count);
                Assert.Equal("promote_ui_back_game_one_bg.png", rows[0].imgGameBg.sprite.name);
                Assert.Equal(1080f / 600f, rows[0].aspectRatio.aspectRatio, 3);
                game.Do("do DisplayOurGame#2.DicoverButtonClickEvent");
                Assert.True(game.Printed("OpenURL: https://play.google.com/store/apps/details?id=com.example.lovetexts"));
            }
        }

        /// <summary>
        /// A whole chapter is played and liked first, so that the memories gallery has one picture
        /// unlocked.
        /// </summary>
        [Fact]
        public void Job16_Memories_LockedPicturesAreBlack_TapEnlarges()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.StartChapter();
                game.PlayToEndOfChapter();
                game.Do("do EndOfChapter.BtnLikeClicked", 2);
                game.Do("do EndOfChapter.BtnBackToChaptersClicked", 3);
                // With the server out of reach the loading panel goes away again; a list that
                // comes after the gallery was closed leaves no rows behind.
                game.Do("do ChapterScreen.MenuButtonClickEvent");
                // Offline, the memories list cannot be fetched, yet the loading panel must be
                // hidden afterwards.
                game.DoOffline("do MenuScreen.MemoriesClickEvent", 2);
                Assert.False(LoadingPanel.instance.gameObject.activeSelf);
                game.Do("do PicturePageScreen.CloseClickEvent", 2);
                game.Do("do ChapterScreen.MenuButtonClickEvent");
                // Execute runs no frames, so the gallery is closed before the list's answer can
                // arrive.
                game.Player.Execute("do MenuScreen.MemoriesClickEvent");
                game.Do("do PicturePageScreen.CloseClickEvent", 2);
                game.Do("do ChapterScreen.MenuButtonClickEvent");
                // This third opening is the first given time to load. It must show exactly three
                // pictures, so neither earlier opening left rows behind.
                game.Do("do MenuScreen.MemoriesClickEvent", 2);
                var pictures = Object.FindObjectsOfType(typeof(DisplayPicture)).Cast<DisplayPicture>().ToList();
                Assert.Equal(3, pictures.Count);
                // First picture unlocked, second drawn in black, third still locked.
                Assert.False(pictures[0].imgLock.gameObject.activeSelf);
                Assert.Equal(Color.black, pictures[1].imgGameBg.color);
                Assert.True(pictures[2].imgLock.gameObject.activeSelf);
                // Tapping the first picture shows it enlarged in the page's image view.
                game.Do("do DisplayPicture#1.ImageViewClickEvent");
                Assert.Equal("picture_ui_back_picture_1.png", PicturePageScreen.instance.imageView.sprite.name);
                Assert.True(PicturePageScreen.instance.imageView.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// In settings, the music toggle stores 0. Logout sends one DELETE to auth, removes the
        /// stored token and returns to the title screen.
        /// </summary>
        [Fact]
        public void Job17_SettingsAndLogout()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.Do("do ChapterScreen.SettingsButtonClickEvent");
                Assert.True(SettingsScreen.instance.musicToggle.isOn);
                game.Do("set SettingsScreen.musicToggle off");
                Assert.Equal(0, PlayerPrefs.GetInt("_audio_music_enabled", 1));
                game.Do("do SettingsScreen.LogoutClickEvent", 4);
                Assert.Equal(1, game.Requests("DELETE auth"));
                Assert.False(PlayerPrefs.HasKey("_payload_auth_token"));
                Assert.True(game.Active<TitleScreen>());
            }
        }
    }
}
