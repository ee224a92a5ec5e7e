/*
 * Drives the support sub-screen, where a player enters an email and a message and posts them
 * either as a contact request or as a report. EnableSubScreen prepares the form and picks which
 * FAQSubScreen panel is visible. It also stores the method string that decides which endpoint a
 * later submit uses. PostQueryToServerClickEvent validates the fields and sends a PostMessage body
 * through the REST client. OnLoadGameData sets the sprites and the off-screen start position, and
 * it has to run before the slide-in tweens start from the right place. Closing slides the panel
 * down and fades it out, then after a fixed delay resets its position and deactivates it.
 */
using Assets.Scripts.Api;
using Spine.Unity.Examples;
using Proyecto26;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ModelsPostMassage
{
    /// <summary>
    /// Request body serialized with JsonUtility. Fields a caller leaves unset keep their defaults
    /// (null strings, zero ids), and the contact and report paths each fill a different category
    /// id.
    /// </summary>
    [System.Serializable]
    public class PostMessage
    {
        public string email;
        public string message;
        public string username;
        public int contact_category_id;
        public int report_category_id;
        public string clientVersion;
        public string platform;
        public string device;
        /// <summary>
        /// Returns the object as indented JSON.
        /// </summary>
        public override string ToString()
        {
            return JsonUtility.ToJson(this, true);
        }
    }
}

public class SupportSubScreen : MonoBehaviour
{
    /// <summary>
    /// Last instance whose Awake ran; other screens reach this one through it.
    /// </summary>
    public static SupportSubScreen instance;
    /// <summary>
    /// Off-screen local Y (minus the canvas height) that the panel returns to after closing; it
    /// stays 0 until OnLoadGameData runs.
    /// </summary>
    float startingPos;
    public Image bg;
    public Image imgLogo;
    public AspectRatioFitter logoRatio;

    /// <summary>
    /// Panels addressed by the index argument of EnableSubScreen; only the most recently opened one
    /// is left active.
    /// </summary>
    public FAQSubScreen[] subScreens;
    /// <summary>
    /// Set by EnableSubScreen: "ContactSend" sends a submit to the contact endpoint, while any
    /// other value, including the default empty string, sends it to the report endpoint.
    /// </summary>
    string method;
    /// <summary>
    /// Index of the panel currently shown. It is -1 before any panel was opened, so the first call
    /// has nothing to hide.
    /// </summary>
    private int lastIndex = -1;
    public CanvasGroup canvasGroup;

    public InputField inputFieldEmail;
    public InputField inputFieldMessage;
    [SerializeField]
    private Text errorMessage;
    public Text txtCounter;

    /// <summary>
    /// Subscribes to the load and logout events and deactivates the object at once, so Update and
    /// its Escape shortcut do not run until the screen is opened.
    /// </summary>
    private void Awake()
    {
        instance = this;
        ActionEvents.OnLoadGameData += OnLoadGameData;
        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    void OnLoadGameData()
    {
        // Sprites are read by the keys that SplashScreen.LoadGame queued in the asset cache, so
        // this handler relies on that download having finished.
        bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");
        // Multiplying by 1f forces float division: a 512 by 256 logo gives 2, while integer
        // division would turn a 256 by 512 logo into 0.
        logoRatio.aspectRatio = AssetCache.instance.LoadSprite("game_ui_logo").texture.width * 1f / AssetCache.instance.LoadSprite("game_ui_logo").texture.height;
        imgLogo.sprite = AssetCache.instance.LoadSprite("game_ui_logo");

        // Parks the panel one canvas height below its anchor; OpenSubSupportScreen then tweens it
        // up.
        startingPos = -ChapterScreen.canvas.rect.height;
        transform.localPosition = new Vector2(0, startingPos);
    }

    void OnLogoutPlayer()
    {
        EnableDisableObject(false);
    }

    public void MenuButtonClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        MenuScreen.instance.EnableDisableObject(true);
    }

    public void SettingsButtonClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SettingsScreen.instance.EnableDisableObject(true);
    }

    /// <summary>
    /// Clears the form and refreshes the counter before showing it, so text from an earlier request
    /// does not carry over. The previous panel is hidden before the new one is filled and shown,
    /// and lastIndex is updated last. An index outside subScreens throws.
    /// </summary>
    public void EnableSubScreen(int index, string title, string description, string method = "")
    {
        inputFieldEmail.text = string.Empty;
        inputFieldMessage.text = string.Empty;
        errorMessage.text = string.Empty;
        UpdateCharacterData(inputFieldMessage);
        EnableDisableObject(true);
        this.method = method;
        if(lastIndex != -1)
            subScreens[lastIndex].gameObject.SetActive(false);
        subScreens[index].txtTitle.text = title;
        subScreens[index].txtDescription.text = description;
        subScreens[index].gameObject.SetActive(true);
        lastIndex = index;
    }

    public void OpenSubSupportScreen()
    {
        EnableDisableObject(true);
        canvasGroup.alpha = 0;
        // Moves up by Screen.height after a 0.12 s delay, ignoring time scale so the tween also
        // runs while the game is paused; the fade starts slightly later, at 0.2 s.
        iTween.MoveBy(gameObject, iTween.Hash("y", Screen.height, "delay", 0.12f, "easeType", "easeOutQuad", "time", 0.5f, "ignoretimescale", true));
        // ValueTo passes alpha from 0 to 1 to ChangeMotionBlur each frame, then hands the
        // oncompleteparams value 1 to OnCompleteBlur so the final alpha is exactly 1.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1f, "delay", 0.2f,
                                               "time", 0.3f, "onupdate", "ChangeMotionBlur",
                                               "onupdatetarget", gameObject, "oncomplete", "OnCompleteBlur", "oncompleteparams", 1));
    }

    public void CloseClickEvent()
    {
        // Asks the chapter screen to update after 0.15 s, while this panel is still sliding out.
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
        AudioManager.SharedInstance.PlayButtonClickedSound();
        iTween.MoveBy(gameObject, iTween.Hash("y", -Screen.height, "easeType", "easeInQuad", "time", 0.5f, "ignoretimescale", true));
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0.0f,
                                               "time", 0.25f, "onupdate", "ChangeMotionBlur",
                                               "onupdatetarget", gameObject, "oncomplete", "OnCompleteBlur", "oncompleteparams", 0));

        // 0.75 s is longer than the 0.5 s move, so WaitAndDisable runs after the tween ends, snaps
        // the panel back to startingPos and deactivates it.
        Invoke("WaitAndDisable", 0.75f);
    }

    /// <summary>
    /// Setting the absolute position cancels any drift left by the relative MoveBy, so the next
    /// open starts again from startingPos.
    /// </summary>
    public void WaitAndDisable()
    {
        transform.localPosition = new Vector2(0, startingPos);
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

    /// <summary>
    /// Shows the FAQ SupportScreen first, then slides and fades this panel out as CloseClickEvent
    /// does, but without the chapter-screen update.
    /// </summary>
    public void GoToSuportScreenClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SupportScreen.instance.EnableDisableObject(true);
        iTween.MoveBy(gameObject, iTween.Hash("y", -Screen.height, "easeType", "easeInQuad", "time", 0.5f, "ignoretimescale", true));
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0.0f,
                                               "time", 0.25f, "onupdate", "ChangeMotionBlur",
                                               "onupdatetarget", gameObject, "oncomplete", "OnCompleteBlur", "oncompleteparams", 0));

        Invoke("WaitAndDisable", 0.75f);
    }

    /// <summary>
    /// Checks run in order: empty email, email format, message length. The first failure writes its
    /// localized text into errorMessage and nothing is sent. The message must be longer than 80
    /// characters, so 80 is rejected and 81 is accepted.
    /// </summary>
    public void PostQueryToServerClickEvent()
    {
        if (inputFieldEmail.text != string.Empty)
        {
            if (isValidEmail(inputFieldEmail.text))
            {
                if (inputFieldMessage.text.Length > 80)
                {
                    if (method == "ContactSend")
                    {
                        // Shows the loading panel before the request; the success and exception
                        // handlers below hide it again.
                        LoadingPanel.instance.EnableDisableObject(true, false);
                        // A contact request sends contact_category_id 1 together with the client
                        // version, platform and device model, and report_category_id stays 0.
                        var request = new RequestHelper
                        {
                            Uri = RestApi.postAPI_PostContactDetails(),
                            Method = "POST",
                            Body = new ModelsPostMassage.PostMessage()
                            {
                                email = inputFieldEmail.text,
                                message = inputFieldMessage.text,
                                contact_category_id = 1,
                                clientVersion = Application.version,
                                platform = RestApi.getPlatform(),
                                device = SystemInfo.deviceModel
                            },
                            Headers = GameManager.instance.getGameData().buildAuthDict()
                        };

                        // If the response reports a logged-out session, nothing further happens
                        // here. Server errors go to Response_ShowErrors; otherwise the energy
                        // values from the session are pushed to the menu and the server message is
                        // shown in a popup, with this screen passed along.
                        RestClient.Post<PostContact.RootObject>(request)
                                .Then(response =>
                                {
                                    if (!GameManager.instance.Response_IsLoggedOut(response))
                                    {
                                        if (GameManager.instance.Response_HasErrors(response))
                                            GameManager.instance.Response_ShowErrors("postAPI_PostContactDetails", response, true);
                                        else
                                        {
                                            MenuScreen.instance.UpdatePlayerInfo(response.session.avatar.energy_daily, response.session.avatar.energy_premium);
                                            LoadingPanel.instance.EnableDisableObject(false, false);
                                            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("SUPPORT_TITLE"), response.payload.message,this);
                                            Debug.Log(response.payload.message);
                                        }
                                    }
                                }).Catch(err =>
                                {
                                    LoadingPanel.instance.EnableDisableObject(false, false);
                                    InfoPanel.instance.ShowExceptionMessage(err);
                                });
                    }
                    else
                    {
                        LoadingPanel.instance.EnableDisableObject(true, false);
                        // The report body carries only the email, the message and
                        // report_category_id 1; clientVersion, platform and device stay null.
                        var request = new RequestHelper
                        {
                            Uri = RestApi.postAPI_PostReportDetails(),
                            Method = "POST",
                            Body = new ModelsPostMassage.PostMessage()
                            {
                                email = inputFieldEmail.text,
                                message = inputFieldMessage.text,
                                report_category_id = 1
                            },
                            Headers = GameManager.instance.getGameData().buildAuthDict()
                        };

                        // Handles the response as the contact branch does, except that the energy
                        // values are not updated.
                        RestClient.Post<PostContact.RootObject>(request)
                                .Then(response =>
                                {
                                    if (!GameManager.instance.Response_IsLoggedOut(response))
                                    {
                                        if (GameManager.instance.Response_HasErrors(response))
                                            GameManager.instance.Response_ShowErrors("postAPI_PostReportDetails", response, true);
                                        else
                                        {
                                            LoadingPanel.instance.EnableDisableObject(false, false);
                                            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("SUPPORT_TITLE"), response.payload.message,this);
                                            Debug.Log(response.payload.message);
                                        }
                                    }
                                }).Catch(err =>
                                {
                                    LoadingPanel.instance.EnableDisableObject(false, false);
                                    InfoPanel.instance.ShowExceptionMessage(err);
                                });
                    }
                }
                else
                {
                    errorMessage.text = LocalizationManager.SharedInstance.GetValueForKey("SUPPORT_MESSAGE_MIN_LENGTH");
                }
            }
            else
            {
                errorMessage.text = LocalizationManager.SharedInstance.GetValueForKey("ENTER_VALID_EMAIL");
            }
        }
        else
        {
            errorMessage.text = LocalizationManager.SharedInstance.GetValueForKey("EMAIL_CANT_BE_EMPTY");
        }
    }

    /// <summary>
    /// Empties the three text fields; this screen is the object handed to PopupScreen after a
    /// successful post.
    /// </summary>
    public void PopupCallback()
    {
        inputFieldEmail.text = string.Empty;
        inputFieldMessage.text = string.Empty;
        errorMessage.text = string.Empty;
    }

    /// <summary>
    /// Fills txtCounter from the localized MIN_CHARS_REQUIRED text. It replaces "{{ minChars }}"
    /// with 80 and "{{ rest }}" with the remaining count clamped at 0, so 50 typed characters give
    /// 30 and 95 give 0.
    /// </summary>
    public void UpdateCharacterData(InputField inputField)
    {
        var charLength = 80 - inputField.text.Length;
        charLength = charLength < 0 ? 0 : charLength;

        string description = LocalizationManager.SharedInstance.GetValueForKey("MIN_CHARS_REQUIRED");
        description = description.Replace("{{ minChars }}", "80");
        description = description.Replace("{{ rest }}", charLength.ToString());
        txtCounter.text = description;
    }

    /// <summary>
    /// Builds a new Regex on every call. It accepts letters, digits, underscore, hyphen and dot
    /// before the @, then either a bracketed three-part numeric prefix or dot-ended labels, and
    /// ends with 2 to 4 letters or 1 to 3 digits plus an optional closing bracket.
    /// </summary>
    public static bool isValidEmail(string inputEmail)
    {
        string strRegex = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
              @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
              @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";
        System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(strRegex);
        if (re.IsMatch(inputEmail))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Runs only while the object is active, so Escape only closes a panel that is open; each press
    /// restarts the close tweens.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            CloseClickEvent();
    }
}

/// <summary>
/// Serialized group of a title text, a description text and the root object that EnableSubScreen
/// turns on and off.
/// </summary>
[System.Serializable]
public class FAQSubScreen
{
    public Text txtTitle;
    public Text txtDescription;
    public GameObject gameObject;
}
