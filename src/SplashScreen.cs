/*
 * Starts the app. CustomInit waits for an advertising ID, downloads the big configuration and may
 * stop at an update prompt. LoadGame copies configuration values into static fields and queues the
 * UI images and the localization file in AssetCache. Once they are loaded, OnImagesLoaded fires
 * ActionEvents.LoadGameData so the other screens can read those assets. After a minimum splash
 * time it moves on to the menu or the title screen.
 */
using Assets.Scripts.Api;
using Proyecto26;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SplashScreen : MonoBehaviour
{
    public static SplashScreen instance;
    public Image imgBackground;
    /// <summary>
    /// Time.fixedTime taken at CustomInit, used to keep the splash visible for at least 2 s.
    /// </summary>
    float startTick;
    private void Awake()
    {
        instance = this;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    public void CustomInit()
    {
        startTick = Time.fixedTime;
        LoadDataFromServer();
    }

    void GoToNextScreenEvent()
    {
        EnableDisableObject(false);
        // A persisted user goes straight to the menu; otherwise the title screen opens.
        if (GameManager.instance.getGameData().IsUserPersisted())
            GameManager.instance.SwitchTo(GameLevels.MENU, 0, string.Empty, string.Empty);
        else
            GameManager.instance.SwitchTo(GameLevels.TITLE, 0, string.Empty, string.Empty);    
    }

    void LoadDataFromServer()
    {
        // Retries every 0.2 s until an advertising ID is available, and sends the request only
        // once it is.
        if (AdvertisingID.getAdvertisingID() == null || AdvertisingID.getAdvertisingID().Length == 0)
            Invoke("LoadDataFromServer", 0.2f);
        else
        {
            LoadingPanel.instance.EnableDisableObject(true, false);
            RestClient.Get<ConfigBig.RootObject>(RestApi.getAPI_BigConfiguration())
                      .Then(response =>
                      {
                          GameManager.instance.getGameData().SetBigConfig(response);
                          // A non-empty updateRequired shows the update popup, and an updateForce
                          // value that fails to parse counts as not forced. Only the Later answer
                          // continues loading, so choosing Update ends startup here.
                          if (!string.IsNullOrEmpty(response.payload.game.updateRequired))
                          {
                              bool forceUpdate = false;
                              bool.TryParse(response.payload.game.updateForce, out forceUpdate);
                              UpdatePopup.instance.DisplayUpdatePopup(forceUpdate, delegate (int buttonID)
                              {
                                  if (buttonID == UpdatePopup.DIALOG_LATER)
                                      LoadGame(response);
                              });
                          }
                          else
                              LoadGame(response);
                      })
                      .Catch(err => InfoPanel.instance.ShowExceptionMessage(err));
        }       
    }

    void LoadGame(ConfigBig.RootObject response)
    {
        MenuScreen.maxDaily = response.payload.game.ux.player.energy.daily;
        MenuScreen.startEnergy = response.payload.game.ux.player.energy.start;

        Config.UpdateColorsFromJSON(response);

        // These keys are the ones read later by the OnLoadGameData handlers. The localization
        // entry uses the locale code in both its key and its local file name, and it is marked as
        // expirable.
        Dictionary<string, Asset> assets = new Dictionary<string, Asset>()
            {
                { "game_ui_back", new Asset(){ srcUrl = response.payload.game.ui.images.homepage.bg } },
                { "game_ui_avatar", new Asset(){ srcUrl = response.payload.game.ui.images.homepage.character } },
                { "game_ui_logo", new Asset(){ srcUrl = response.payload.game.ui.logo } },
                { "chapter_ui_back", new Asset(){ srcUrl = response.payload.game.ui.images.chapter.bg }},
                { "game_json_localize_" +Utils.GetLocaleCode(), new Asset(){ srcUrl = RestApi.getAPI_downloadLocalization(), isExpirable = true,forceLocalFileName= "game_json_localize_" + Utils.GetLocaleCode() } }
            };
        LanguageList.languageList = response.payload.game.ux.languages;
        LanguageList.defaultLang = response.payload.language;
        MenuScreen.instance.isMemoriesEnable = response.payload.game.ux.plugins.collect.enable;
        AssetCache.instance.EnqueueResAndWait(assets, () => OnImagesLoaded(), (name, index, allCnt) => OnProgress(name, index, allCnt));
    }

    void OnImagesLoaded()
    {
        // The persisted user is loaded before the event fires, so handlers such as
        // TitleScreen.OnLoadGameData can already see it.
        GameManager.instance.getGameData().LoadUserIfPersisted();
        ActionEvents.LoadGameData();

        LoadingPanel.instance.EnableDisableObject(false, false);
        var elapsed = Time.fixedTime - startTick;
        // If loading finishes 0.5 s after CustomInit, the next screen opens 1.5 s later; if it
        // took 3 s, it opens at once.
        if (elapsed < 2)
            Invoke("GoToNextScreenEvent", 2 - elapsed);
        else
            GoToNextScreenEvent();
    }

    void OnProgress(string assetName, int index, int allCnt)
    {
    }
}
