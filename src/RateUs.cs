/*
 * Rate-the-app dialog kept as one persistent instance across scene loads; a stored flag stops it
 * from reappearing once the player rates or cancels, while "later" only closes it. Its texts put
 * the app name into localized templates.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Api;

public class RateUs : MonoBehaviour
{
    public static RateUs SharedInstance
    {
        get
        {
            return _instance;
        }
    }

    private static RateUs _instance;

    private const string IS_RATED_PLAYER_PREFS_KEY = "is_rated";
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text descriptionText;

    private void Awake()
    {
        // The first instance survives scene loads; any later copy is destroyed, so SharedInstance
        // keeps pointing at one dialog.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
            EnableDisableObject(false);
        }
        else
            DestroyImmediate(gameObject);
    }

    private void Start()
    {
        titleText.text = LocalizationManager.SharedInstance.GetValueForKey("APP_RATE_TITLE").Replace("{{ name }}", GameManager.instance.getGameData().GetBigConfig().payload.game.appname);
        descriptionText.text = LocalizationManager.SharedInstance.GetValueForKey("APP_RATE_MESSAGE").Replace("{{ name }}", GameManager.instance.getGameData().GetBigConfig().payload.game.appname);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
        if (value)
        {
            // The first child pops from zero to full scale in 0.15 s each time the dialog is
            // shown.
            transform.GetChild(0).localScale = Vector3.zero;
            iTween.ScaleTo(transform.GetChild(0).gameObject, iTween.Hash("scale", Vector3.one, "time", 0.15f, "easetype", iTween.EaseType.linear));
        }
    }

    public void ShowRateUs(bool showForced = false)
    {
        // A stored 0, or no entry at all, means not yet rated; showForced bypasses the flag.
        if (PlayerPrefs.GetInt(IS_RATED_PLAYER_PREFS_KEY, 0) == 0 || showForced)
        {
            EnableDisableObject(true);
        }
    }

    public void OnRateClickEvent()
    {
        string url = Utils.GetStoreLink();
        Application.OpenURL(url);
        EnableDisableObject(false);
        PlayerPrefs.SetInt(IS_RATED_PLAYER_PREFS_KEY, 1);
    }

    public void OnLaterClickEvent()
    {
        EnableDisableObject(false);
    }

    public void OnCancelClickEvent()
    {
        EnableDisableObject(false);
        // Cancelling sets the same flag as rating, so after either one the dialog only comes back
        // when forced.
        PlayerPrefs.SetInt(IS_RATED_PLAYER_PREFS_KEY, 1);
    }
}
