/*
 * Data classes for the server configuration under the poco envelope. Payload.game splits into
 * plugins, which hold the Adjust, AdMob and Facebook ads ids per platform; ui, which holds the
 * logo, images and theme; and ux, which holds energy, languages and reward plugins.
 * Config.UpdateColorsFromJSON walks payload.game.ui.theme with null checks, so a config missing
 * any level leaves the built-in colours. Every colour, font and radius arrives as a string.
 */
using System;
using System.Collections.Generic;

namespace ConfigBig
{
    [Serializable]
    public class EventToken
    {
        public string purchase;
    }

    [Serializable]
    public class Adjust
    {
        /// <summary>
        /// The Adjust app token and, under eventToken, the token for the purchase event.
        /// </summary>
        public string appToken;
        public EventToken eventToken;
    }

    [Serializable]
    public class Applications
    {
        /// <summary>
        /// One AdMob application id per platform, keyed by the names RestApi.getPlatform returns.
        /// </summary>
        public string android;
        public string ios;
    }

    [Serializable]
    public class AdUnit
    {
        public string adId;
    }

    [Serializable]
    public class AdUnits
    {
        /// <summary>
        /// The same per-platform pair is reused for interstitials, videos and native ads, each side
        /// holding one ad unit id.
        /// </summary>
        public AdUnit android;
        public AdUnit ios;
    }

    [Serializable]
    public class Admob
    {
        public Applications applications;
        public AdUnits interstitials;
        public AdUnits videos;
        public AdUnits native;
    }

    [Serializable]
    public class FacebookAdsPlacement
    {
        public string nativeAd;
    }

    [Serializable]
    public class FacebookAds
    {
        /// <summary>
        /// A native ad placement id for each platform.
        /// </summary>
        public FacebookAdsPlacement android;
        public FacebookAdsPlacement ios;
    }

    [Serializable]
    public class GamePlugins
    {
        public Adjust adjust;
        public Admob admob;
        public FacebookAds facebookads;
    }

    [Serializable]
    public class Homepage
    {
        public string bg;
        public string character;
    }

    [Serializable]
    public class ChapterImages
    {
        public string bg;
    }

    [Serializable]
    public class UiImages
    {
        public Homepage homepage;
        public ChapterImages chapter;
    }

    /// <summary>
    /// The server's colours, one string per UICssClass member of the same name.
    /// </summary>
    [Serializable]
    public class Theme
    {
        /// <summary>
        /// Config.UpdateColorsFromJSON reads five of these fields. splashscreen_bg sets the chapter
        /// title overlay, and flag_bg_me, flag_bg_male and flag_bg_female set the bubble labels.
        /// flag_txt_me sets the label text colour used for every speaker, so flag_txt_male and
        /// flag_txt_female are not read there.
        /// </summary>
        public string font_1;
        public string font_2;
        public string bg_main;
        public string txt_main;
        public string bg_footer;
        public string game_header_bg;
        public string game_header_txt;
        public string txt_footer;
        public string bg_header;
        public string txt_header;
        public string txt_title;
        public string txt_link;
        public string txt_1;
        public string txt_2;
        public string txt_3;
        public string energy_bg;
        public string energy_txt;
        public string btn_bg_1;
        public string btn_txt_1;
        public string btn_bg_2;
        public string btn_txt_2;
        public string flag_bg_male;
        public string flag_txt_male;
        public string flag_bg_female;
        public string flag_txt_female;
        public string flag_bg_me;
        public string flag_txt_me;
        public string phone_main_bg;
        public string phone_answers_bg;
        public string phone_answers_txt;
        public string phone_message_me_bg;
        public string phone_message_me_txt;
        public string phone_message_npc_bg;
        public string phone_message_npc_txt;
        public string phone_message_narrative_bg;
        public string phone_message_narrative_txt;
        /// <summary>
        /// The radius values are strings like the colours, so the server can send any text for
        /// them.
        /// </summary>
        public string phone_bubble_radius;
        public string app_button_radius;
        public string app_input_radius;
        public string app_box_radius;
        public string app_popup_radius;
        public string app_popup_error_head_bg;
        public string app_popup_error_head_txt;
        public string app_popup_error_body_bg;
        public string app_popup_error_body_txt;
        public string app_popup_error_button_bg;
        public string app_popup_error_button_txt;
        public string app_popup_validate_head_bg;
        public string app_popup_validate_head_txt;
        public string app_popup_validate_body_bg;
        public string app_popup_validate_body_txt;
        public string app_popup_validate_button_bg;
        public string app_popup_validate_button_txt;
        public string app_alert_bg;
        public string app_alert_title;
        public string terminal_txt;
        public string game_home_txt;
        public string button_call_radius;
        public string button_call_lock_bg;
        public string button_call_lock_txt;
        public string button_call_unlock_bg;
        public string button_call_unlock_txt;
        public string splashscreen_txt;
        public string splashscreen_bg;
        public string energy_premium_bg;
        public string energy_premium_txt;
    }

    [Serializable]
    public class Ui
    {
        public string logo;
        public UiImages images;
        public Theme theme;
    }

    [Serializable]
    public class Energy
    {
        /// <summary>
        /// Both energy amounts arrive as whole numbers.
        /// </summary>
        public int daily;
        public int start;
    }

    [Serializable]
    public class Player
    {
        public Energy energy;
    }

    [Serializable]
    public class Languages
    {
        /// <summary>
        /// A plain list of language strings.
        /// </summary>
        public List<string> items;
    }

    [Serializable]
    public class Collect
    {
        public bool enable;
    }

    [Serializable]
    public class BoxImages
    {
        /// <summary>
        /// Two image references for the reward box, one open and one closed.
        /// </summary>
        public string open;
        public string close;
    }

    [Serializable]
    public class Box
    {
        public BoxImages images;
    }

    [Serializable]
    public class Rewards
    {
        public Box box;
    }

    [Serializable]
    public class Gatcha
    {
        public Rewards rewards;
    }

    [Serializable]
    public class UxPlugins
    {
        public Collect collect;
        public Gatcha gatcha;
    }

    [Serializable]
    public class Ux
    {
        public Player player;
        public Languages languages;
        public UxPlugins plugins;
    }

    /// <summary>
    /// updateRequired set (non-empty) asks for the update popup; updateForce "true" hides its Later
    /// button.
    /// </summary>
    [Serializable]
    public class Game
    {
        public string appname;
        /// <summary>
        /// Both fields are strings rather than booleans, so the popup's checks compare text.
        /// </summary>
        public string updateRequired;
        public string updateForce;
        /// <summary>
        /// plugins, ui and ux each hold one part of the configuration, and any of them may be
        /// absent.
        /// </summary>
        public GamePlugins plugins;
        public Ui ui;
        public Ux ux;
    }

    [Serializable]
    public class Payload
    {
        public string language;
        public Game game;
    }

    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        /// <summary>
        /// The envelope fields come from poco.BaseRootObject; only payload is specific to this
        /// answer.
        /// </summary>
        public Payload payload;
    }
}
