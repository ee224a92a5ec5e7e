/*
 * Drives a slide-in panel that offers two timed chests, a daily reward and a random chest, each
 * opened by watching a rewarded video. LoadDailyReward and LoadRandomChest fetch each chest's
 * remaining seconds from the server, and Update counts them down locally. When a timer reaches
 * zero, its click handler hooks the video-completion callback and shows a video. The completion
 * handler calls the open endpoint, updates the player's energy and then chains three coroutines
 * for the chest animation. Native ad clicks are switched off from the open request until the
 * animation or an error popup ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Proyecto26;
using Assets.Scripts.Api;
using UnityEngine.UI;
using ThirdParty.Mediation;
using ThirdParty.Analytics;

public class FreeApScreen : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Awake; the last instance to wake overwrites it.
    /// </summary>
    public static FreeApScreen instance;

    [SerializeField] private Text dailyRewardAmountText;
    [SerializeField] private Text dailyRewardTimerText;
    [SerializeField] private Image dailyRewardChestImage;

    /// <summary>
    /// Countdown text for the random chest; OnDisable and Update both touch it.
    /// </summary>
    [SerializeField] private Text randomeChestTimerText;
    [SerializeField] private Image randomChestImage;

    [SerializeField] private GameObject rewardPrefab;
    [SerializeField] private Transform rewardListConent;
    [SerializeField] private GameObject rewardPopup;
    [SerializeField] private GameObject chestParticle;

    /// <summary>
    /// Seconds left until the daily chest opens, as sent by the server and then reduced by
    /// Time.deltaTime in Update; zero or below means the chest can be opened.
    /// </summary>
    private float dailyRewardTimer;
    private float randomChestTimer;
    /// <summary>
    /// Set only after a successful timer response; Update and the open-click guards ignore the
    /// timers while these are false.
    /// </summary>
    private bool isDailyRewardLoaded;
    private bool isRandomChestLoaded;
    /// <summary>
    /// Set by the LoadChestImages callback; until then Update leaves the chest sprites alone.
    /// </summary>
    private bool isChestImageLoaded;
    /// <summary>
    /// Off-screen y used when the panel is hidden, equal to minus the screen height; OnLoadGameData
    /// sets it and both tweens and WaitAndDisable use it.
    /// </summary>
    private float startingPos;
    private GameObject nativeAdGO;

    [SerializeField]
    private Transform freeAppParent;
    public AspectRatioFitter bgRatio;
    public Image bg;
    public Image imgCharcter;
    public CanvasGroup canvasGroup;

    [SerializeField]
    private GameObject rewardAnimation;
    [SerializeField]
    private Image chestOpened;
    [SerializeField]
    private Image chestClosed;

    #region Defaults

    private void Awake()
    {
        instance = this;

        // Subscribes for the object's lifetime; the handler is never removed here.
        ActionEvents.OnLoadGameData += OnLoadGameData;

        EnableDisableObject(false);
    }

    private void OnEnable()
    {
        // OnEnable runs on every activation, so any ad from the previous showing is destroyed
        // before a new one is made under freeAppParent.
        if (nativeAdGO != null)
        {
            Destroy(nativeAdGO);
            nativeAdGO = null;
        }

        var nativeAd = Resources.Load<GameObject>("Prefabs/NativeAds/NativeAd-FreePA");
        nativeAdGO = Utils.CreateNativeAd(nativeAd, freeAppParent, 0);
    }

    private void OnDisable()
    {
        // Clearing the loaded flags stops the countdown while hidden and puts the loading text
        // back. The timers stay stale until LoadDailyReward or LoadRandomChest sets them again.
        if (isDailyRewardLoaded && dailyRewardTimerText != null)
        {
            isDailyRewardLoaded = false;
            dailyRewardTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("LOADING3", true);
        }

        if (isRandomChestLoaded && randomeChestTimerText != null)
        {
            isRandomChestLoaded = false;
            randomeChestTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("LOADING3", true);
        }
    }

    private void Update()
    {
        if (isDailyRewardLoaded)
        {
            if (dailyRewardTimer > 0)
            {
                // The float is truncated for display, so 59.7 seconds shows as 00:00:59.
                dailyRewardTimerText.text = ConvertSecondsToTimeString((int)dailyRewardTimer);
                dailyRewardTimer -= Time.deltaTime;

                // The sprite is looked up from the cache on every frame while the timer runs, and
                // the else branch does the same at zero.
                if (isChestImageLoaded)
                {
                    dailyRewardChestImage.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_opened");
                }
            }
            else
            {
                dailyRewardTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);

                if (isChestImageLoaded)
                {
                    dailyRewardChestImage.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_closed");
                }
            }
        }

        if (isRandomChestLoaded)
        {
            if (randomChestTimer > 0)
            {
                randomeChestTimerText.text = ConvertSecondsToTimeString((int)randomChestTimer);
                randomChestTimer -= Time.deltaTime;

                if (isChestImageLoaded)
                {
                    randomChestImage.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_opened");
                }
            }
            else
            {
                randomeChestTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);

                if (isChestImageLoaded)
                {
                    randomChestImage.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_closed");
                }
            }
        }

        // Escape closes the panel the same way the close button does.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            CloseClickEvent();
        }
    }
    #endregion

    #region Predefined Methods

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    private void OnLoadGameData()
    {
        // The object is briefly activated so its sprites and position can be set, then hidden
        // again. Activation also runs OnEnable and creates a native ad.
        EnableDisableObject(true);

        bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");

        // Fits the background to its texture; a 1920 by 1080 texture gives an aspect ratio of
        // about 1.78.
        bgRatio.aspectRatio = (float)bg.sprite.texture.width / bg.sprite.texture.height;

        imgCharcter.sprite = AssetCache.instance.LoadSprite("game_ui_avatar");

        // Puts the panel one screen height below the centre, which is the start point for the
        // slide in OpenFreeAppScreen.
        startingPos = -Screen.height;
        transform.localPosition = new Vector2(0f, startingPos);

        EnableDisableObject(false);

        LoadChestImages();
    }

    private void LoadChestImages()
    {
        // Both URLs come from the game config, keyed by the cache names that Update and the
        // animation later load.
        Dictionary<string, Asset> assetItems = new Dictionary<string, Asset>
        {
            { "game_ui_free_pa_chest_opened", new Asset() { srcUrl = GameManager.instance.getGameData().GetBigConfig().payload.game.ux.plugins.gatcha.rewards.box.images.open } },
            { "game_ui_free_pa_chest_closed", new Asset() { srcUrl = GameManager.instance.getGameData().GetBigConfig().payload.game.ux.plugins.gatcha.rewards.box.images.close } },
        };

        // The callback runs once both images are in the cache. It enables the sprite swaps in
        // Update and gives the animation images their sprites.
        AssetCache.instance.EnqueueResAndWait(assetItems, () => {
            isChestImageLoaded = true;

            chestOpened.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_opened");
            chestClosed.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_closed");
        }, null);
    }
    #endregion

    #region Custom Methods

    public void LoadDailyReward()
    {
        // The daily amount shown comes from local config, not from the server response.
        dailyRewardAmountText.text = GameManager.instance.getGameData().GetBigConfig().payload.game.ux.player.energy.daily.ToString();

        RequestHelper currentRequest = new RequestHelper()
        {
            Uri = RestApi.getAPI_checkDailyReward(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        RestClient.Get<DailyRewardResponse.Timer.RootObject>(currentRequest)
        .Then(response =>
        {
            // A logged-out response is dropped silently. An error response is shown and leaves the
            // loaded flag unchanged, so the countdown stays off.
            if (GameManager.instance.Response_IsLoggedOut(response))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("getAPI_checkDailyReward", response, true);
                return;
            }

            dailyRewardTimer = response.payload.timer;
            isDailyRewardLoaded = true;

            // At zero or below the chest is announced at once and the text is set without waiting
            // for the next Update.
            if (response.payload.timer <= 0)
            {
                ActionEvents.ChestRewardIsAvailable();
                dailyRewardTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);
            }
        })
        .Catch(InfoPanel.instance.ShowExceptionMessage);
    }

    public void LoadRandomChest()
    {
        RequestHelper currentRequest = new RequestHelper()
        {
            Uri = RestApi.getAPI_checkRandomChest(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        RestClient.Get<RandomChestResponse.Timer.RootObject>(currentRequest)
        .Then(response =>
        {
            if (GameManager.instance.Response_IsLoggedOut(response))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("getAPI_checkRandomChest", response, true);
                return;
            }

            // Same flow as the daily timer, but the random chest's reward amount is not shown
            // beforehand.
            randomChestTimer = response.payload.timer;
            isRandomChestLoaded = true;

            if (response.payload.timer <= 0)
            {
                ActionEvents.ChestRewardIsAvailable();
                randomeChestTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);
            }
        })
        .Catch(InfoPanel.instance.ShowExceptionMessage);
    }

    /// <summary>
    /// Ignored until the timer has loaded and reached zero. The handler is assigned before the
    /// video is shown so a completion event cannot be missed, replacing one left by a video that
    /// was skipped; it removes itself when called.
    /// </summary>
    public void OpenSafeWinsClickEvent()
    {
        if (!isRandomChestLoaded || randomChestTimer > 0)
        {
            return;
        }

        MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely = OnRewardedVideoForRandomChestCompleted;

        if (nativeAdGO != null)
        {
            nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(false);
        }

        if (!MediationManager.SharedInstance.ShowRewardedVideo())
        {
            // No video could be shown, so the handler is removed again and the popup's button
            // turns ad clicks back on.
            MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely -= OnRewardedVideoForRandomChestCompleted;
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("NO_VIDEO_ADS_TITLE", false), LocalizationManager.SharedInstance.GetValueForKey("NO_VIDEO_ADS_BODY", false),
            (int button) => { if (nativeAdGO != null) { nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(true); } }, true, true);
        }

        // Tracked on every click that passes the guard, even when no video plays.
        AnalyticsManager.SharedInstance.TrackContentEvent("open_random_chest", string.Empty);
    }

    public void OpenDailyEarningClickEvent()
    {
        if (!isDailyRewardLoaded || dailyRewardTimer > 0)
        {
            return;
        }

        // Assigning instead of adding replaces whatever handler a previous skipped video left
        // behind.
        MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely = OnRewardedVideoForDailyRewardCompleted;

        // If no video can be shown, the completion handler runs directly, so the daily reward is
        // still granted without an ad. The handler removes itself first.
        if (!MediationManager.SharedInstance.ShowRewardedVideo())
        {
            OnRewardedVideoForDailyRewardCompleted();
        }

        AnalyticsManager.SharedInstance.TrackContentEvent("open_daily_reward_chest", string.Empty);
    }

    /// <summary>
    /// The loading panel is hidden at the start of the response callback so it goes away on both
    /// the error and success paths, and when the request fails.
    /// </summary>
    private void OnRewardedVideoForDailyRewardCompleted()
    {
        // Unhooking first means one completion event produces only one open request.
        MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely -= OnRewardedVideoForDailyRewardCompleted;

        LoadingPanel.instance.EnableDisableObject(true, false);

        if (nativeAdGO != null)
        {
            // Ad clicks stay off until ShowPostRewardAnimation ends.
            nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(false);
        }

        RequestHelper currentRequest = new RequestHelper()
        {
            Uri = RestApi.getAPI_openDailyReward(GameManager.instance.getGameData().GetAvatarId()),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        RestClient.Get<RandomChestResponse.Open.RootObject>(currentRequest)
        .Then(response =>
        {
            LoadingPanel.instance.EnableDisableObject(false, false);

            if (GameManager.instance.Response_IsLoggedOut(response)) return;

            if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("getAPI_openDailyReward", response, true);
                return;
            }

            // The server's session avatar carries the new energy totals, which replace what the
            // menu shows.
            MenuScreen.instance.UpdatePlayerInfo(response.session.avatar.energy_daily, response.session.avatar.energy_premium);
            // A null item list is the marker that tells the animation coroutines this is the daily
            // reward.
            StartCoroutine(ShowPreRewardAnimation(null));
        })
        .Catch(err =>
        {
            LoadingPanel.instance.EnableDisableObject(false, false);
            InfoPanel.instance.ShowExceptionMessage(err);
        });

        AnalyticsManager.SharedInstance.TrackContentEvent("show_ad", "At Daily Reward Chest Open (Video).");
    }

    private void OnRewardedVideoForRandomChestCompleted()
    {
        // Same sequence as the daily handler, but the server's item list is passed on so each item
        // is shown.
        MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely -= OnRewardedVideoForRandomChestCompleted;
        LoadingPanel.instance.EnableDisableObject(true, false);

        if (nativeAdGO != null)
        {
            nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(false);
        }

        RequestHelper currentRequest = new RequestHelper()
        {
            Uri = RestApi.getAPI_openRandomChest(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        RestClient.Get<RandomChestResponse.Open.RootObject>(currentRequest)
        .Then(response =>
        {
            LoadingPanel.instance.EnableDisableObject(false, false);
            
            if (GameManager.instance.Response_IsLoggedOut(response))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("getAPI_openRandomChest", response, true);
                return;
            }

            MenuScreen.instance.UpdatePlayerInfo(response.session.avatar.energy_daily, response.session.avatar.energy_premium);
            StartCoroutine(ShowPreRewardAnimation(response.payload.items));
        })
        .Catch(err =>
        {
            LoadingPanel.instance.EnableDisableObject(false, false);
            InfoPanel.instance.ShowExceptionMessage(err);
        });

        AnalyticsManager.SharedInstance.TrackContentEvent("show_ad", "At Random Chest Open (Video)");
    }

    public void OpenFreeAppScreen()
    {
        EnableDisableObject(true);
        // Alpha starts at 0 so the fade below begins from invisible. The panel slides from
        // startingPos to y 0 over 0.5 seconds after a 0.12 second delay, in real time.
        canvasGroup.alpha = 0;

        iTween.MoveTo(gameObject, iTween.Hash(
          "y", 0,
          "delay", 0.12f,
          "easeType", "easeOutQuad",
          "time", 0.5f,
          "ignoretimescale", true,
          "islocal", true));

        // iTween calls ChangeMotionBlur and OnCompleteBlur by name on this object, so renaming
        // them breaks the fade. OnCompleteBlur receives the exact final alpha of 1.
        iTween.ValueTo(gameObject,
        iTween.Hash("from", 0,
        "to", 1f,
        "delay", 0.2f,
        "time", 0.3f,
        "onupdate", "ChangeMotionBlur",
        "onupdatetarget", this.gameObject,
        "oncomplete", "OnCompleteBlur",
        "oncompleteparams", 1));

        AnalyticsManager.SharedInstance.TrackContentEvent("free_pa", string.Empty);
    }

    public void CloseClickEvent()
    {
        // UpdateOpenChildObject is invoked by name after 0.15 seconds.
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);

        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        iTween.MoveTo(gameObject, iTween.Hash(
          "y", startingPos,
          "easeType", "easeInQuad",
          "time", 0.5f,
          "ignoretimescale", true,
          "islocal", true));

        iTween.ValueTo(gameObject,
        iTween.Hash("from", 1,
        "to", 0f,
        "time", 0.25f,
        "onupdate", "ChangeMotionBlur",
        "onupdatetarget", this.gameObject,
        "oncomplete", "OnCompleteBlur",
        "oncompleteparams", 0));

        // 0.75 seconds is after both the 0.5 second slide and the 0.25 second fade finish.
        // WaitAndDisable then snaps the panel back off-screen and deactivates it, which runs
        // OnDisable.
        Invoke("WaitAndDisable", 0.75f);

        PromoteGame.instance.DisplayPromoteData();
    }

    public void WaitAndDisable()
    {
        transform.localPosition = new Vector2(0f, startingPos);
        EnableDisableObject(false);
    }

    void ChangeMotionBlur(float newValue)
    {
        canvasGroup.alpha = newValue;
    }

    void OnCompleteBlur(int value)
    {
        canvasGroup.alpha = value;
    }

    #endregion

    /// <summary>
    /// Formats whole seconds as hours, minutes and seconds; 3725 gives 01:02:05. The hours field is
    /// TimeSpan.Hours, which is 0 to 23.
    /// </summary>
    private string ConvertSecondsToTimeString(int seconds)
    {
        System.TimeSpan t = System.TimeSpan.FromSeconds(seconds);
        return string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
    }

    /// <summary>
    /// Plays the chest particles for 5 seconds, then shows a congratulation popup with the
    /// configured daily amount substituted into the text. Closing the popup re-enables ad clicks.
    /// Finally it reloads the daily timer.
    /// </summary>
    private IEnumerator ShowDailyRewardsEarned()
    {
        chestParticle.SetActive(true);
        yield return new WaitForSeconds(5f);
        chestParticle.SetActive(false);

        int pointsSum = GameManager.instance.getGameData().GetBigConfig().payload.game.ux.player.energy.daily;

		PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("CONGRATULATION_TITLE", false),LocalizationManager.SharedInstance.GetValueForKey("REWARD_EARNED_PA", false).Replace("{{ points }}", pointsSum.ToString()),
        (int button) => { if (nativeAdGO != null) { nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(true); } }, true, true);

        LoadDailyReward();
    }

    /// <summary>
    /// Plays the particles for 5 seconds, then fills the reward popup list with one view per item,
    /// each named by its index. It then reloads the random chest timer.
    /// </summary>
    private IEnumerator ShowRandomRewardsEarned(List<RandomChestResponse.Open.Item> itemList)
    {
        chestParticle.SetActive(true);
        yield return new WaitForSeconds(5f);
        chestParticle.SetActive(false);
        rewardPopup.SetActive(true);

        for (int i = 0; i < itemList.Count; i++)
        {
            GameObject rewardInstance = Instantiate(rewardPrefab, rewardListConent);
            rewardInstance.transform.localScale = Vector3.one;
            // The final local position is zero; the world position set just before is overwritten.
            rewardInstance.transform.position = Vector3.zero;
            rewardInstance.transform.localPosition = Vector3.zero;
            rewardInstance.transform.name = i.ToString();
            rewardInstance.GetComponent<RandomRewardView>().InitReward(itemList[i].asset, itemList[i].value, itemList[i].type + " " + itemList[i].energyType);
        }
        LoadRandomChest();
    }

    /// <summary>
    /// Closes the reward list popup and turns native ad clicks back on.
    /// </summary>
    public void OnHideRewardPopupClickEvent()
    {
        if (nativeAdGO != null)
        {
            nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(true);
        }
        rewardPopup.SetActive(false);
        chestParticle.SetActive(false);
    }

    private IEnumerator ShowPreRewardAnimation(List<RandomChestResponse.Open.Item> itemList)
    {
        // The timer is reloaded first, so the next countdown comes from the server while the
        // animation plays.
        if (itemList == null)
        {
            LoadDailyReward();
        }
        else
        {
            LoadRandomChest();
        }

        // The opened chest starts invisible so it can cross-fade in over the closed one.
        chestOpened.canvasRenderer.SetAlpha(0f);
        rewardAnimation.SetActive(true);

        // Timeline from here: the closed chest scales to full size over 0.75 seconds, fades out at
        // 1 second, the opened chest fades in at 1.35 seconds and drops 35 units at 2.85 seconds.
        // The reward items start at 3.7 seconds.
        iTween.ScaleTo(chestClosed.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.75f, "islocal", true));

        yield return new WaitForSeconds(1f);
        chestClosed.CrossFadeAlpha(0, 0.75f, false);

        yield return new WaitForSeconds(0.35f);
        chestOpened.CrossFadeAlpha(1, 0.85f, false);

        yield return new WaitForSeconds(1.5f);
        iTween.MoveBy(chestOpened.gameObject, iTween.Hash("y", -35, "time", 0.75f, "islocal", true));

        yield return new WaitForSeconds(0.85f);
        StartCoroutine(ShowRewardAnimation(itemList));
    }

    private IEnumerator ShowRewardAnimation(List<RandomChestResponse.Open.Item> itemList)
    {
        if (itemList != null)
        {
            // Each item gets its own view under the animation object and 2.25 seconds on screen,
            // so 3 items take 6.75 seconds. An empty list shows nothing and moves straight to the
            // closing animation.
            for (int i = 0; i < itemList.Count; i++)
            {
                GameObject rewardInstance = Instantiate(rewardPrefab, rewardAnimation.transform);
                rewardInstance.transform.localScale = Vector3.one;
                rewardInstance.transform.position = Vector3.zero;
                rewardInstance.transform.localPosition = Vector3.zero;
                rewardInstance.transform.name = i.ToString();
                rewardInstance.GetComponent<RandomRewardView>().InitReward(itemList[i].asset, itemList[i].value, itemList[i].type + " " + itemList[i].energyType);
                yield return new WaitForSeconds(2.25f);
            }
        }
        else
        {
            // The daily path shows a single reward built from the configured daily amount with a
            // fixed icon key.
            int points = GameManager.instance.getGameData().GetBigConfig().payload.game.ux.player.energy.daily;
            GameObject rewardInstance = Instantiate(rewardPrefab, rewardAnimation.transform);
            rewardInstance.transform.localScale = Vector3.one;
            rewardInstance.transform.position = Vector3.zero;
            rewardInstance.transform.localPosition = Vector3.zero;
            rewardInstance.transform.name = "0";
            rewardInstance.GetComponent<RandomRewardView>().InitReward(string.Empty, points, "daily_chest_reward_icon");
            yield return new WaitForSeconds(2.25f);
        }
        // The null check is passed on so that only the daily path asks for a rating.
        StartCoroutine(ShowPostRewardAnimation(itemList == null));
    }

    private IEnumerator ShowPostRewardAnimation(bool isDailyReward)
    {
        // This reverses the opening sequence. The opened chest rises 35 units, fades out, and the
        // closed chest fades back in.
        iTween.MoveBy(chestOpened.gameObject, iTween.Hash("y", 35, "time", 0.75f, "islocal", true));

        yield return new WaitForSeconds(0.85f);
        chestOpened.CrossFadeAlpha(0, 0.75f, false);

        yield return new WaitForSeconds(0.35f);
        chestClosed.CrossFadeAlpha(1, 0.85f, false);

        yield return new WaitForSeconds(1f);
        // The closed chest shrinks to 0.01 scale, so the next ShowPreRewardAnimation visibly grows
        // it back to full size.
        iTween.ScaleTo(chestClosed.gameObject, iTween.Hash("scale", Vector3.one * 0.01f, "time", 0.25f, "islocal", true));

        yield return new WaitForSeconds(0.1f);
        // Hides the animation and recentres the opened chest, because the MoveBy calls are
        // relative and would drift if the position were left as it is.
        ResetAnim();

        if (nativeAdGO != null)
        {
            nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(true);
        }

        if (isDailyReward)
        {
            // The rating prompt follows only the daily reward path.
            RateUs.SharedInstance.ShowRateUs(false);
        }
    }

    private void ResetAnim()
    {
        // Reward views created under rewardAnimation stay as its children; they are hidden here,
        // not destroyed.
        rewardAnimation.SetActive(false);
        chestOpened.transform.localPosition = Vector3.zero;
    }
}
