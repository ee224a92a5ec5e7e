/*
 * Password-recovery form that uses the shared background and logo from the asset cache once game
 * data loads. It posts the entered e-mail to the recovery endpoint and reports the server's
 * message or first error in a popup. Its buttons hand control back to the login screen.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Api;
using Proyecto26;

public class RecoverPasswordScreen : MonoBehaviour
{
    public static RecoverPasswordScreen instance;

    public Image bg;
    public Image imgLogo;
    public AspectRatioFitter logoRatio;
    public InputField inputFieldEmail;

    private void Awake()
    {
        instance = this;
        // Subscribed in Awake, before the panel is deactivated, so the images are set even while
        // the screen is hidden.
        ActionEvents.OnLoadGameData += OnLoadGameData;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    private void OnLoadGameData()
    {
        bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");
        imgLogo.sprite = AssetCache.instance.LoadSprite("game_ui_logo");
        // The fitter gets width over height, e.g. a 512x256 logo gives 2.
        logoRatio.aspectRatio = (float)imgLogo.sprite.texture.width / imgLogo.sprite.texture.height;
    }

    public void RecoverPasswordClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        string email = inputFieldEmail.text;
        // An empty field stops here with a localized popup, and no request is sent.
        if (string.IsNullOrEmpty(email))
        {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"),
                LocalizationManager.SharedInstance.GetValueForKey("EMAIL_CANT_BE_EMPTY"),
                this, true, true);
        }
        else
        {
            RequestHelper currentRequest = new RequestHelper
            {
                Uri = RestApi.getAPI_recoverPassword(),
                Method = "POST",
                Headers = GameManager.instance.getGameData().buildAuthDict(),
                Body = new RecoverPasswordResponse.InputParams
                {
                    email = email
                }
            };
            RestClient.Post<RecoverPasswordResponse.RootObject>(currentRequest).Then(response =>
            {
                // A null or empty error list counts as success; the field is cleared only then, so
                // a failed attempt keeps the typed address.
                if (response.errors == null || response.errors.Count <= 0)
                {
                    PopupScreen.instance.DisplayPopupClickEvent(string.Empty, response.payload.message, this, true, true);

                    inputFieldEmail.text = string.Empty;
                }
                else if (response.errors != null && response.errors.Count > 0)
                {
                    PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), response.errors[0], this, true, true);
                }


            }).Catch(InfoPanel.instance.ShowExceptionMessage);
        }
    }

    public void SignInNowClickEvent()
    {
        LoginScreen.instance.EnableDisableObject(true);
        EnableDisableObject(false);
    }

    public void CloseClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        EnableDisableObject(false);
        LoginScreen.instance.EnableDisableObject(true);
    }
}
