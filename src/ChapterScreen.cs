/*
 * Drives the chapter selection screen: it fetches the chapter group list from the server, spawns
 * one season object per returned group, fills the top panel with the current chapter's slug and
 * title, and starts that chapter when Play is pressed. Awake subscribes to game-data load, logout
 * and chest-reward events, then hides the screen. CustomInit clears what the last load spawned and
 * calls BuildChaptersPageView, whose success path runs DisplayMiddlePanelData; a quarter second
 * later Enable shows the screen and hides the loading panel. currentChapterId and
 * isOpenChildObject are static, and DisplayChapter also writes currentChapterId.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Api;
using ModelsPostMassage;
using Newtonsoft.Json;
using Proyecto26;
using ThirdParty;
using ThirdParty.Analytics;
using ThirdParty.Mediation;
using UnityEngine;
using UnityEngine.UI;

public class ChapterScreen : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the instance that woke most recently, so with two ChapterScreens the later
    /// one wins.
    /// </summary>
    public static ChapterScreen instance = null;
    /// <summary>
    /// Sent to the chapter-start endpoint by PlayButtonClickEvent; overwritten by chapter-list and
    /// chapter-start responses, including those handled in DisplayChapter.
    /// </summary>
    public static int currentChapterId;
    /// <summary>
    /// Looked up by the name "UICanvas" in Awake; if no object has that name, Find returns null and
    /// Awake throws on the GetComponent call.
    /// </summary>
    public static RectTransform canvas;
    [SerializeField]
    private Image chestImage;
    public GameObject chestAnimation;
    public Image imgBGTopPanel, logo, imgCharcterTopPanel;
    public Text txtChapterDesc1TopPanel, txtChapterDesc2TopPanel;
    public AspectRatioFitter bgRatio;
    public GameObject chapterObject;
    public Transform chapterObjectParent;
    [HideInInspector]
    public ChaptersGroupResponse.Chapter currentChapterData;
    public Button btnPlay, btnCompleted;
    /// <summary>
    /// Groups from the last chapter-list response; DisplayMiddlePanelData spawns one season object
    /// per entry.
    /// </summary>
    private List<ChaptersGroupResponse.Items> itemsData = new List<ChaptersGroupResponse.Items>();
    /// <summary>
    /// Season objects spawned by DisplayMiddlePanelData, kept so that ClearCurrentData can clear
    /// them and hand them back to Spawner.
    /// </summary>
    private List<GameObject> seasonsList = new List<GameObject>();
    /// <summary>
    /// True while the menu or settings screen is open, and then Update ignores Escape;
    /// UpdateOpenChildObject and logout set it back to false.
    /// </summary>
    public static bool isOpenChildObject;

    private void Awake()
    {
        instance = this;
        // The subscriptions are made before the object is deactivated below, so these handlers
        // still receive events while the screen is hidden.
        ActionEvents.OnLoadGameData += OnLoadGameData;
        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
        ActionEvents.OnChestRewardAvailable += HandleOnChestRewardAvailable;
        canvas = GameObject.Find("UICanvas").transform.GetComponent<RectTransform>();
        EnableDisableObject(false);
    }
    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }
    private void OnLoadGameData()
    {
        // The float cast keeps the division from being integer; a 1080x1920 texture gives 0.5625
        // rather than 0.
        bgRatio.aspectRatio = (float)AssetCache.instance.LoadSprite("game_ui_back").texture.width / AssetCache.instance.LoadSprite("game_ui_back").texture.height;
        imgBGTopPanel.sprite = AssetCache.instance.LoadSprite("game_ui_back");
        logo.sprite = AssetCache.instance.LoadSprite("game_ui_logo");
        imgCharcterTopPanel.sprite = AssetCache.instance.LoadSprite("game_ui_avatar");
        logo.GetComponent<AspectRatioFitter>().aspectRatio = (float)logo.sprite.texture.width / logo.sprite.texture.height;
        // The closed-chest image is downloaded from the URL in the config, and the sprite is
        // assigned only in the callback, after the download completes.
        AssetCache.instance.EnqueueOneResAndWait("game_ui_free_pa_chest_closed", GameManager.instance.getGameData().GetBigConfig().payload.game.ux.plugins.gatcha.rewards.box.images.close, () =>
        {
            chestImage.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_closed");
        });
    }
    private void OnLogoutPlayer()
    {
        ClearCurrentData();
        isOpenChildObject = false;
    }
    public void BuildChaptersPageView()
    {
        // The screen stays hidden behind the splash and loading panel until Enable runs or the
        // request fails.
        EnableDisableObject(false);
        LoadingPanel.instance.EnableSplashBackground(true);
        LoadingPanel.instance.EnableDisableObject(true, false);
        RequestHelper options = new RequestHelper
        {
            Uri = RestApi.getAPI_GetChaptersGroupList(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };
        RestClient.Get<ChaptersGroupResponse.RootObject>(options).Then(response =>
        {
            if (GameManager.instance.Response_IsLoggedOut(response))
            {
                return;
            }
            if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("getAPI_GetChaptersGroupList", response, true);
                return;
            }
            // All three fields are stored before DisplayMiddlePanelData, which reads itemsData and
            // currentChapterData.
            currentChapterId = response.payload.chapter.id;
            itemsData = response.payload.items;
            currentChapterData = response.payload.chapter;
            PromoteGame.instance.DisplayPromoteData(response.payload.promote);
            MenuScreen.instance.UpdatePlayerInfo(response.session.avatar.energy_daily, response.session.avatar.energy_premium);
            DisplayMiddlePanelData();
        }).Catch(err =>
        {
            // Enable never runs on failure, so the splash and loading panel have to be hidden
            // here.
            LoadingPanel.instance.EnableSplashBackground(false);
            LoadingPanel.instance.EnableDisableObject(false, false);
            InfoPanel.instance.ShowExceptionMessage(err);
        });
    }
    public void MenuButtonClickEvent()
    {
        // Marks a child screen as open so that Escape no longer brings up the logout popup.
        isOpenChildObject = true;
        AudioManager.SharedInstance.PlayButtonClickedSound();
        MenuScreen.instance.OpenMenuScreen();
    }
    public void SettingsButtonClickEvent()
    {
        isOpenChildObject = true;
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SettingsScreen.instance.OpenSettingsScreen();
    }
    public void PlayButtonClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        RequestHelper options = new RequestHelper
        {
            Uri = RestApi.getAPI_ChapterStart(currentChapterId),
            Method = "PUT",
            Body = new PostMessage(),
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };
        RestClient.Put<ChapterDataResponse.RootObject>(options).Then(response =>
        {
            if (GameManager.instance.Response_IsLoggedOut(response))
            {
                return;
            }
            if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("getAPI_ChapterStart", response, true);
                return;
            }
            // Takes the chapter id from the session avatar in the response rather than keeping the
            // id that was requested.
            currentChapterId = response.session.avatar.chapter_id;
            StartChapter();
        }).Catch(err =>
        {
            LoadingPanel.instance.EnableDisableObject(false, false);
            InfoPanel.instance.ShowExceptionMessage(err);
        });
    }
    private void StartChapter()
    {
        // Switches to gameplay with the id, slug and title, then starts gameplay music, shows an
        // interstitial and logs the ad event.
        GameManager.instance.SwitchTo(ScreenList.GAME_PLAY_SCREEN, currentChapterId, currentChapterData.slug, currentChapterData.title);
        AudioManager.SharedInstance.PlayGamePlayMusic(true);
        MediationManager.SharedInstance.ShowInterstitial();
        AnalyticsManager.SharedInstance.TrackContentEvent("show_ad", "At Chapter Start (Interstitial)");
    }
    public void DisplayMiddlePanelData()
    {
        for (int i = 0; i < itemsData.Count; i++)
        {
            // One "SeasonData" object per group; after reparenting, its local scale is reset to 1
            // and its local position to zero.
            GameObject seasonObject = Spawner.Spawn("SeasonData");
            DisplaySeason displaySeason = seasonObject.GetComponent<DisplaySeason>();
            displaySeason.DisplaySeasonData(itemsData[i].groupName, itemsData[i].items);
            seasonObject.transform.SetParent(chapterObjectParent);
            seasonObject.transform.localScale = new Vector2(1f, 1f);
            seasonObject.transform.localPosition = Vector3.zero;
            seasonsList.Add(seasonObject);
        }
        // Done after the seasons are added, so PromoteGame is placed at sibling index 1 within its
        // parent.
        PromoteGame.instance.transform.SetSiblingIndex(1);
        CurrentChapterDataDisplay();
        // Invoke looks the method up by its string name, so renaming Enable stops it being called
        // without a compile error.
        Invoke("Enable", 0.25f);
    }
    private void Enable()
    {
        PromoteGame.instance.EnableDisableObject(true);
        EnableDisableObject(true);
        LoadingPanel.instance.EnableSplashBackground(false);
        LoadingPanel.instance.EnableDisableObject(false, false);
        // Daily reward and random chest are loaded only once the screen is visible.
        FreeApScreen.instance.LoadDailyReward();
        FreeApScreen.instance.LoadRandomChest();
    }
    public void CurrentChapterDataDisplay()
    {
        string slug = LocalizationManager.SharedInstance.GetValueForKey("CHAPTER_SLUG");
        // Fills the "{{ slug }}" placeholder in the localized template; a template of "Chapter {{
        // slug }}" with slug "3" gives "Chapter 3".
        slug = slug.Replace("{{ slug }}", currentChapterData.slug);

        txtChapterDesc1TopPanel.text = slug;
        // Concatenating with string.Empty turns a null title into an empty string.
        txtChapterDesc2TopPanel.text = string.Empty + currentChapterData.title;
        // Exactly one of Play and Completed is shown, depending on whether the current chapter is
        // complete.
        if (currentChapterData.completed)
        {
            btnPlay.gameObject.SetActive(false);
            btnCompleted.gameObject.SetActive(true);
        }
        else
        {
            btnPlay.gameObject.SetActive(true);
            btnCompleted.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Capitalizes only the first character: "hello" becomes "Hello"; null or "" gives "".
    /// </summary>
    public static string FirstCharToUpper(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }
        return char.ToUpper(s[0]) + s.Substring(1);
    }
    public void ClearCurrentData()
    {
        txtChapterDesc1TopPanel.text = string.Empty;
        txtChapterDesc2TopPanel.text = string.Empty;
        // First pass lets each DisplaySeason clear its own contents; the second returns the
        // objects to Spawner and detaches them. The list is cleared only after both passes,
        // because both loops index into it.
        for (int i = 0; i < seasonsList.Count; i++)
        {
            DisplaySeason displaySeason = seasonsList[i].GetComponent<DisplaySeason>();
            displaySeason.ClearCurrentData();
        }
        for (int i = 0; i < seasonsList.Count; i++)
        {
            Spawner.Destroy(seasonsList[i]);
            seasonsList[i].transform.parent = null;
        }
        seasonsList.Clear();
        itemsData.Clear();
    }
    public void CustomInit()
    {
        // Promote is hidden during the reload; Enable shows it again after the new data arrives.
        PromoteGame.instance.EnableDisableObject(false);
        ClearCurrentData();
        BuildChaptersPageView();
    }
    public void PopupCallback()
    {
        // BackEvent passes this screen to the logout popup, and this method carries out the logout
        // through the settings screen.
        SettingsScreen.instance.LogoutClickEvent();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // With no child screen open, Escape opens the logout popup, or closes it if it is
            // already showing; with a child screen open, Escape does nothing.
            if (!isOpenChildObject && !PopupScreen.instance.PopupState())
            {
                BackEvent();
            }
            else if (!isOpenChildObject && PopupScreen.instance.PopupState())
            {
                PopupScreen.instance.EnableDisableObject(false);
            }
        }
    }
    public void UpdateOpenChildObject()
    {
        // Lets a child screen reopen Escape handling when it closes.
        isOpenChildObject = false;
    }
    void BackEvent()
    {
        PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("LOG_OUT"), LocalizationManager.SharedInstance.GetValueForKey("LOGOUT_TEXT"), this, false, true);
    }
    private void HandleOnChestRewardAvailable()
    {
        // Unsubscribes first, so the animation is started only for the first chest-reward event
        // this instance receives.
        ActionEvents.OnChestRewardAvailable -= HandleOnChestRewardAvailable;
        chestAnimation.SetActive(true);
        // The first child bobs 15 units along local y and its own child pulses toward 1.1 scale,
        // each on a 1.5 s ping-pong loop that ignores time scale, so both keep moving while the
        // game is paused.
        iTween.MoveBy(chestAnimation.transform.GetChild(0).gameObject, iTween.Hash("y", 15, "time", 1.5f, "space", Space.Self, "easetype", iTween.EaseType.easeInElastic,
                                                                                                                                                       "looptype", iTween.LoopType.pingPong, "ignoretimescale", true, "islocal", true));
        iTween.ScaleTo(chestAnimation.transform.GetChild(0).GetChild(0).gameObject, iTween.Hash("scale", new Vector3(1.1f, 1.1f, 0), "time", 1.5f, "easetype", iTween.EaseType.easeInOutQuint,
                                                                                                                                                       "looptype", iTween.LoopType.pingPong, "ignoretimescale", true, "islocal", true));
    }
    public void OnChestIconClickEvent()
    {
        // Hides the chest animation and opens the free-reward screen through the menu.
        chestAnimation.SetActive(false);
        MenuScreen.instance.FreeApClickEvent();
    }
}
