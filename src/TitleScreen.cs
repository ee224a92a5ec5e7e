/*
 * Title screen shown when no user is persisted. On the load event it fills its images from cached
 * assets, starts the analytics, notification and ad mediation managers, and sets the language
 * flag. Play Now logs in as a guest and switches to the menu on success. Escape asks whether to
 * exit, and PopupCallback quits.
 */
using Assets.Scripts.Api;
using Proyecto26;
using UnityEngine;
using UnityEngine.UI;


public class TitleScreen : MonoBehaviour
{
    public static TitleScreen instance;

    /// <summary>
    /// Needs at least three entries, because OnLoadGameData writes indices 0 to 2.
    /// </summary>
    public Image[] imgTitleScreens;
    public Image langFlag;

    private void Awake()
    {
        instance = this;
        ActionEvents.OnLoadGameData += OnLoadGameData;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    void OnLoadGameData()
    {
        imgTitleScreens[0].sprite = AssetCache.instance.LoadSprite("game_ui_back"); //background
        imgTitleScreens[1].sprite = AssetCache.instance.LoadSprite("game_ui_avatar"); //avatar
        imgTitleScreens[2].sprite = AssetCache.instance.LoadSprite("game_ui_logo"); // Logo
        imgTitleScreens[2].GetComponent<AspectRatioFitter>().aspectRatio = AssetCache.instance.LoadSprite("game_ui_logo").texture.width * 1f / AssetCache.instance.LoadSprite("game_ui_logo").texture.height;

        ThirdParty.Analytics.AnalyticsManager.SharedInstance.Init();
        ThirdParty.Notifications.OneSignalManager.SharedInstance.Init();
        ThirdParty.Mediation.MediationManager.SharedInstance.Init();
        // Interstitial and rewarded video loads are requested right after mediation is
        // initialized.
        ThirdParty.Mediation.MediationManager.SharedInstance.RequestInterstitialLoad();
        ThirdParty.Mediation.MediationManager.SharedInstance.RequestRewardedVideoLoad();
        if (GameManager.instance.getGameData().IsUserPersisted())
            GameManager.instance.LoadOurGamesAndPictureData();

        // defaultLang was set from the configuration in SplashScreen.LoadGame; Resources.Load
        // returns null when no flag sprite exists for it.
        langFlag.sprite = Resources.Load<Sprite>("Flags/" + LanguageList.defaultLang);
    }

    public void CustomInit()
    {
    }

    public void PlayNowClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        var request = new RequestHelper
        {
            Uri = RestApi.getAPI_LoginGuest()
        };

        // SetLoggedState decides from the response whether login succeeded. Only then are the
        // games and picture data loaded and the menu shown; a failed request shows its exception
        // message.
        RestClient.Post<LoginResponse.RootObject>(request)
             .Then(response =>
             {
                 if (GameManager.instance.getGameData().SetLoggedState(response))
                 {
                     GameManager.instance.LoadOurGamesAndPictureData();
                     GameManager.instance.SwitchTo(GameLevels.MENU, 0, string.Empty, string.Empty);
                 }
                 else
                 {
                     InfoPanel.instance.ShowErrorMessage("SHOW THE ERROR MESSAGE TO USER!!!");
                 }
             })
             .Catch(err => InfoPanel.instance.ShowExceptionMessage(err));
    }

    public void LoginClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        LoginScreen.instance.EnableDisableObject(true);
    }

    public void FlagClickEvent()
    {
        
    }

    public void ChangeLanguageClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        LanguageScreen.instance.EnableDisableObject(true);
    }

    /// <summary>
    /// Quits the application; BackEvent passes this screen to the exit popup.
    /// </summary>
    public void PopupCallback()
    {
        Application.Quit();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            BackEvent();
    }

    void BackEvent()
    {
        PopupScreen.instance.DisplayPopupClickEvent("Exit the game", "You are about to exit the game,\nare you sure you want to exit?",this, false);
    }
}
