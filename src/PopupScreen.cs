/*
 * Shows a single shared dialog with a title, a message, a no button and two alternative yes/okay
 * buttons. The choice is reported back either by name-based Invoke on a MonoBehaviour or through
 * an Action<int>. Each DisplayPopupClickEvent overload clears the other callback style, so only
 * the latest caller is notified. The dialog's first child scales in from zero each time it is
 * shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupScreen : MonoBehaviour
{
    public static PopupScreen instance;

    /// <summary>
    /// Values passed to an Action&lt;int&gt; callback: 1 for okay, 0 for no.
    /// </summary>
    public const int DIALOG_OK = 1;
    public const int DIALOG_NO = 0;

    MonoBehaviour callbackTarget;

    public Text txtTitle;
    public Text txtMessage;
    public Button btnNo;
    /// <summary>
    /// Needs at least two entries; exactly one of the first two is shown for each popup.
    /// </summary>
    public Button[] btnYesOkay;

    Action<int> optionEvent;

    void Awake()
    {
        instance = this;

        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);

        if (value)
        {
            // Scaled to zero before the 0.15 s linear tween so each show starts from nothing; this
            // needs the popup to have a child at index 0.
            transform.GetChild(0).localScale = Vector3.zero;
            iTween.ScaleTo(transform.GetChild(0).gameObject, iTween.Hash("scale",
                Vector3.one, "time", 0.15f, "easetype", iTween.EaseType.linear));
        }
    }

    public bool PopupState()
    {
        return gameObject.activeSelf;
    }

    public void DisplayPopupClickEvent(string title, string msg, MonoBehaviour callbackTarget = null,
        bool isNoButtonHide = false, bool isYesButtonHide = true)
    {
        this.optionEvent = null;
        this.callbackTarget = callbackTarget;
        txtTitle.text = title;
        txtMessage.text = msg;

        // button setting
        if (isNoButtonHide)
        {
            btnNo.gameObject.SetActive(false);
        }
        else
        {
            btnNo.gameObject.SetActive(true);
        }

        // isYesButtonHide true hides entry 0 and shows entry 1; false does the reverse.
        if (isYesButtonHide)
        {
            btnYesOkay[0].gameObject.SetActive(false);
            btnYesOkay[1].gameObject.SetActive(true);
        }
        else
        {
            btnYesOkay[0].gameObject.SetActive(true);
            btnYesOkay[1].gameObject.SetActive(false);
        }

        EnableDisableObject(true);
    }

    public void DisplayPopupClickEvent(string title, string msg, Action<int> optionEvent,
        bool isNoButtonHide = false, bool isYesButtonHide = true)
    {
        this.optionEvent = optionEvent;
        this.callbackTarget = null;
        txtTitle.text = title;
        txtMessage.text = msg;

        // button setting
        if (isNoButtonHide)
        {
            btnNo.gameObject.SetActive(false);
        }
        else
        {
            btnNo.gameObject.SetActive(true);
        }

        if (isYesButtonHide)
        {
            btnYesOkay[0].gameObject.SetActive(false);
            btnYesOkay[1].gameObject.SetActive(true);
        }
        else
        {
            btnYesOkay[0].gameObject.SetActive(true);
            btnYesOkay[1].gameObject.SetActive(false);
        }

        EnableDisableObject(true);
    }

    public void OkayClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        if (callbackTarget != null)
        {
            // The target's PopupCallback is called by name 0.1 s later, so the target must have a
            // method with that name.
            callbackTarget.Invoke("PopupCallback", 0.1f);
        }

        // The popup is hidden before optionEvent runs, so a callback that opens a new popup is not
        // closed by this click.
        EnableDisableObject(false);

        if (optionEvent != null)
        {
            optionEvent.Invoke(DIALOG_OK);
        }
    }

    public void NoClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // No reports DIALOG_NO only to an Action callback; a MonoBehaviour target is not notified.
        EnableDisableObject(false);

        if (optionEvent != null)
        {
            optionEvent.Invoke(DIALOG_NO);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            NoClickEvent();
        }
    }
}
