/*
 * Sign-up screen that offers an e-mail account or Facebook. The e-mail path checks the fields
 * locally, posts them with the advertising ID and, on a logged-in state, moves to the account
 * screen. The Facebook path logs in through the SDK and, when the profile arrives, registers it
 * and jumps to the chapters state. The panel waits one canvas height below its anchor, rises with
 * a fade to open and sinks back to close, and its closing paths reset it to that spot.
 */
using Assets.Scripts.Api;
using Proyecto26;
using UnityEngine;
using UnityEngine.UI;

public class SignupWelsanoAccount : MonoBehaviour
{
    public static SignupWelsanoAccount instance;

    [SerializeField]
    private Image imgLogo;

    public Image bg;
    public InputField inputEmailAddress;
    public InputField inputPassword;
    public InputField inputNameOfCharacter;
    public CanvasGroup canvasGroup;

    private float startingPos;

    private void Awake()
    {
        instance = this;
        // Subscribed in Awake, so the images and the starting spot are set before the panel is
        // first opened.
        ActionEvents.OnLoadGameData += OnLoadGameData;
        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
        EnableDisableObject(false);
    }

    private void Start()
    {
        // The Facebook manager is set up once here, so a later tap can log in.
        ThirdParty.Facebook.FBManager.SharedInstance.Init();
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    private void OnLoadGameData()
    {
        bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");
        // The logo fitter gets width over height, e.g. a 400x200 logo gives 2.
        imgLogo.GetComponent<AspectRatioFitter>().aspectRatio = (float)AssetCache.instance.LoadSprite("game_ui_logo").texture.width / AssetCache.instance.LoadSprite("game_ui_logo").texture.height;
        imgLogo.sprite = AssetCache.instance.LoadSprite("game_ui_logo");
        // The panel rests one canvas height below its anchor, e.g. at -1920 for a 1920-high
        // canvas, and the opening move starts from there.
        startingPos = -ChapterScreen.canvas.rect.height;
        transform.localPosition = new Vector2(0f, startingPos);
    }

    private void OnLogoutPlayer()
    {
        EnableDisableObject(false);
    }

    public void SignUpWithWelsanoAccountClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        string inputEmail = inputEmailAddress.text;
        string inputPass = inputPassword.text;
        string name = inputNameOfCharacter.text;

        // Both e-mail and password must be filled; the character name may be empty and is sent as
        // it is.
        if (string.IsNullOrEmpty(inputEmail) || string.IsNullOrEmpty(inputPass))
        {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"),
                LocalizationManager.SharedInstance.GetValueForKey("EMAIL_OR_PASSWORD_CANT_BE_EMPTY"),
                this, true, true);
        }
        else if (inputPass.Length < 4)
        {
            // Passwords under four characters are refused before any request, e.g. "abc" fails and
            // "abcd" goes on.
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"),
                LocalizationManager.SharedInstance.GetValueForKey("PASSWORD_TOO_SHORT"),
                this, true, true);
        }
        else
        {
            // The loading panel stays up until the response arrives and is hidden first in the
            // handler, or when the request fails.
            LoadingPanel.instance.EnableDisableObject(true, true);

            RequestHelper currentRequest = new RequestHelper
            {
                Uri = RestApi.getAPI_welsanoUserLogin(),
                Method = "POST",
                Headers = GameManager.instance.getGameData().buildAuthDict(),
                Body = new LoginResponse.WelsanoSignupInputParams
                {
                    email = inputEmail,
                    password = inputPass,
                    username = name,
                    adId = AdvertisingID.getAdvertisingID()
                }
            };
            RestClient.Post<LoginResponse.RootObject>(currentRequest).Then(response =>
            {
                LoadingPanel.instance.EnableDisableObject(false, false);

                // SetLoggedState decides success from the response; the fields are cleared only
                // then, so a failed sign-up keeps what was typed.
                if (GameManager.instance.getGameData().SetLoggedState(response))
                {
                    MenuScreen.instance.UpdatePlayerInfo(0,0);

                    MyAccountScreen.instance.EnableDisableObject(true);
                    MyAccountScreen.instance.CustomInit();
                    EnableDisableObject(false);


                    inputEmailAddress.text = string.Empty;
                    inputPassword.text = string.Empty;
                    inputNameOfCharacter.text = string.Empty;
                }
                else if (response.errors != null && response.errors.Count > 0)
                {
                    PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), response.errors[0], this, true, true);
                }

            }).Catch(err =>
            {
                LoadingPanel.instance.EnableDisableObject(false, false);
                InfoPanel.instance.ShowExceptionMessage(err);
            });
        }
    }

    public void SignUpWithFacebookClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Subscribed per tap (never twice): the handler unsubscribes after the profile it answers.
        ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded += LoginUserWithFB;
        ThirdParty.Facebook.FBManager.SharedInstance.LoginWithReadPerm();
    }

    public void OpenSignUpWelsanoAccount()
    {
        EnableDisableObject(true);

        // The canvas group starts transparent and is faded to opaque by the value tween below.
        canvasGroup.alpha = 0;

        // The rise begins after 0.12 s and takes 0.5 s; ignoretimescale keeps it moving even when
        // time is scaled or paused.
        iTween.MoveBy(gameObject, iTween.Hash("y", Screen.height, "delay", 0.12f, "easeType", "easeOutQuad", "time", 0.5f, "ignoretimescale", true));

        // iTween sends the updates and the final value to ChangeMotionBlur and OnCompleteBlur by
        // name, so both private methods are in use despite having no direct callers; the
        // completion call sets the alpha to exactly 1.
        iTween.ValueTo(gameObject, iTween.Hash(
                  "from", 0,
                  "to", 1f,
                  "delay", 0.2f,
                  "time", 0.3f,
                  "onupdate", "ChangeMotionBlur",
                  "onupdatetarget", gameObject,
                  "oncomplete", "OnCompleteBlur",
                  "oncompleteparams", 1
                  ));
    }

    public void CloseClickEvent()
    {
        // The account screen is shown at once, while this panel sinks and fades out.
        MyAccountScreen.instance.EnableDisableObject(true);
        iTween.MoveBy(gameObject, iTween.Hash("y", -Screen.height, "easeType", "easeInQuad", "time", 0.5f, "ignoretimescale", true));

        iTween.ValueTo(gameObject, iTween.Hash(
                  "from", 1,
                  "to", 0f,
                  "time", 0.25f,
                  "onupdate", "ChangeMotionBlur",
                  "onupdatetarget", gameObject,
                  "oncomplete", "OnCompleteBlur",
                  "oncompleteparams", 0
                  ));
        // 0.75 s covers the 0.5 s move and the 0.25 s fade, after which the panel is reset and
        // hidden.
        Invoke("WaitAndDisable", 0.75f);
    }

    public void WaitAndDisable()
    {
        // Putting the panel back at its starting spot lets the next opening rise the same
        // distance.
        transform.localPosition = new Vector2(0f, startingPos);
        EnableDisableObject(false);
    }

    private void ChangeMotionBlur(float newValue)
    {
        canvasGroup.alpha = newValue;
    }

    private void OnCompleteBlur(int value)
    {
        // The int from oncompleteparams lands here as the exact end alpha, 0 or 1.
        canvasGroup.alpha = value;
    }

    private void LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername)
    {
        // Unsubscribing first means one loaded profile leads to one registration request, and the
        // next tap subscribes again.
        ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        LoadingPanel.instance.EnableDisableObject(true, false);
        RequestHelper currentRequest = new RequestHelper
        {
            Uri = RestApi.getAPI_FbRegisterUser(),
            Method = "POST",
            Headers = GameManager.instance.getGameData().buildAuthDict(),

            Body = new LoginResponse.FBInputParams
            {
                facebook_id = fbID,
                email = fbEmail,
                adId = AdvertisingID.getAdvertisingID(),
                username=fbUsername,
                accessToken= accToken
            }

        };
        RestClient.Post<LoginResponse.RootObject>(currentRequest).Then(response =>
        {
            LoadingPanel.instance.EnableDisableObject(false, false);
            if (GameManager.instance.getGameData().SetLoggedState(response))
            {
                // Unlike e-mail sign-up, this passes the session's energy values and switches to
                // the chapters state.
                MenuScreen.instance.UpdatePlayerInfo(response.session.avatar.energy_daily, response.session.avatar.energy_premium);

                // The panel is hidden after the state switch, and the popup's callback ignores
                // which button was pressed.
                GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
                EnableDisableObject(false);
                PopupScreen.instance.DisplayPopupClickEvent(string.Empty, "Account registered successfully!!!", (buttonID) =>
                {
                });
              
            }
            else
            {
                InfoPanel.instance.ShowErrorMessage("SHOW THE ERROR MESSAGE TO USER!!!");
            }
        }).Catch(err =>
        {
            LoadingPanel.instance.EnableDisableObject(false, false);
            InfoPanel.instance.ShowExceptionMessage(err);
        });
    }

    private void Update()
    {
        // Escape skips the closing animation: it shows the support screen, snaps the panel back to
        // its starting spot and hides it.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SupportScreen.instance.EnableDisableObject(true);
            transform.localPosition = new Vector2(0f, startingPos);
            EnableDisableObject(false);
        }
    }
}
