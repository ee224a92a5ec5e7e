/*
 * Shows a list of other games fetched from the server as spawned rows under a parent transform.
 * LoadOurGameData clears earlier rows, requests the list and spawns one row per item. ResetData
 * destroys the rows and empties both lists; it also runs on logout. Opening slides the screen up
 * by Screen.height with an alpha fade and logs an analytics event. Closing reverses the animation
 * and snaps the screen back to its parked position after 0.75 s.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Api;
using Proyecto26;
using ThirdParty.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class OurGamesScreen : MonoBehaviour
{
    public static OurGamesScreen instance;
    public Transform ourGamesDataParent;
    /// <summary>
    /// Holds the items of the last response; spawnObjects holds the rows made from them, so
    /// ResetData can destroy each one.
    /// </summary>
    private List<OurGamesResponse.Items> ourGamesDataList = new List<OurGamesResponse.Items>();
    private List<GameObject> spawnObjects = new List<GameObject>();

    private float startingPos;
    public CanvasGroup canvasGroup;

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

    void OnLoadGameData()
    {
        // Parks the screen one canvas height below; OpenOurScreen moves up from this spot and
        // WaitAndDisable returns to it.
        startingPos = -ChapterScreen.canvas.rect.height;
        transform.localPosition = new Vector2(0, startingPos);
    }

    void OnLogoutPlayer()
    {
        ResetData();
        EnableDisableObject(false);
    }

    public void LoadOurGameData()
    {
        // Clearing first stops rows from an earlier load from piling up with the new ones.
        ResetData();
        RequestHelper options = new RequestHelper
        {
            Uri = RestApi.getAPI_GetOurGameList(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        RestClient.Get<OurGamesResponse.RootObject>(options).Then(response =>
        {
            if (GameManager.instance.Response_IsLoggedOut(response))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("getAPI_GetOurGameList", response);
                return;
            }

            // The field now refers to the response's own list, which ResetData later clears.
            ourGamesDataList = response.payload.items;
            SpawnOurGamesData();
        }).Catch(err => InfoPanel.instance.ShowExceptionMessage(err));
    }

    public void OpenOurScreen()
    {
        EnableDisableObject(true);
        canvasGroup.alpha = 0;
        iTween.MoveBy(gameObject, iTween.Hash("y", Screen.height, "delay",
            0.12f, "easeType", "easeOutQuad", "time", 0.5f, "ignoretimescale", true));

        // blur motion effect
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1.0f,
            "delay", 0.2f, "time", 0.3f,
            "onupdate", "ChangeMotionBlur", "onupdatetarget", transform.gameObject,
            "oncomplete", "OnCompleteBlur", "oncompleteparams", 1));

        AnalyticsManager.SharedInstance.TrackContentEvent("our_game", string.Empty);
    }

    void SpawnOurGamesData()
    {
        for (int i = 0; i < ourGamesDataList.Count; i++)
        {
            GameObject spawn = Spawner.Spawn("OurGame");
            DisplayOurGame displayData = spawn.GetComponent<DisplayOurGame>();
            displayData.DisplayOurGameData(ourGamesDataList[i]);
            // SetParent keeps the world position by default, so scale and local position are set
            // afterwards to make the row match its parent.
            spawn.transform.SetParent(ourGamesDataParent);
            spawn.transform.localScale = new Vector3(1f, 1f, 1f);
            spawn.transform.localPosition = Vector3.zero;
            spawnObjects.Add(spawn);
        }
    }

    public void ResetData()
    {
        for (int i = 0; i < spawnObjects.Count; i++)
        {
            Spawner.Destroy(spawnObjects[i]);
        }

        // Rows are destroyed through Spawner before the lists are cleared, because the loop needs
        // spawnObjects still filled.
        spawnObjects.Clear();
        ourGamesDataList.Clear();
    }

    // close event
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

        // The 0.75 s delay outlasts the 0.5 s slide, so the screen is parked and hidden only after
        // it has left the view.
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

    void Update()
    {
        // Escape closes the screen through the animated path, and only while it is active.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseClickEvent();
        }
    }
}
