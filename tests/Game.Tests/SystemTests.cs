/*
 * Tests system behaviour around the game screens. It covers the rate-us prompt and its stored
 * choice, the back key closing whatever is on top, theme colours from the server config, screen
 * orientation and canvas scaling, the start of ads, analytics and notification services, and small
 * graphics and input helpers. Each test builds its own GameRun and checks results through active
 * screens, popup text, printed log lines, engine state or component values. Expected theme colours
 * are read from the config.json in the data folder beside the test binaries.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class SystemTests
    {
        [Fact]
        public void Job20_RateUs_LaterAsksAgain_RateAndCancelNeverAgain()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.Do("do RateUs.ShowRateUs");
                Assert.True(game.Active<RateUs>());
                game.Do("do RateUs.OnLaterClickEvent");
                // Later only postpones the prompt, so the next ShowRateUs shows it again.
                game.Do("do RateUs.ShowRateUs");
                Assert.True(game.Active<RateUs>());
                game.Do("do RateUs.OnRateClickEvent");
                Assert.True(game.Printed("OpenURL: " + Utils.GetStoreLink()));
                game.Do("do RateUs.ShowRateUs");
                // After rating, a plain ShowRateUs no longer shows the prompt.
                Assert.False(game.Active<RateUs>());
                game.Do("do RateUs.ShowRateUs true");
                game.Do("do RateUs.OnCancelClickEvent");
                // Cancel, clicked after ShowRateUs was called with true, also leaves later plain
                // calls silent.
                game.Do("do RateUs.ShowRateUs");
                Assert.False(game.Active<RateUs>());
                // Rating and cancelling both leave the is_rated preference at 1.
                Assert.Equal(1, PlayerPrefs.GetInt("is_rated"));
            }
        }

        [Fact]
        public void Job21_BackKey_ClosesTheScreenOnTop()
        {
            using (var game = new GameRun())
            {
                game.Run(4);
                game.Do("key Escape");
                Assert.True(game.PopupShown);
                // On the title screen, Escape asks to exit, and a second Escape closes that popup
                // instead of quitting.
                Assert.Equal("You are about to exit the game,\nare you sure you want to exit?", game.PopupText);
                game.Do("key Escape");
                Assert.False(game.PopupShown);

                game.Do("do TitleScreen.PlayNowClickEvent", 3);
                game.Do("do ChapterScreen.SettingsButtonClickEvent");
                game.Do("key Escape");
                // Escape closes the settings screen opened over the chapters.
                Assert.False(game.Active<SettingsScreen>());
                game.Do("do ChapterScreen.MenuButtonClickEvent");
                game.Do("do MenuScreen.BankClickEvent");
                game.Do("key Escape");
                Assert.False(game.Active<InAppPurchaseScreen>());
                game.StartChapter();
                // During gameplay, Escape leads back to the chapter screen.
                game.Do("key Escape", 3);
                Assert.True(game.Active<ChapterScreen>());
                Assert.False(game.Active<GamePlayScreen>());

                game.Do("key Escape");
                Assert.True(game.PopupShown);
                // With nothing on top of the chapter screen, Escape asks to log out instead.
                Assert.Equal("Do you want to log out?", game.PopupText);
                game.Do("do PopupScreen.NoClickEvent");
                game.Do("do ChapterScreen.SettingsButtonClickEvent");
                game.Do("do SettingsScreen.LogoutClickEvent", 4);
                // After logging out, Escape on the title screen asks to exit again, and Okay
                // requests that the app quit.
                game.Do("key Escape");
                game.Do("do PopupScreen.OkayClickEvent", 1);
                Assert.True(EngineHost.QuitRequested);
            }
        }

        [Fact]
        public void Job22_ThemeColours_ComeFromTheServerConfig()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.Do("do DisplayChapter#2.LockedChapterClickEvent");
                // The expected colours come from payload.game.ui.theme in the config file and are
                // parsed with Utils.Color, so both sides use the same conversion.
                JToken theme = JObject.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "data", "config.json")))["payload"]["game"]["ui"]["theme"];
                Assert.Equal(Utils.Color((string)theme["energy_txt"]), MenuScreen.instance.txtEnergy.color);
                Assert.Equal(Utils.Color((string)theme["energy_premium_txt"]), MenuScreen.instance.txtEnergyPremium.color);
                Assert.Equal(Utils.Color((string)theme["app_popup_error_head_txt"]), PopupScreen.instance.txtTitle.color);
                // Theme keys also feed static colours in Config; for example, flag_bg_male sets
                // the background of the male bubble label.
                Assert.Equal(Utils.Color((string)theme["flag_bg_male"]), Assets.Scripts.Api.Config.GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR);
                Assert.Equal(Utils.Color((string)theme["splashscreen_bg"]), Assets.Scripts.Api.Config.CHAPTER_TITLE_OVERLAY_COLOR);
            }
        }

        [Fact]
        public void Job23_Orientation_GameplayRotates_OtherScreensPortrait_LayoutFollowsALandscapeResolution()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                // Outside gameplay, landscape autorotation is off.
                Assert.False(Screen.autorotateToLandscapeLeft);
                game.StartChapter();
                Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
                Assert.True(Screen.autorotateToLandscapeLeft);

                Screen.width = 1920;
                Screen.height = 1080;
                game.Run(0.1f);
                // A 1920x1080 landscape screen sets the canvas match to 0.6 and scales the scene
                // view to 1.06; in 1080x1920 portrait the match goes back to 0.
                Assert.Equal(0.6f, Object.FindObjectOfType<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight);
                Assert.Equal(1.06f, GameSceneView.instance.transform.localScale.x);
                Screen.width = 1080;
                Screen.height = 1920;
                game.Run(0.1f);
                Assert.Equal(0f, Object.FindObjectOfType<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight);

                game.Do("key Escape", 1);
                // Leaving gameplay turns landscape rotation off again, while the orientation mode
                // stays AutoRotation.
                Assert.False(Screen.autorotateToLandscapeLeft);
                Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
            }
        }

        [Fact]
        public void Job24_AdsAnalyticsAndNotifications_GoThroughTheirServices()
        {
            using (var game = new GameRun())
            {
                game.Run(4);
                // The ad, notification and attribution services each log their start with the
                // configured id during start-up.
                Assert.True(game.Printed("Ads: initialized standin-admob-app"));
                Assert.True(game.Printed("OneSignal: initialized"));
                Assert.True(game.Printed("Adjust: start standin-adjust-token"));
                game.Do("do TitleScreen.PlayNowClickEvent", 3);
                game.StartChapter();
                Assert.True(game.Printed("Ad shown: interstitial"));
                // The player consented: personalized ads are asked for.
                Assert.True(game.Printed(" npa=0"));
                Assert.False(game.Printed(" npa=1"));
                // A content-view analytics event is sent, but no purchase event, since nothing was
                // bought.
                Assert.True(game.Printed("Firebase event: view_item {ContentType="));
                Assert.False(game.Printed("Firebase event: ecommerce_purchase"));
                Assert.True(game.Printed("Facebook event: fb_mobile_content_view"));
                ThirdParty.Mediation.MediationManager.SharedInstance.RequestInterstitialLoad();
                game.Run(0.1f);
                // After one load request, the first show succeeds and an immediate second one
                // fails, so a loaded interstitial is used only once.
                Assert.True(ThirdParty.Mediation.MediationManager.SharedInstance.ShowInterstitial());
                Assert.False(ThirdParty.Mediation.MediationManager.SharedInstance.ShowInterstitial());
            }
        }

        [Fact]
        public void Job25_Helpers_ResizeDragClickBlurAndPool()
        {
            using (var game = new GameRun())
            {
                game.AsGuest();
                game.StartChapter();
                // BlurTextureGen made the blurred copy of the new background, downsampled once.
                Assert.Equal(1920 >> BlurTextureGen.downsample, GameSceneView.instance.imgBackgroundBlurred.GetComponent<SpriteRenderer>().sprite.texture.width);

                SpriteRenderer background = GameSceneView.instance.imgBackground.GetComponent<SpriteRenderer>();
                // With true, ResizeSprite scales the background so its height fills the camera
                // view, which is twice orthographicSize in world units.
                GfxHelper.ResizeSprite(background, true);
                float height = Camera.main.orthographicSize * 2f;
                Assert.Equal(height / background.sprite.bounds.size.y, background.transform.localScale.y, 4);
                // With 0.5 and true, ResizeSpriteScale makes the width half the view width, which
                // is the view height times width/height.
                GfxHelper.ResizeSpriteScale(background, 0.5f, true);
                Assert.Equal(0.5f * height * Screen.width / Screen.height / background.sprite.bounds.size.x, background.transform.localScale.x, 4);

                var clicked = 0;
                var click = background.gameObject.AddComponent<ClickAction>();
                click.onClicked += () => clicked++;
                // A single pointer click raises onClicked once.
                click.OnPointerClick(new PointerEventData());
                Assert.Equal(1, clicked);

                var drag = background.gameObject.AddComponent<Spine.Unity.Examples.DraggableTransform>();
                Vector3 before = background.transform.localPosition;
                Input.mousePosition = new Vector3(0, 0, 0);
                game.Run(0.1f);
                // The mouse moves right by a tenth of the screen height; since the view is 2 ×
                // orthographicSize tall, that is orthographicSize / 5 in world units, and the drag
                // must move the background by that much.
                Input.mousePosition = new Vector3(Screen.height / 10f, 0, 0);
                game.Run(EngineHost.FrameStep);
                background.gameObject.SendMessage("OnMouseDrag");
                Assert.Equal(Camera.main.orthographicSize / 5f, background.transform.localPosition.x - before.x, 3);
            }
        }
    }
}
