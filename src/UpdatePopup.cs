/*
 * Update prompt shown at startup: it offers Update alone when the update is forced, and Update
 * plus Later otherwise. Either click hides the popup and reports the choice to the stored callback
 * as DIALOG_UPDATE or DIALOG_LATER.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Api;
using UnityEngine.Events;

public class UpdatePopup : MonoBehaviour
{
    public const int DIALOG_UPDATE = 1;
    public const int DIALOG_LATER = 0;

    public static UpdatePopup instance;

    [SerializeField]
    private GameObject btnUpdate;
    [SerializeField]
    private GameObject btnLater;
    UnityAction<int> callback;

    void Awake()
    {
        instance = this;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    public void DisplayUpdatePopup(bool isForced, UnityAction<int> _callback = null)
    {
        // In development mode the update is never forced.
        if (Config.IS_DEV_MODE)
            isForced = false;
        // A null argument keeps the callback from an earlier call.
        if (_callback != null)
            callback = _callback;
        if (isForced)
        {
            btnUpdate.SetActive(true);
            btnLater.SetActive(false);
        }
        else
        {
            btnUpdate.SetActive(true);
            btnLater.SetActive(true);
        }
        EnableDisableObject(true);
    }


    public void OnUpdateClickEvent()
    {
        EnableDisableObject(false);
        // Opens the store link before calling the callback with DIALOG_UPDATE.
        var storeUrl = Utils.GetStoreLink();
        Application.OpenURL(storeUrl);
        if (callback != null)
            callback(DIALOG_UPDATE);
    }

    public void OnLaterClickEvent()
    {
        EnableDisableObject(false);
        if (callback != null)
            callback(DIALOG_LATER);
    }
}
