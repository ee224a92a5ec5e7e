/*
 * Builds a list of language toggles when game data loads, and applies the chosen one when the
 * player confirms. Confirming plays a click, then goes through SendDeleteCacheRequest: logged-in
 * players wait for the server to clear the avatar cache, while guests go straight on.
 * FinishChangingLanguage sets the locale from the active toggle, raises LanguageChanged, returns
 * to the Ourgames screen and destroys the rows. The spawned rows are kept in langObjects, which
 * ResetData empties on logout and after a change.
 */
using Proyecto26;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using poco;

public class LanguageScreen : MonoBehaviour
{
    public static LanguageScreen instance;

    public GameObject langObject;
    public Transform langParent;
    public List<GameObject> langObjects = new List<GameObject>();
    public ToggleGroup tglGroup;

    // Awake.
    private void Awake()
    {
        // Subscribing before the panel hides itself keeps these handlers attached while the object
        // is inactive.
        instance = this;
        ActionEvents.OnLoadGameData += OnLoadGameData;
        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
        EnableDisableObject(false);
    }

    // EnableDisableObject.
    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    // OnLogoutPlayer.
    void OnLogoutPlayer()
    {
        ResetData();
    }

    // OnLoadGameData.
    void OnLoadGameData()
    {
        // One "Lang1" row is spawned for each entry in LanguageList.languageList.items, and each
        // row is handed tglGroup. Rows are added to langObjects and are not cleared here first, so
        // ResetData must run before the list is built again.
        for (int i = 0; i < LanguageList.languageList.items.Count; i++)
        {
            GameObject spawnedObject = Spawner.Spawn("Lang1");
            DisplayLanguage ls = spawnedObject.GetComponent<DisplayLanguage>();
            ls.DisplayLanguageData(LanguageList.languageList.items[i], tglGroup);
            spawnedObject.transform.SetParent(langParent);
            // Scale and position are set after reparenting so each row sits at its parent's origin
            // at unit scale.
            spawnedObject.transform.localScale = new Vector2(1, 1);
            spawnedObject.transform.localPosition = Vector2.zero;
            langObjects.Add(spawnedObject);
        }
    }

    // Language Button Click Event.
    public void UpdateLanguageClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SendDeleteCacheRequest();
    }

    private void FinishChangingLanguage()
    {
        if (tglGroup.ActiveToggles() != null)
        {
            // The locale is read from the GameObject name of the first active toggle, so each
            // toggle's name must be a code that Utils.SetLocaleCode accepts.
            Toggle activeToggle = tglGroup.ActiveToggles().FirstOrDefault();
            Utils.SetLocaleCode(activeToggle.name);
            ActionEvents.LanguageChanged();

            // Go back to the games screen to refresh all data
            GameManager.instance.SwitchTo((int)Screens.Ourgames);
            // Rows are destroyed after the screen switch, and only OnLoadGameData spawns them
            // again.
            ResetData();
            EnableDisableObject(false);
        }
    }

    private void SendDeleteCacheRequest()
    {
        // For a logged-in player, the language changes only after the DELETE returns 200 and the
        // parsed status is "success".
        if (GameManager.instance.getGameData().IsUserLoggedIn())
        {
            var request = new RequestHelper
            {
                Uri = Assets.Scripts.Api.RestApi.getAPI_deleteAvatarsCurrentCache(),
                Method = "DELETE",
                Headers = GameManager.instance.getGameData().buildAuthDict(),
            };

            RestClient.Delete(request, (error, response) =>
            {
                // On an error other than 200, only a non-empty server message is shown and the
                // language stays as it was.
                if (error != null && error.StatusCode != 200)
                {
                    if (!string.IsNullOrEmpty(error.ServerMessage))
                        InfoPanel.instance.ShowErrorMessage(error.ServerMessage);
                }
                else if (response != null && response.StatusCode == 200)
                {
                    BaseRootObject responseFinal = JsonUtility.FromJson<BaseRootObject>(response.Text);
                    // Any status other than "success" shows the errors with the flag false, and
                    // the language is left unchanged.
                    if (responseFinal.status == "success")
                        FinishChangingLanguage();
                    else
                        GameManager.instance.Response_ShowErrors("getAPI_deleteAvatarsCurrentCache", responseFinal, false);
                }
            });
        }
        else
        {
            FinishChangingLanguage();
        }
    }

    // Reset Data.
    public void ResetData()
    {
        for (int i = 0; i < langObjects.Count; i++)
        {
            Spawner.Destroy(langObjects[i]);
        }
        langObjects.Clear();
    }

    // Cancel Button Click Event.
    public void CancelClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        EnableDisableObject(false);
    }
}
