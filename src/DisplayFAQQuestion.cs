/*
 * Shows one FAQ entry's name and, on click, opens the support sub-screen with that entry's data.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Api;
using Newtonsoft.Json;
using Proyecto26;
public class DisplayFAQQuestion : MonoBehaviour
{
    private GetContactFAQ.Item item;
    public Text txtDescription;
    int index;
    string method;

    public void DisplayFAQData(GetContactFAQ.Item item)
    {
        this.item = item;
        txtDescription.text = this.item.name;
        // Chooses sub-screen 0 when the entry has show_button set and 1 otherwise; id 1 sends
        // "ContactSend", any other id "ReportSend".
        index = this.item.show_button ? 0 : 1;
        method = item.id == 1 ? "ContactSend" : "ReportSend";
    }

    public void SupportSubScreenClickEvent()
    {
        SupportSubScreen.instance.OpenSubSupportScreen();
        SupportSubScreen.instance.EnableSubScreen(index, item.name, item.description, method);
    }
}
