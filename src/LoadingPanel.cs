/*
 * Shows a loading overlay through a static instance and records whether it is showing so IsLoading
 * can be checked. An optional input blocker and a splash background are toggled on their own.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour
{

    public static LoadingPanel instance;

    public Image imgSplashBackground;

    [SerializeField]
    private GameObject uiBlocker;

    private bool isLoading = false;

    private void Awake()
    {
        instance = this;
        EnableDisableObject(false);
        EnableSplashBackground(false);
    }

    public void EnableDisableObject(bool value, bool shouldUIBlock = false)
    {
        isLoading = value;
        // The blocker follows shouldUIBlock on every call, so hiding with the default argument
        // also clears it.
        this.uiBlocker.SetActive(shouldUIBlock);
        gameObject.SetActive(value);
    }

    public void EnableSplashBackground(bool value)
    {
        imgSplashBackground.gameObject.SetActive(value);
    }

    public bool IsLoading()
    {
        return isLoading;
    }
}
