/*
 * Shows the FAQ support screen. On ActionEvents.OnLoadGameData it sets the sprites and the
 * off-screen position, then fetches the FAQ list and spawns one "FAQ" object per item under
 * faqParent. Spawned objects are tracked so ResetData can destroy them before a reload or on
 * logout. Opening and closing use the same slide and fade tweens as SupportSubScreen, and closing
 * also asks PromoteGame to display its data.
 */
using Assets.Scripts.Api;
using Proyecto26;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SupportScreen : MonoBehaviour
{
    public static SupportScreen instance;
    float startingPos;
    public Image bg;

    public Image imgLogo;
    public AspectRatioFitter logoRatio;

    /// <summary>
    /// Items from the last successful FAQ response; the response list replaces it whole.
    /// </summary>
    List<GetContactFAQ.Item> faqList = new List<GetContactFAQ.Item>();
    public Transform faqParent;
    /// <summary>
    /// Every object created by SpawnFAQQuestions, kept so ResetData can destroy them.
    /// </summary>
    List<GameObject> spawnObjects = new List<GameObject>();
    public CanvasGroup canvasGroup;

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
        bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");
        logoRatio.aspectRatio = AssetCache.instance.LoadSprite("game_ui_logo").texture.width * 1f / AssetCache.instance.LoadSprite("game_ui_logo").texture.height;
        imgLogo.sprite = AssetCache.instance.LoadSprite("game_ui_logo");

        // Parks the panel one canvas height below its anchor; OpenSupportScreen tweens it up by
        // Screen.height.
        startingPos = -ChapterScreen.canvas.rect.height;
        transform.localPosition = new Vector2(0, startingPos);
        LoadFAQQuestions();
    }

    /// <summary>
    /// Destroys the spawned objects before clearing the lists, because clearing first would lose
    /// the references.
    /// </summary>
    void ResetData()
    {
        for (int i = 0; i < spawnObjects.Count; i++)
            Spawner.Destroy(spawnObjects[i]);
        spawnObjects.Clear();
        faqList.Clear();
    }

    void OnLogoutPlayer()
    {
        ResetData();
        EnableDisableObject(false);
    }

    /// <summary>
    /// Clears the old entries before the request so a reload never duplicates items; if the
    /// response has errors or the request throws, the list stays empty.
    /// </summary>
    public void LoadFAQQuestions()
    {
        ResetData();
        var request = new RequestHelper
        {
            Uri = RestApi.getAPI_GetFaqList(),
            Method = "GET"
        };

        RestClient.Get<GetContactFAQ.RootObject>(request)
                .Then(response =>
                {
                    if (GameManager.instance.Response_HasErrors(response))
                        GameManager.instance.Response_ShowErrors("getAPI_GetFaqList", response, true);
                    else
                    {
                        faqList = response.payload.items;
                        SpawnFAQQuestions();
                    }
                })
                .Catch(err => InfoPanel.instance.ShowExceptionMessage(err));
    }

    void SpawnFAQQuestions()
    {
        for (int i = 0; i < faqList.Count; i++)
        {
            // Each item is spawned, filled with its data, then parented. Local position and scale
            // are reset after SetParent so the entry is placed by its parent rather than keeping
            // its spawn values.
            GameObject spawnedObject = Spawner.Spawn("FAQ");
            var support = spawnedObject.GetComponent<DisplayFAQQuestion>();
            support.DisplayFAQData(faqList[i]);
            spawnedObject.transform.SetParent(faqParent);
            spawnedObject.transform.localPosition = new Vector3(0f, 0f, 0f);
            spawnedObject.transform.localScale = new Vector3(1f, 1f, 1f);
            spawnObjects.Add(spawnedObject);
        }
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
    /// Plays the click sound and hides this screen, whatever the index is.
    /// </summary>
    public void SupportSelectionClickEvent(int index)
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        EnableDisableObject(false);
    }

    public void OpenSupportScreen()
    {
        EnableDisableObject(true);
        canvasGroup.alpha = 0;
        // Moves up after 0.12 s while alpha fades from 0 to 1 starting at 0.2 s; OnCompleteBlur
        // fixes the final value at 1.
        iTween.MoveBy(gameObject, iTween.Hash("y", Screen.height, "delay", 0.12f, "easeType", "easeOutQuad", "time", 0.5f, "ignoretimescale", true));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1f, "delay", 0.2f,
                                                "time", 0.3f, "onupdate", "ChangeMotionBlur",
                                                "onupdatetarget", gameObject, "oncomplete", "OnCompleteBlur", "oncompleteparams", 1));
    }

    public void CloseClickEvent()
    {
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
        AudioManager.SharedInstance.PlayButtonClickedSound();
        iTween.MoveBy(gameObject, iTween.Hash("y", -Screen.height, "easeType", "easeInQuad", "time", 0.5f, "ignoretimescale", true));
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0.0f,
                                               "time", 0.25f, "onupdate", "ChangeMotionBlur",
                                               "onupdatetarget", gameObject, "oncomplete", "OnCompleteBlur", "oncompleteparams", 0));

        // WaitAndDisable fires after the 0.5 s move, resetting the position and deactivating the
        // screen; the promote display is requested right away, not after that delay.
        Invoke("WaitAndDisable", 0.75f);
        PromoteGame.instance.DisplayPromoteData();
    }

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

    private void Update()
    {
        // Runs only while the screen is active, so Escape only closes the screen when it is open.
        if (Input.GetKeyDown(KeyCode.Escape))
            CloseClickEvent();
    }
}
