using UnityEngine;

/// <summary>
/// Entry for a guest who already has an e-mail account: it opens the e-mail sign-in screen, which
/// signs that account in.
/// </summary>
public class AlreadyHaveWelsanoAccount : MonoBehaviour
{
    public static AlreadyHaveWelsanoAccount instance;

    private void Awake()
    {
        instance = this;
    }

    public void OpenAlreadyHaveWelsanoAccountScreen()
    {
        LoginScreen.instance.EnableDisableObject(true);
    }
}
