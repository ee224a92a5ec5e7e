using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One SMS bubble: the message, the sender's name above it and the name label's colour.
/// </summary>
public class SMSView : MonoBehaviour
{
    public Text textMessage;
    public Text textHeader;
    public Image imgHeader;

    public void SetText(string text)
    {
        textMessage.text = text;
    }

    public void SetHeaderText(string header)
    {
        textHeader.text = header;
    }

    public void SetHeaderTextColor(Color c)
    {
        imgHeader.color = c;
    }
}
