/*
 * Settings panel that slides down from a hidden spot 1000 units above its anchor to open, and back
 * up to close, deactivating itself once the slide is done. Its toggles mirror the audio manager's
 * music and effects settings, and its buttons hand off to the account or support screens or log
 * the player out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SettingsScreen : MonoBehaviour
{
    public static SettingsScreen instance;

    [SerializeField]
    private RectTransform rectTransform;

    public Toggle musicToggle;
    public Toggle backgroundEffectToggle;
    private RectTransform canvas;

    public CanvasGroup canvasGroup;

    /// <summary>
    /// Only y is used: the panel rests here while closed and slides to y 0 when open.
    /// </summary>
    private Vector2 hiddenPosition = new Vector2(0f,1000f);

    private void Awake()
    {
        instance = this;
        // Both handlers are subscribed in Awake, so they fire even while the panel is inactive.
        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
        ActionEvents.OnLoadGameData += OnLoadGameData;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    public void EnableDisableObjectWithAnimation(bool value)
    {
        if (value)
        {
            OpenSettingsScreen();
        }
        else
        {
            rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.InQuad);
            // The 0.45 s delay outlasts the 0.3 s slide, so the panel is deactivated only after it
            // has left view. Invoke finds WaitAndDisable by name, so renaming that method breaks
            // this.
            Invoke("WaitAndDisable", 0.45f);
        }

    }

    private void OnLogoutPlayer()
    {
        EnableDisableObject(false);
    }

    private void OnLoadGameData()
    {
        musicToggle.isOn = AudioManager.SharedInstance.IsMusicEnabled();
        backgroundEffectToggle.isOn = AudioManager.SharedInstance.IsSfxEnabled();
        // Each load returns the panel to its hidden spot, so the next opening slides in from
        // there.
        rectTransform.anchoredPosition = hiddenPosition;
    }

    public void SettingsScreenClickEvent()
    {
        // The chapter screen's method runs by name 0.15 s later, while this panel is still sliding
        // out.
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);

        AudioManager.SharedInstance.PlayButtonClickedSound();
        rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);
        Invoke("WaitAndDisable", 0.45f);
    }

    public void MyAccountClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        MyAccountScreen.instance.OpenMyAccountScreen();
        MyAccountScreen.instance.CustomInit();
        SupportScreen.instance.EnableDisableObject(false);
        SupportSubScreen.instance.EnableDisableObject(false);
        EnableDisableObjectWithAnimation(false);
    }

    public void SupportClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SupportScreen.instance.OpenSupportScreen();
        EnableDisableObjectWithAnimation(false);
    }

    public void LogoutClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Order: clear the stored user, sign out of Facebook, broadcast logout so subscribed
        // screens hide, then switch to the splash state.
        GameManager.instance.getGameData().ResetPersistentUser(true);
        ThirdParty.Facebook.FBManager.SharedInstance.LogoutUser();
        ActionEvents.LogoutPlayer();
        GameManager.instance.SwitchTo(GameManager.GAMESTATE_SPLASH);
    }

    public void EnableMusicClickEvent()
    {
        AudioManager.SharedInstance.ToggleMusicSettings();

        AudioManager.SharedInstance.PlayButtonClickedSound();
    }

    public void EnableBackgroundClickEvent()
    {
        AudioManager.SharedInstance.ToggleSfxSettings();

        AudioManager.SharedInstance.PlayButtonClickedSound();
    }

    public void OpenSettingsScreen()
    {
        EnableDisableObject(true);
        rectTransform.DOAnchorPosY(0f, 0.3f).SetEase(Ease.InQuad);
    }

    public void WaitAndDisable()
    {
        // Snapping back to the hidden spot keeps the panel in place for the next opening, even if
        // the slide was cut short.
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
    }

    private void ChangeMotionBlur(float newValue)
    {
        canvasGroup.alpha = newValue;
    }

    private void OnCompleteBlur(int value)
    {
        canvasGroup.alpha = value;
    }

    private void Update()
    {
        // Update runs only while the panel is active, so Escape closes it only when it is open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SettingsScreenClickEvent();
        }
    }
}
