/*
 * Runs the in-game options panel, which slides down from an off-screen offset and holds music and
 * sound-effect toggles plus an exit back to the game menu. Every call to EnableDisableObject snaps
 * the panel back to hiddenPosition, so OpenSettingsScreen always animates from there with DOTween.
 * Closing tweens it back up and deactivates it after a delay. Escape closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameOptionsScreen : MonoBehaviour
{
    public static GameOptionsScreen instance;

    [SerializeField]
    private RectTransform rectTransform;

    public Toggle musicToggle;
    public Toggle backgroundEffectToggle;

    public CanvasGroup canvasGroup;

    /// <summary>
    /// Anchored offset 500 units up, used as the hidden start and end point of each slide.
    /// </summary>
    private Vector2 hiddenPosition = new Vector2(0f, 500f);

    #region Defaults

    private void Awake()
    {
        instance = this;

        ActionEvents.OnLoadGameData += OnLoadGameData;

        EnableDisableObject(false);
    }
    #endregion

    #region Predefined Methods

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);

        // When shown, the toggles are synced from AudioManager's stored settings so they match the
        // current state.
        if(value)
        {
            musicToggle.isOn = AudioManager.SharedInstance.IsMusicEnabled();
            backgroundEffectToggle.isOn = AudioManager.SharedInstance.IsSfxEnabled();
        }

        // Runs on both show and hide, so the panel always starts from the hidden offset.
        rectTransform.anchoredPosition = hiddenPosition;
    }

    private void OnLoadGameData()
    {

    }

    #endregion

    #region Custom Methods

    public void EnableMusicClickEvent()
    {
        // The setting is flipped before the click sound plays.
        AudioManager.SharedInstance.ToggleMusicSettings();
        AudioManager.SharedInstance.PlayButtonClickedSound(null);
    }

    public void EnableBackgroundClickEvent()
    {
        AudioManager.SharedInstance.ToggleSfxSettings();
        AudioManager.SharedInstance.PlayButtonClickedSound(null);
    }

    public void ExitTheGameClickEvent()
    {
        // Switches to the menu state first, then hides this panel and restarts background music.
        GameManager.instance.SwitchTo((int)MiniGameSceneState.GAME_MENU_SCREEN_STATE, 0, string.Empty, string.Empty);

        PromoteGame.instance.DisplayPromoteData();

        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);

        AudioManager.SharedInstance.PlayBackgroundMusic(true, 0f, null);
    }

    public void ReportClickEvent()
    {
    }

    public void PreviuslyClickEvent()
    {

    }

    public void EnableEffectsClickEvent()
    {

    }

    public void OpenSettingsScreen()
    {
        EnableDisableObject(true);

        rectTransform.DOAnchorPosY(0, 0.3f).SetEase(Ease.OutQuad);
    }

    public void WaitAndDisable()
    {
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
    }

    void ChangeMotionBlur(float newValue)
    {
        canvasGroup.alpha = newValue;
    }

    void OnCompleteBlur(int value)
    {
        canvasGroup.alpha = value;
        // A final alpha of 0 also hides the panel.
        if (value == 0)
        {
            EnableDisableObject(false);
        }
    }

    public void CloseTheScreenClickEvent()
    {
        GamePlayScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);

        rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);

        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        // 0.45 seconds lets the 0.3 second slide finish before WaitAndDisable deactivates the
        // panel.
        Invoke("WaitAndDisable", 0.45f);
    }

    private void Update()
    {
        // Escape runs the same close path as the close button.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            CloseTheScreenClickEvent();
        }
    }
    #endregion
}
