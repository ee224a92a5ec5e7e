/*
 * Colours one UI component on its GameObject from the theme in the loaded config. The Inspector
 * value cssClass picks which theme string to use, and componentType picks whether an Image, Text,
 * RawImage or SpriteRenderer receives it. Awake applies the theme at once when the config is
 * already loaded; otherwise it waits for the game-data load event. OnLoadGameData unsubscribes
 * before reading the theme, so each component is coloured once and later load events don't
 * recolour it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CustomizeUI : MonoBehaviour
{
    public UIType uiType;
    [SerializeField]
    private UICssClass cssClass;
    [SerializeField]
    private ComponentType componentType;
    /// <summary>
    /// Cached from the config by OnLoadGameData; UpdateColors reads the theme string from this
    /// field.
    /// </summary>
    private ConfigBig.Theme theme;
    /// <summary>
    /// When set, Awake logs the object's full hierarchy path, which helps find the component that
    /// needs a theme entry.
    /// </summary>
    public bool islog;

    private void Awake()
    {
        if (islog) Debug.Log("Object Name" + GetGameObjectPath(this.gameObject));
        // An object that wakes after the config has loaded takes the theme at once.
        if (GameManager.instance != null && GameManager.instance.getGameData().GetBigConfig() != null)
            OnLoadGameData();
        else
            ActionEvents.OnLoadGameData += OnLoadGameData;
    }

    private void OnLoadGameData()
    {
        // Unsubscribing here means this handler runs once, whether it was called directly from
        // Awake or by the event.
        ActionEvents.OnLoadGameData -= OnLoadGameData;
        theme = GameManager.instance.getGameData().GetBigConfig().payload.game.ui.theme;
        UpdateColors();
    }

    private void UpdateColors()
    {
        // A missing theme logs a warning and leaves the component's existing colour unchanged.
        if (theme == null)
        {
            Debug.LogWarning("payload.game.ui.theme is null in BigConfig JSON!!!");
            return;
        }

        // Each case hands UpdateComponentColor the theme string with the same name as the enum
        // value; a cssClass with no matching case leaves the colour unchanged.
        switch (cssClass)
        {
            case UICssClass.font_1: UpdateComponentColor(theme.font_1); break;
            case UICssClass.font_2: UpdateComponentColor(theme.font_2); break;
            case UICssClass.bg_main: UpdateComponentColor(theme.bg_main); break;
            case UICssClass.txt_main: UpdateComponentColor(theme.txt_main); break;
            case UICssClass.bg_footer: UpdateComponentColor(theme.bg_footer); break;
            case UICssClass.game_header_bg: UpdateComponentColor(theme.game_header_bg); break;
            case UICssClass.game_header_txt: UpdateComponentColor(theme.game_header_txt); break;
            case UICssClass.txt_footer: UpdateComponentColor(theme.txt_footer); break;
            case UICssClass.bg_header: UpdateComponentColor(theme.bg_header); break;
            case UICssClass.txt_header: UpdateComponentColor(theme.txt_header); break;
            case UICssClass.txt_title: UpdateComponentColor(theme.txt_title); break;
            case UICssClass.txt_link: UpdateComponentColor(theme.txt_link); break;
            case UICssClass.txt_1: UpdateComponentColor(theme.txt_1); break;
            case UICssClass.txt_2: UpdateComponentColor(theme.txt_2); break;
            case UICssClass.txt_3: UpdateComponentColor(theme.txt_3); break;
            case UICssClass.energy_bg: UpdateComponentColor(theme.energy_bg); break;
            case UICssClass.energy_txt: UpdateComponentColor(theme.energy_txt); break;
            case UICssClass.btn_bg_1: UpdateComponentColor(theme.btn_bg_1); break;
            case UICssClass.btn_txt_1: UpdateComponentColor(theme.btn_txt_1); break;
            case UICssClass.btn_bg_2: UpdateComponentColor(theme.btn_bg_2); break;
            case UICssClass.btn_txt_2: UpdateComponentColor(theme.btn_txt_2); break;
            case UICssClass.flag_bg_male: UpdateComponentColor(theme.flag_bg_male); break;
            case UICssClass.flag_txt_male: UpdateComponentColor(theme.flag_txt_male); break;
            case UICssClass.flag_bg_female: UpdateComponentColor(theme.flag_bg_female); break;
            case UICssClass.flag_txt_female: UpdateComponentColor(theme.flag_txt_female); break;
            case UICssClass.flag_bg_me: UpdateComponentColor(theme.flag_bg_me); break;
            case UICssClass.flag_txt_me: UpdateComponentColor(theme.flag_txt_me); break;
            case UICssClass.phone_main_bg: UpdateComponentColor(theme.phone_main_bg); break;
            case UICssClass.phone_answers_bg: UpdateComponentColor(theme.phone_answers_bg); break;
            case UICssClass.phone_answers_txt: UpdateComponentColor(theme.phone_answers_txt); break;
            case UICssClass.phone_message_me_bg: UpdateComponentColor(theme.phone_message_me_bg); break;
            case UICssClass.phone_message_me_txt: UpdateComponentColor(theme.phone_message_me_txt); break;
            case UICssClass.phone_message_npc_bg: UpdateComponentColor(theme.phone_message_npc_bg); break;
            case UICssClass.phone_message_npc_txt: UpdateComponentColor(theme.phone_message_npc_txt); break;
            case UICssClass.phone_message_narrative_bg: UpdateComponentColor(theme.phone_message_narrative_bg); break;
            case UICssClass.phone_message_narrative_txt: UpdateComponentColor(theme.phone_message_narrative_txt); break;
            case UICssClass.phone_bubble_radius: UpdateComponentColor(theme.phone_bubble_radius); break;
            case UICssClass.app_button_radius: UpdateComponentColor(theme.app_button_radius); break;
            case UICssClass.app_input_radius: UpdateComponentColor(theme.app_input_radius); break;
            case UICssClass.app_box_radius: UpdateComponentColor(theme.app_box_radius); break;
            case UICssClass.app_popup_radius: UpdateComponentColor(theme.app_popup_radius); break;
            case UICssClass.app_popup_error_head_bg: UpdateComponentColor(theme.app_popup_error_head_bg); break;
            case UICssClass.app_popup_error_head_txt: UpdateComponentColor(theme.app_popup_error_head_txt); break;
            case UICssClass.app_popup_error_body_bg: UpdateComponentColor(theme.app_popup_error_body_bg); break;
            case UICssClass.app_popup_error_body_txt: UpdateComponentColor(theme.app_popup_error_body_txt); break;
            case UICssClass.app_popup_error_button_bg: UpdateComponentColor(theme.app_popup_error_button_bg); break;
            case UICssClass.app_popup_error_button_txt: UpdateComponentColor(theme.app_popup_error_button_txt); break;
            case UICssClass.app_popup_validate_head_bg: UpdateComponentColor(theme.app_popup_validate_head_bg); break;
            case UICssClass.app_popup_validate_head_txt: UpdateComponentColor(theme.app_popup_validate_head_txt); break;
            case UICssClass.app_popup_validate_body_bg: UpdateComponentColor(theme.app_popup_validate_body_bg); break;
            case UICssClass.app_popup_validate_body_txt: UpdateComponentColor(theme.app_popup_validate_body_txt); break;
            case UICssClass.app_popup_validate_button_bg: UpdateComponentColor(theme.app_popup_validate_button_bg); break;
            case UICssClass.app_popup_validate_button_txt: UpdateComponentColor(theme.app_popup_validate_button_txt); break;
            case UICssClass.app_alert_bg: UpdateComponentColor(theme.app_alert_bg); break;
            case UICssClass.app_alert_title: UpdateComponentColor(theme.app_alert_title); break;
            case UICssClass.terminal_txt: UpdateComponentColor(theme.terminal_txt); break;
            case UICssClass.game_home_txt: UpdateComponentColor(theme.game_home_txt); break;
            case UICssClass.button_call_radius: UpdateComponentColor(theme.button_call_radius); break;
            case UICssClass.button_call_lock_bg: UpdateComponentColor(theme.button_call_lock_bg); break;
            case UICssClass.button_call_lock_txt: UpdateComponentColor(theme.button_call_lock_txt); break;
            case UICssClass.button_call_unlock_bg: UpdateComponentColor(theme.button_call_unlock_bg); break;
            case UICssClass.button_call_unlock_txt: UpdateComponentColor(theme.button_call_unlock_txt); break;
            case UICssClass.splashscreen_txt: UpdateComponentColor(theme.splashscreen_txt); break;
            case UICssClass.splashscreen_bg: UpdateComponentColor(theme.splashscreen_bg); break;
            case UICssClass.energy_premium_bg: UpdateComponentColor(theme.energy_premium_bg); break;
            case UICssClass.energy_premium_txt: UpdateComponentColor(theme.energy_premium_txt); break;
        }
    }
    /// <summary>
    /// Walks up the parents, prepending each name; an object "Child" under "Panel" under "UICanvas"
    /// gives "/UICanvas/Panel/Child".
    /// </summary>
    string GetGameObjectPath(GameObject obj)
    {
        string path = "/" + obj.name;
        while (obj.transform.parent != null)
        {
            obj = obj.transform.parent.gameObject;
            path = "/" + obj.name + path;
        }

        return path;
    }
    private void UpdateComponentColor(string colorStr)
    {
        // The theme string is converted to a Color by Utils.Color before the component is picked.
        Color color = Utils.Color(colorStr);
        // componentType has to match a component on this same GameObject, because GetComponent is
        // called without a null check before the colour is set.
        switch (componentType)
        {
            case ComponentType.Image:
                GetComponent<Image>().color = color;
                break;
            case ComponentType.Text:
                GetComponent<Text>().color = color;
                break;
            case ComponentType.RawImage:
                GetComponent<RawImage>().color = color;
                break;
            case ComponentType.SpriteRenderer:
                GetComponent<SpriteRenderer>().color = color;
                break;
        }
    }
}
