/*
 * Shows the player's account screen: avatar information, user name editing, language change, links
 * to account linking or sign-up, and account deletion. The screen starts inactive and parks itself
 * one canvas height below its parent in Start. When opened, it slides up by Screen.height with an
 * alpha fade; closing reverses both and snaps back after a delay. Name loading and updating go
 * through REST calls whose responses also refresh the menu's energy display and the shared game
 * data. Deletion is confirmed through PopupScreen and sent as a DELETE request; on success the
 * code resets local data, logs out and returns to the splash state.
 */
using Assets.Scripts.Api;
using Proyecto26;
using System;
using ThirdParty.Facebook;
using UnityEngine;
using UnityEngine.UI;

public class MyAccountScreen : MonoBehaviour
{
    public static MyAccountScreen instance;
    public AspectRatioFitter logoRatio;
    public Image bg;
    public Image imgLogo;
    public Text textMyInformation, textChangeNameInformation;
    public InputField inputFieldUserName;
    public CanvasGroup canvasGroup;
    public Image flag;
    public Text Language;
    public Toggle deleteAccountThisGame, deleteAccountAllGames;
    /// <summary>
    /// Negative canvas height, set in Start; this is the hidden local y the screen returns to after
    /// closing or after a handoff.
    /// </summary>
    private float startingPos;

    [SerializeField]
    private GameObject mergeAccountSection;

    void Awake()
    {
        instance = this;
        ActionEvents.OnLoadGameData += OnLoadGameData;
        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;

        EnableDisableObject(false);
    }

    void OnEnable()
    {
        // The branch below sets the final state: the merge section is shown only when the user id
        // is 0, whatever IsGuestUser held.
        mergeAccountSection.SetActive(GameManager.instance.getGameData().IsGuestUser);

        if (GameManager.instance.getGameData().GetUserId() == 0)
        {
            mergeAccountSection.SetActive(true);
        }
        else
        {
            mergeAccountSection.SetActive(false);
        }
    }

    void Start()
    {
        // Example: with a canvas 1920 units tall, the screen sits at local y = -1920, below the
        // visible area, until it is opened.
        startingPos = -ChapterScreen.canvas.rect.height;
        transform.localPosition = new Vector2(0, startingPos);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    void OnLoadGameData()
    {
        bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");
        // Width over height as floats: a 600 by 300 logo gives an aspect ratio of 2.
        float logoWidth = AssetCache.instance.LoadSprite("game_ui_logo").texture.width;
        float logoHeight = AssetCache.instance.LoadSprite("game_ui_logo").texture.height;

        logoRatio.aspectRatio = logoWidth / logoHeight;
        imgLogo.sprite = AssetCache.instance.LoadSprite("game_ui_logo");
        // Flag sprites are loaded from Resources under Flags/ by language code.
        flag.sprite = Resources.Load<Sprite>("Flags/" + LanguageList.defaultLang);
        Language.text = Utils.GetLanguageName(LanguageList.defaultLang);
    }

    public void LoadUserName()
    {
        RequestHelper options = new RequestHelper
        {
            Uri = RestApi.getAPI_GetUserName(GameManager.instance.getGameData().GetAvatarId()),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        RestClient.Get<GetUserName.RootObject>(options).Then(response =>
        {
            // A logged-out or error response returns early without touching the UI; a rejected
            // request goes to the info panel instead.
            if (GameManager.instance.Response_IsLoggedOut(response))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("getAPI_GetUserName", response);
                return;
            }

            // A successful response also carries session energy, so the menu's bars are refreshed
            // along with the name and the rename price.
            MenuScreen.instance.UpdatePlayerInfo(response.session.avatar.energy_daily, response.session.avatar.energy_premium);
            GameManager.instance.getGameData().UserName = response.payload.username;
            GameManager.instance.getGameData().ChangePAPrice = response.payload.price;

            inputFieldUserName.text = $"{response.payload.username}";

            // The localized text holds a {{ price }} placeholder, which is replaced with the
            // stored rename price.
            textChangeNameInformation.text = LocalizationManager.SharedInstance.GetValueForKey("CHANGE_GAME_NAME_TEXT").Replace("{{ price }}", GameManager.instance.getGameData().ChangePAPrice);

           
        }).Catch(err => InfoPanel.instance.ShowExceptionMessage(err));
    }

    void HandleOnLanguageChange(int selected)
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        // selected indexes LanguageList.languageList.items, so it must be within that list's
        // range.
        string langCode = LanguageList.languageList.items[selected];
        Utils.SetLocaleCode(langCode);
        // After the locale is stored, the game switches to the splash state so the screens reload
        // in the new language.
        GameManager.instance.SwitchTo(GameManager.GAMESTATE_SPLASH);
        EnableDisableObject(false);
    }

    public void ChangeLanguageClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Only opens the language screen; this screen stays open.
        LanguageScreen.instance.EnableDisableObject(true);
    }
    void OnLogoutPlayer()
    {
        EnableDisableObject(false);
    }

    // click event
    public void MenuButtonClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Opens the menu on top without closing this screen.
        MenuScreen.instance.EnableDisableObject(true);
    }

    public void SettingsButtonClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SettingsScreen.instance.EnableDisableObject(true);
    }

    public void OpenMyAccountScreen()
    {
        EnableDisableObject(true);
        // Alpha starts at 0 so the screen stays invisible during the 0.2 s delay before the fade
        // begins.
        canvasGroup.alpha = 0;
        // MoveBy is relative: the screen moves one Screen.height up from its parked position,
        // after 0.12 s and over 0.5 s, unaffected by Time.timeScale.
        iTween.MoveBy(gameObject, iTween.Hash("y", Screen.height, "delay",
            0.12f, "easeType", "easeOutQuad", "time", 0.5f, "ignoretimescale", true));

        // blur motion effect
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1.0f,
            "delay", 0.2f, "time", 0.3f,
            "onupdate", "ChangeMotionBlur", "onupdatetarget", transform.gameObject,
            "oncomplete", "OnCompleteBlur", "oncompleteparams", 1));
    }
    public void CloseClickEvent()
    {
        // The chapter screen's UpdateOpenChildObject is invoked by name 0.15 s later, while this
        // screen is still sliding down.
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
        AudioManager.SharedInstance.PlayButtonClickedSound();
        iTween.MoveBy(gameObject, iTween.Hash("y", -Screen.height, "easeType", "easeInQuad",
            "time", 0.5f, "ignoretimescale", true));

        // blur motion effect
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0f, "time", 0.25f,
            "onupdate", "ChangeMotionBlur", "onupdatetarget", transform.gameObject,
            "oncomplete", "OnCompleteBlur", "oncompleteparams", 0));

        // 0.75 s is past both the 0.5 s move and the 0.25 s fade, so WaitAndDisable snaps the
        // position back only after the animation ends.
        Invoke("WaitAndDisable", 0.75f);

        PromoteGame.instance.DisplayPromoteData();
    }

    public void WaitAndDisable()
    {
        // Setting the local position directly, instead of moving back, makes the next open start
        // from the same parked spot even if the tween was cut short.
        transform.localPosition = new Vector2(0, startingPos);
        EnableDisableObject(false);
    }

    void ChangeMotionBlur(float newValue)
    {
        // Called by iTween on every update of the fade, with values running between the from and
        // to values.
        canvasGroup.alpha = newValue;
    }

    void OnCompleteBlur(int value)
    {
        // Called when the fade completes with the oncompleteparams value, 1 after opening and 0
        // after closing, so alpha lands exactly on it.
        canvasGroup.alpha = value;
    }

    public void AlreadyWelsanoAccountClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        AlreadyHaveWelsanoAccount.instance.OpenAlreadyHaveWelsanoAccountScreen();

        // Handoffs to the account screens snap straight to the parked position and deactivate with
        // no close animation.
        transform.localPosition = new Vector2(0, startingPos);
        EnableDisableObject(false);
    }

    public void DontHaveWelsanoClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SignupWelsanoAccount.instance.OpenSignUpWelsanoAccount();

        transform.localPosition = new Vector2(0, startingPos);
        EnableDisableObject(false);
    }

    public void DeleteAccountClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        string deleteTypeEndPoint = string.Empty;

        // If both toggles are on, the all-games endpoint wins; if neither is on, the endpoint
        // stays empty and nothing is sent.
        if (deleteAccountAllGames.isOn)
        {
            deleteTypeEndPoint = RestApi.getAPI_deleteAccountAllGames();
        }
        else if (deleteAccountThisGame.isOn)
        {
            deleteTypeEndPoint = RestApi.getAPI_deleteAccountThisGame();
        }

        if (deleteTypeEndPoint != string.Empty)
        {
            // With isYesButtonHide true, PopupScreen shows its second yes/okay button; the request
            // is sent only when the callback receives DIALOG_OK.
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("WARNING_TITLE"), LocalizationManager.SharedInstance.GetValueForKey("WARNING_REMOVE_ACCOUNT_TEXT"), (buttonID) =>
            {
                if (buttonID == PopupScreen.DIALOG_OK)
                {
                    RequestHelper options = new RequestHelper
                    {
                        Uri = deleteTypeEndPoint,
                        Method = "DELETE",
                        Headers = GameManager.instance.getGameData().buildAuthDict()
                    };

                    RestClient.Delete(options, (error, response) =>
                    {
                        // An error with a status other than 200 is reported only when the server
                        // sent a non-empty message; otherwise nothing is shown.
                        if (error != null && error.StatusCode != 200)
                        {
                            if (!string.IsNullOrEmpty(error.ServerMessage))
                            {
                                InfoPanel.instance.ShowErrorMessage(error.ServerMessage);
                            }
                        }
                        else if (response != null && response.StatusCode == 200)
                        {
                            // The body is parsed as a LoginResponse. Only a status of "success"
                            // counts as a deletion; anything else shows the first error in a popup
                            // whose OK calls back into PopupCallback.
                            LoginResponse.RootObject parsingData = JsonUtility.FromJson<LoginResponse.RootObject>(response.Text);

                            if (parsingData.status == "success")
                            {
                                OnUserDeleted();
                            }
                            else
                            {
                                PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("SERVER_ERROR"),
                                    parsingData.errors[0], this, true);
                            }
                        }
                    }
                    );
                }
            }, isYesButtonHide: true);
        }
    }

    /// <summary>
    /// Order matters here. Local persistent data is cleared and Facebook is logged out before the
    /// logout event lets screens reset, then the splash state reloads the game.
    /// </summary>
    void OnUserDeleted()
    {
        GameManager.instance.getGameData().ResetPersistentUser(false);
        FBManager.SharedInstance.LogoutUser();
        ActionEvents.LogoutPlayer();
        GameManager.instance.SwitchTo(GameManager.GAMESTATE_SPLASH);
    }

    public void CustomInit()
    {
        // Rebuilds the information text on each call, so values such as the avatar id are read
        // fresh.
        textMyInformation.text = BuildMyInformation();
    }

    public void UpdateUserName(InputField inputField)
    {
        // The loading panel is shown before the empty-name check and hidden on every path: empty
        // input, any response, and a rejected request.
        LoadingPanel.instance.EnableDisableObject(true);

        if (inputField.text != string.Empty)
        {
            RequestHelper options = new RequestHelper
            {
                Uri = RestApi.postAPI_PostUpdateUserName(GameManager.instance.getGameData().GetAvatarId(), inputField.text),
                Method = "PUT",
                Headers = GameManager.instance.getGameData().buildAuthDict(),
                Body = new GetUserName.WelsanoChangeUserNameInputParams
                {
                    username = inputField.text
                }
            };

            RestClient.Put<GetUserName.RootObject>(options).Then(response =>
            {
                LoadingPanel.instance.EnableDisableObject(false);

                if (GameManager.instance.Response_IsLoggedOut(response))
                {
                    return;
                }

                if (GameManager.instance.Response_HasErrors(response))
                {
                    GameManager.instance.Response_ShowErrors("postAPI_PostUpdateUserName", response);
                    return;
                }

                MenuScreen.instance.UpdatePlayerInfo(response.session.avatar.energy_daily, response.session.avatar.energy_premium);
                GameManager.instance.getGameData().UserName = response.payload.username;

                // The field is rewritten from the stored name, which comes from the server's
                // payload, so it shows the name the server returned.
                inputField.text = $"{GameManager.instance.getGameData().UserName}";

                // Passing this as the callback target makes the popup's OK call PopupCallback by
                // name after 0.1 s; the no button is hidden.
                PopupScreen.instance.DisplayPopupClickEvent(string.Empty, LocalizationManager.SharedInstance.GetValueForKey("UPDATE_DONE"), this, true);
            }).Catch(err =>
            {
                LoadingPanel.instance.EnableDisableObject(false);
                InfoPanel.instance.ShowExceptionMessage(err);
            });
        }
        else
        {
            LoadingPanel.instance.EnableDisableObject(false);
        }
    }

    /// <summary>
    /// Target of PopupScreen's name-based Invoke; it must exist under this name even though it does
    /// nothing.
    /// </summary>
    public void PopupCallback()
    {
        //Not Required. 
    }

    string BuildMyInformation()
    {
        string str = string.Empty;
        str += LocalizationManager.SharedInstance.GetValueForKey("YOUR_AVATAR_ID");
        // Rich-text bold tags wrap the avatar id. Example: id 42 gives the localized label, then "
        // <b>42</b>" and two line breaks.
        str += " <b>";
        str += GameManager.instance.getGameData().GetAvatarId();
        str += "</b>\n\n";

        // Device and advertising identifiers are appended only in dev mode.
        if (Config.IS_DEV_MODE)
        {
            str += $"adId = <b>{AdvertisingID.getAdvertisingID()}";
            str += "</b>\n";
            str += $"udid = <b>{SystemInfo.deviceUniqueIdentifier}";
            str += "</b>\n";
            str += $"device_id = <b>{AdvertisingID.getDeviceID()}</b>\n\n";
        }

        str += LocalizationManager.SharedInstance.GetValueForKey("VERSION");
        // Replace runs over the whole string built so far, putting the app version in bold in
        // place of every {{ version }} placeholder.
        str = str.Replace("{{ version }}", "<b>" + Application.version + "</b>");

        return str;
    }

    void Update()
    {
        // Escape runs the full close animation, and only while the screen is active, since Update
        // is not called otherwise.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseClickEvent();
        }
    }
}
