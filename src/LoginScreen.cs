/*
 * Offers two ways to log in: an email and password form, and Facebook. The form is checked
 * locally, then a PUT sends the credentials with the advertising ID while a blocking loading panel
 * is shown. The Facebook path subscribes LoginUserWithFB to the profile-loaded event, starts the
 * Facebook login, and sends the profile it receives in a similar PUT. Both paths treat a true
 * result from SetLoggedState as success. On success they load the games and picture data, switch
 * to the main menu, hide this screen and show a confirmation popup. Background and logo art are
 * set when game data loads.
 */
using System;
using ThirdParty.Facebook;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Api;

public class LoginScreen : MonoBehaviour
{

    public static LoginScreen instance;

    public Image bg;
    public Image imgLogo;
    public AspectRatioFitter logoRatio;
    public Text txtFacebook;
    public InputField inputEmailAddress, inputPassword;

    // Awake.
    private void Awake()
    {
        instance = this;
        // This handler is attached before the screen hides, so the art is set even while the
        // screen is inactive.
        ActionEvents.OnLoadGameData += OnLoadGameData;
        EnableDisableObject(false);
    }

    // OnLoadGameData.
    private void OnLoadGameData()
    {
        bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");
        txtFacebook.text = "Login with Facebook";
        imgLogo.sprite = AssetCache.instance.LoadSprite("game_ui_logo");
        // The fitter's ratio is the logo texture's width divided by its height; for example, an
        // 800×400 texture gives 2, which keeps the logo's proportions.
        logoRatio.aspectRatio = (float)imgLogo.sprite.texture.width / imgLogo.sprite.texture.height;
    }

    // Start.
    private void Start()
    {
        // Awake deactivates this object, so Start, and with it the Facebook setup, runs only the
        // first time the screen is shown.
        FBManager.SharedInstance.Init();
    }

    // EnableDisableObject.
    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    // Sign In With Welsano Account Click Event.
    public void SignInWithWelsanoAccountClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        string emailAddress = inputEmailAddress.text;
        string password = inputPassword.text;

        if ((string.IsNullOrEmpty(emailAddress) == true) || (string.IsNullOrEmpty(password) == true))
        {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"),
                LocalizationManager.SharedInstance.GetValueForKey("EMAIL_OR_PASSWORD_CANT_BE_EMPTY"), this);
            return;
        }

        // Passwords shorter than four characters are rejected before any request is made: "abc"
        // stops here, while "abcd" goes on.
        if (password.Length < 4)
        {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"),
                LocalizationManager.SharedInstance.GetValueForKey("PASSWORD_TOO_SHORT"), this);
            return;
        }

        // The second argument also turns on the UI blocker, so input stays blocked until the Then
        // or Catch branch hides the panel.
        LoadingPanel.instance.EnableDisableObject(true, true);

        var request = new Proyecto26.RequestHelper
        {
            Uri = Assets.Scripts.Api.RestApi.getAPI_welsanoUserLogin(),
            Method = "PUT",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new LoginResponse.WelsanoLoginInputParams()
            {
                email = emailAddress,
                password = password,
                adId = Assets.Scripts.Api.AdvertisingID.getAdvertisingID(),
            }
        };

        Proyecto26.RestClient.Put<LoginResponse.RootObject>(request).Then(
        response =>
        {
            LoadingPanel.instance.EnableDisableObject(false);
            // When SetLoggedState returns false, only the first error is shown; if the errors list
            // is null or empty, nothing is shown.
            if (GameManager.instance.getGameData().SetLoggedState(response))
            {
                GameManager.instance.LoadOurGamesAndPictureData();

                GameManager.instance.SwitchTo((int)Screens.MainMenu);
                EnableDisableObject(false);

                // The fields are cleared only on success, so a failed attempt keeps what the
                // player typed.
                inputEmailAddress.text = string.Empty;
                inputPassword.text = string.Empty;

                PopupScreen.instance.DisplayPopupClickEvent(string.Empty, LocalizationManager.SharedInstance.GetValueForKey("LOGGED_OK"),
                    (buttonID) => { }, true, true);
            }
            else if ((response.errors != null) && (response.errors.Count > 0))
            {
                PopupScreen.instance.DisplayPopupClickEvent(
                    LocalizationManager.SharedInstance.GetValueForKey("ERROR"),
                    response.errors[0], this);
            }
        })
        .Catch(err =>
        {
            LoadingPanel.instance.EnableDisableObject(false);
            InfoPanel.instance.ShowExceptionMessage(err);
        });
    }

    // Facebook Button Click Event.
    public void LoginWithFacebookClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Subscribed per tap (never twice): the handler unsubscribes after the profile it answers.
        FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        FBManager.SharedInstance.OnFacebookProfileLoaded += LoginUserWithFB;
        // LoginUserWithFB runs when FBManager raises OnFacebookProfileLoaded and receives the
        // token, id, email and username in that order.
        FBManager.SharedInstance.LoginWithReadPerm();
    }

    // 'Recover A Password' Button Click Event.
    public void RecoverAPasswordClickEvent()
    {
        // Recovering a password opens RecoverPasswordScreen and hides this screen in its place.
        RecoverPasswordScreen.instance.EnableDisableObject(true);
        EnableDisableObject(false);
    }

    // Close Button Click Event.
    public void CloseClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        EnableDisableObject(false);
    }

    private void LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername)
    {
        //Unsubscribe from listener.
        FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;

        // No loading panel is shown on this path, and the request carries the Facebook id, email,
        // username, access token and advertising ID.
        var request = new Proyecto26.RequestHelper
        {
            Uri = Assets.Scripts.Api.RestApi.getAPI_FbLoginUser(),
            Method = "PUT",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new LoginResponse.FBInputParams()
            {
                facebook_id = fbID,
                email = fbEmail,
                adId = Assets.Scripts.Api.AdvertisingID.getAdvertisingID(),
                username = fbUsername,
                accessToken = accToken
            }
        };

        Proyecto26.RestClient.Put<LoginResponse.RootObject>(request).Then(
        response =>
        {
            if (GameManager.instance.getGameData().SetLoggedState(response))
            {
                GameManager.instance.LoadOurGamesAndPictureData();

                GameManager.instance.SwitchTo((int)Screens.MainMenu);
                EnableDisableObject(false);

                PopupScreen.instance.DisplayPopupClickEvent(string.Empty, LocalizationManager.SharedInstance.GetValueForKey("LOGGED_OK"),
                    (buttonID) => { }, true, true);
            }
            else if (GameManager.instance.Response_HasErrors(response))
            {
                // Errors on this path go through GameManager's shared error display, which differs
                // from the email path's single popup.
                GameManager.instance.Response_ShowErrors("getAPI_FbLoginUser", response, true);
                return;
            }
        })
        .Catch(InfoPanel.instance.ShowExceptionMessage);
    }
}
