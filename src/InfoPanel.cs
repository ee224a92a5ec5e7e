/*
 * Collects debug text in one on-screen panel that other screens reach through the static instance.
 * The panel starts hidden, and both methods return at once unless Config.IS_DEV_MODE is true; in
 * dev mode they show the panel and append to its text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using Proyecto26;
using poco;
using Assets.Scripts.Api;
using Newtonsoft.Json;

public class InfoPanel : MonoBehaviour
{
    public static InfoPanel instance;

    public Text text;

    private void Awake()
    {
        instance = this;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    public void ShowErrorMessage(string s)
    {
        if (Config.IS_DEV_MODE == false)
            return;

        EnableDisableObject(true);
        // Messages pile up: each call adds a line, and nothing here clears the text.
        text.text += s + "\n";
        Debug.Log(s);
    }

    public void ShowExceptionMessage(Exception e)
    {
        if (Config.IS_DEV_MODE == false)
            return;

        EnableDisableObject(true);

        // A null exception still makes the panel visible and appends a NULL marker in place of a
        // message and stack trace.
        if (e == null)
        {
            text.text += " NULL \n";
            Debug.Log(e);
        }
        else
        {
            text.text += e.Message + " (" + e.Source + ")\n";
            text.text += e.StackTrace + "\n";
            Debug.Log(e);
        }

        Debug.Log(e);
    }
}
