/*
 * Keeps one persistent GameManager, which owns the GameData and the current screen state. SwitchTo
 * leaves the old state by hiding its screen objects, then shows and initialises the new one. The
 * response helpers let request callbacks detect a logout or an expired session, which resets the
 * stored user and returns to the title screen, and show server errors in a popup. It also manages
 * screen orientation, including after an ad closes. Awake must have run before other code uses
 * instance or getGameData.
 */
using System;
using Assets.Scripts.Api;
using poco;
using UnityEngine;
using UnityEngine.Networking;

public class GameManager : MonoBehaviour
{


    public TextAsset configJSON;
    public static GameManager instance = null;
    private GameData gameData;
    public GameData getGameData()
    {
        return gameData;
    }

    /// <summary>
    /// SwitchTo handles only these five values; any other value hides the current screen and shows
    /// nothing.
    /// </summary>
    public const int GAMESTATE_SPLASH = 1;
    public const int GAMESTATE_TITLE = 2;
    public const int GAMESTATE_CHAPTERS = 3;
    public const int GAMESTATE_CHAPTER_TITLE = 10;
    public const int GAMESTATE_INGAMEPLAY = 20;
    /// <summary>
    /// Starts at 0, which matches no state, so the first switch to splash hides nothing.
    /// </summary>
    private int currentState;


    void Awake()
    {
        //Check if instance already exists
        if (instance == null)
            //if not, set instance to this
            instance = this;

        //If instance already exists and it's not this:
        else if (instance != this)
        {
            //Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a GameManager.
            Destroy(gameObject);
            // Returning keeps a duplicate from running the setup below, which would replace
            // gameData and subscribe the ad handler a second time.
            return;
        }

        //Sets this to not be destroyed when reloading scene
        DontDestroyOnLoad(gameObject);

        // Runs only for the instance that is kept, so its GameData starts empty once.
        instance.gameData = new GameData();

        BetterStreamingAssets.Initialize();

        new GameObject("AssetCache").AddComponent<AssetCache>();
        AudioManager.SharedInstance.PlayBackgroundMusic();

        ThirdParty.Mediation.MediationManager.SharedInstance.OnAdClosed += OnAdClosed;

        Crystal.SafeArea.Sim = Utils.CheckIfSeriesX() ? Crystal.SafeArea.SimDevice.iPhoneX : Crystal.SafeArea.SimDevice.None;
    }

    private void OnAdClosed()
    {
        // Gameplay is left free to rotate; every other state goes back to portrait.
        if (currentState == GAMESTATE_INGAMEPLAY)
        {

            Screen.orientation = ScreenOrientation.AutoRotation;
        }
        else
        {
            Screen.orientation = ScreenOrientation.Portrait;
            Screen.autorotateToPortrait = true;
        }
    }

    // Use this for initialization
    private void Start()
    {
        AdvertisingID.Init();
        SwitchTo(GAMESTATE_SPLASH);
    }

    /// <summary>
    /// value and the two strings reach only the chapter title screen, which gets all three, and
    /// gameplay, which gets value. Switching to the current state does nothing, so to re-init a
    /// screen you must switch away first.
    /// </summary>
    public void SwitchTo(int newState, int value = 0, string value2 = "", string value3 = "")
    {
        if (currentState == newState)
            return; //This is if you click play button more than one time

        if (currentState == GAMESTATE_SPLASH)
        {
            SplashScreen.instance.EnableDisableObject(false);
        }
        if (currentState == GAMESTATE_TITLE)
        {
            TitleScreen.instance.EnableDisableObject(false);
        }
        if (currentState == GAMESTATE_CHAPTERS)
        {
            ChapterScreen.instance.EnableDisableObject(false);
        }
        if (currentState == GAMESTATE_CHAPTER_TITLE)
        {
            ChapterTitleScreen.instance.EnableDisableObject(false);
        }
        if (currentState == GAMESTATE_INGAMEPLAY)
        {
            // Gameplay is finished and its cached sounds are stopped before its objects are
            // hidden.
            GamePlayScreen.instance.CustomDone();
            AudioManager.SharedInstance.StopAssetCacheSound();

            GamePlayScreen.instance.EnableDisableObject(false);
            GameSceneView.instance.EnableDisable(false);
            EndOfChapter.instance.EnableDisable(false);
        }

        currentState = newState;

        if (currentState == GAMESTATE_SPLASH)
        {
            SplashScreen.instance.EnableDisableObject(true);
            SplashScreen.instance.CustomInit();
        }
        if (currentState == GAMESTATE_TITLE)
        {
            TitleScreen.instance.EnableDisableObject(true);
            TitleScreen.instance.CustomInit();
        }
        if (currentState == GAMESTATE_CHAPTERS)
        {
            ChapterScreen.instance.EnableDisableObject(true);
            ChapterScreen.instance.CustomInit();
        }
        if (currentState == GAMESTATE_CHAPTER_TITLE)
        {
            ChapterTitleScreen.instance.EnableDisableObject(true);
            ChapterTitleScreen.instance.CustomInit(value, value2, value3);
        }
        if (currentState == GAMESTATE_INGAMEPLAY)
        {
            GamePlayScreen.instance.EnableDisableObject(true);
            GamePlayScreen.instance.CustomInit(value);
        }
    }



    public void LoadOurGamesAndPictureData()
    {
        OurGamesScreen.instance.LoadOurGameData();
        MyAccountScreen.instance.LoadUserName();
    }

    public bool Response_IsLoggedOut(BaseRootObject baseResponse)
    {
        // Logout is checked before expiry. Either one clears the persisted user without contacting
        // the server, hides the loading panel and goes to the title screen, and true tells the
        // caller to stop handling the response.
        if (baseResponse.failback != null && baseResponse.failback.logout)
        {
            //no valid session exists - so just reset the user and go to the login screen
            gameData.ResetPersistentUser(false);
            LoadingPanel.instance.EnableDisableObject(false, false);
            SwitchTo(GameManager.GAMESTATE_TITLE);
            return true;
        }

        if (baseResponse.session != null && baseResponse.session.expired)
        {
            //session has expired, so just reset the user and go to the login screen
            gameData.ResetPersistentUser(false);
            LoadingPanel.instance.EnableDisableObject(false, false);
            SwitchTo(GameManager.GAMESTATE_TITLE);
            return true;
        }

        return false;
    }

    public bool Response_HasErrors(BaseRootObject baseResponse)
    {
        // A null error list counts as no errors.
        return (baseResponse.errors != null && baseResponse.errors.Count > 0);
    }

    /// <summary>
    /// Joins the errors one per line, so ["A","B"] gives "A\nB". In dev mode a non-empty header is
    /// added as the first line. errors must be non-null, which Response_HasErrors checks.
    /// </summary>
    public void Response_ShowErrors(string extraHeader, BaseRootObject baseResponse, bool backToChaptersOnOK = true)
    {
        LoadingPanel.instance.EnableDisableObject(false, false);

        string errors = String.Empty;
        for (int i = 0; i < baseResponse.errors.Count; i++)
        {
            if (errors.Length > 0)
            {
                errors += "\n";
            }

            errors = errors + baseResponse.errors[i];

        }

        if (extraHeader.Length > 0 && Config.IS_DEV_MODE)
        {
            errors = extraHeader + "\n" + errors;
        }

        PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE"),errors,
            delegate(int btnResult)
            {
                // By default, closing the popup returns to the chapter list; passing false stays
                // on the current screen.
                if (backToChaptersOnOK)
                {
                    instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
                }
            }
            ,true,true);

    }

    public void ShowErrorMessage(string header, string description)
    {
        string message = description;
        // header must be non-null because its Length is read, and it is prepended only when
        // non-empty.
        if (header.Length > 0)
        {
            message = header + "\n" + message;
        }

        PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE"), message, this, true, true);
    }

    public static void SetRotationToPortrait()
    {
        // Forces portrait and allows only the two portrait directions.
        Screen.orientation = ScreenOrientation.Portrait;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;

        // After 0.1 s the orientation is set back to AutoRotation, which, with landscape disabled,
        // still keeps the two portrait directions. Invoke finds the method by name, so
        // _RotationDelayedPortrait must not be renamed.
        instance.Invoke("_RotationDelayedPortrait", 0.1f);
    }

    public void _RotationDelayedPortrait()
    {
        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    public static void SetRotationAuto()
    {
        // Unlike the portrait path, this allows all four orientations at once with no delay.
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
    }
}
