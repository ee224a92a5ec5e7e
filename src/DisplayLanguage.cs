/*
 * Fills one language row in a toggle group, switching on only the default language's toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayLanguage : MonoBehaviour
{
    public Text txtLangName;
    public Toggle tgl;
    public Image imgFlag;

    public void DisplayLanguageData(string name, ToggleGroup tglGroup)
    {
        txtLangName.text = Utils.GetLanguageName(name);
        tgl.group = tglGroup;
        if (name == LanguageList.defaultLang)
        {
            tgl.isOn = true;
        }
        else
        {
            tgl.isOn = false;
        }
        // The toggle object takes the language code as its name, and the flag sprite is loaded
        // from Resources at Flags/ followed by that code.
        tgl.name = name;
        imgFlag.sprite = Resources.Load<Sprite>("Flags/" + name);
    }
}
