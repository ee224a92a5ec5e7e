/*
 * Runs a side menu panel that slides horizontally between x = -900 and x = 0 and routes its
 * buttons to other screens. The panel subscribes to the game-data load and logout events in Awake
 * and starts hidden. On load it applies the background and logo sprites and parks itself at the
 * hidden position. OpenMenuScreen slides it in. Each button handler either animates the panel back
 * out or snaps it to the hidden position and deactivates it, then hands off to another screen's
 * singleton.
 */
using DG.Tweening;
using Proyecto26;
using ThirdParty.Analytics;
using ThirdParty.Facebook;
using ThirdParty.Mediation;
using UnityEngine;
using UnityEngine.UI;

public class MenuScreen : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; other screens reach the menu through it, for example to refresh the energy
    /// display.
    /// </summary>
    public static MenuScreen instance;

    [SerializeField] RectTransform rectTransform;
    public AspectRatioFitter bgRatio, logoRatio;
    public Image bg;
    public Image logo;
    public Image imgEnergyFillBar, imgEnergyPremiumFillBar;
    public Text txtEnergy, txtEnergyPremium;
    /// <summary>
    /// Static and set outside this class; UpdatePlayerInfo divides by maxDaily.
    /// </summary>
    public static int maxDaily, startEnergy;
    public GameObject memoriesPanel;
    [HideInInspector]
    public bool isMemoriesEnable;
    public CanvasGroup canvasGroup;

    private Vector2 hiddenPosition = new Vector2(-900f, 0);

    void Awake()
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

    void OnLogoutPlayer()
    {
        EnableDisableObject(false);
    }

    void OnLoadGameData()
    {
        EnableDisableObject(true);
        bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");
        // The float cast keeps the fraction: a 1080 by 1920 texture gives 0.5625 instead of the
        // integer 0.
        bgRatio.aspectRatio = bg.sprite.texture.width / (float)bg.sprite.texture.height;

        logo.sprite = AssetCache.instance.LoadSprite("game_ui_logo");
        logoRatio.aspectRatio = logo.sprite.texture.width / (float)logo.sprite.texture.height;

        memoriesPanel.SetActive(isMemoriesEnable);

        // Left at the hidden position so that OpenMenuScreen always slides in from x = -900.
        rectTransform.anchoredPosition = hiddenPosition;

        EnableDisableObject(false);
    }

    /// <summary>
    /// Example: energyDaily 15 with maxDaily 30 shows "15/30" and fills the bar to 0.5, and
    /// energyPremium 1500 fills its bar to 1500 / 3000 = 0.5.
    /// </summary>
    public void UpdatePlayerInfo(int energyDaily, int energyPremium)
    {
        txtEnergy.text = $"{energyDaily}/{maxDaily}";
        txtEnergyPremium.text = $"{energyPremium}";
        imgEnergyFillBar.fillAmount = (float)energyDaily / maxDaily;
        imgEnergyPremiumFillBar.fillAmount = (float)energyPremium / 3000;
    }

    public void OpenMenuScreen()
    {
        EnableDisableObject(true);
        rectTransform.DOAnchorPosX(0, 0.4f).SetEase(Ease.OutQuad);
    }

    public void MenuScreenClickEvent()
    {
        // Invoke works by method name, so the chapter screen's UpdateOpenChildObject runs 0.15 s
        // later, while the menu is still sliding out.
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);

        AudioManager.SharedInstance.PlayButtonClickedSound();
        rectTransform.DOAnchorPosX(hiddenPosition.x, 0.2f).SetEase(Ease.InQuad);
        // The 0.25 s delay outlasts the 0.2 s slide, so the panel is deactivated only after the
        // tween has moved it off-screen.
        Invoke("WaitAndDisable", 0.25f);
    }

    public void WaitAndDisable()
    {
        EnableDisableObject(false);
        rectTransform.anchoredPosition = hiddenPosition;
    }

    void ChangeMotionBlur(float newValue)
    {
        canvasGroup.alpha = newValue;
    }

    void OnCompleteBlur(int value)
    {
        canvasGroup.alpha = value;
    }

    public void ChaptersClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
    }

    public void BankClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        InAppPurchaseScreen.instance.OpenBankScreen();

        // Unlike MenuScreenClickEvent, this handoff snaps the panel to the hidden position with no
        // tween and deactivates it at once.
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);

        AnalyticsManager.SharedInstance.TrackContentEvent("bank", string.Empty);
    }

    public void FreeApClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        FreeApScreen.instance.LoadDailyReward();
        FreeApScreen.instance.LoadRandomChest();
        FreeApScreen.instance.OpenFreeAppScreen();

        rectTransform.anchoredPosition = hiddenPosition;

        EnableDisableObject(false);

        ChapterScreen.instance.chestAnimation.SetActive(false);

        MediationManager.SharedInstance.ShowInterstitial();
        AnalyticsManager.SharedInstance.TrackContentEvent("show_ad", "At Free PA Screen (Interstitial)");
    }

    public void OurGamesClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        OurGamesScreen.instance.OpenOurScreen();

        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
    }

    public void MemoriesClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        PicturePageScreen.instance.OpenPictureScreen();

        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
    }

    /// <summary>
    /// Update runs only while the panel is active, so Escape closes the menu only when it is
    /// showing.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MenuScreenClickEvent();
        }
    }
}
