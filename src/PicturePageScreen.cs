/*
 * Shows a page of pictures fetched from the server, one spawned row per item under a parent
 * transform. Opening sends the request first, then activates the screen, slides it up by
 * Screen.height and fades its alpha from 0 to 1; the loading panel covers the wait. Closing clears
 * the rows at once, animates the screen down and fades it out. After 0.75 s the screen is parked
 * one canvas height below and deactivated.
 */
using Assets.Scripts.Api;
using Proyecto26;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PicturePageScreen : MonoBehaviour
{
    public static PicturePageScreen instance;
    private float startingPos;
    public Transform pictureDataParent;
    public CanvasGroup canvasGroup;
    public Image imageView;

    private List<PicturePageResponse.Items> pictureDataList = new List<PicturePageResponse.Items>();
    private List<GameObject> spawnObjects = new List<GameObject>();

    void Awake()
    {
        instance = this;
        ActionEvents.OnLoadGameData += OnLoadGameData;

        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    void OnLoadGameData()
    {
        startingPos = -ChapterScreen.canvas.rect.height;
        // Vector2.up * startingPos gives (0, startingPos), the parked spot below the canvas.
        transform.localPosition = Vector2.up * startingPos;

        // Deactivated after parking, so the screen stays hidden until OpenPictureScreen.
        EnableDisableObject(false);
    }

    void LoadPictureData()
    {
        LoadingPanel.instance.EnableDisableObject(true);
        RequestHelper options = new RequestHelper
        {
            Uri = RestApi.getAPI_GetPictureList(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        RestClient.Get<PicturePageResponse.RootObject>(options).Then(response =>
        {
            // The loading panel is hidden on any response, and when the promise is rejected.
            LoadingPanel.instance.EnableDisableObject(false);

            // A logged-out or error response leaves the existing rows in place and spawns nothing.
            if (GameManager.instance.Response_IsLoggedOut(response))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("getAPI_GetPictureList", response);
                return;
            }

            // Rows left by a response that came after the screen was closed are cleared first.
            ResetData();
            // The list field now refers to the response's items, and SpawnPictureData makes one
            // row per item; an empty list leaves the page empty.
            pictureDataList = response.payload.items;
            SpawnPictureData();
        }).Catch(err =>
        {
            LoadingPanel.instance.EnableDisableObject(false);
            InfoPanel.instance.ShowExceptionMessage(err);
        });
    }

    void SpawnPictureData()
    {
        for (int i = 0; i < pictureDataList.Count; i++)
        {
            GameObject spawn = Spawner.Spawn("Picture");
            DisplayPicture displayData = spawn.GetComponent<DisplayPicture>();
            displayData.DisplayPictureData(pictureDataList[i]);
            // SetParent keeps the world position by default, so the scale is set back to 1 after
            // parenting.
            spawn.transform.SetParent(pictureDataParent);
            spawn.transform.localScale = new Vector3(1f, 1f, 1f);
            spawnObjects.Add(spawn);
        }
    }
    /// <summary>
    /// Destroys each spawned row through Spawner, then empties both lists, so the next spawn starts
    /// from nothing.
    /// </summary>
    void ResetData()
    {
        for (int i = 0; i < spawnObjects.Count; i++)
        {
            Spawner.Destroy(spawnObjects[i]);
        }

        spawnObjects.Clear();
        pictureDataList.Clear();
    }

    public void OpenPictureScreen()
    {
        // The request is sent before the screen is activated; its response can arrive during or
        // after the open animation.
        LoadPictureData();
        EnableDisableObject(true);
        canvasGroup.alpha = 0;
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
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
        AudioManager.SharedInstance.PlayButtonClickedSound();
        iTween.MoveBy(gameObject, iTween.Hash("y", -Screen.height, "easeType", "easeInQuad",
            "time", 0.5f, "ignoretimescale", true));

        // blur motion effect
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0f, "time", 0.25f,
                "onupdate", "ChangeMotionBlur", "onupdatetarget", transform.gameObject,
                "oncomplete", "OnCompleteBlur", "oncompleteparams", 0));

        // Rows are cleared right away, while the screen is still sliding out, rather than after
        // WaitAndDisable.
        ResetData();
        Invoke("WaitAndDisable", 0.75f);
    }

    public void WaitAndDisable()
    {
        transform.localPosition = Vector2.up * startingPos;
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

    void Update()
    {
        // Escape runs CloseClickEvent, and only while the page is active.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseClickEvent();
        }
    }
}
