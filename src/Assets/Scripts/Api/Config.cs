using UnityEngine;

namespace Assets.Scripts.Api
{
    /// <summary>
    /// Build settings and the gameplay colours. IS_DEV_MODE is off in the release build; the colours
    /// start at the game's own and follow the server theme once the config is loaded.
    /// </summary>
    public static class Config
    {
        public const bool IS_DEV_MODE = false;

        public static Color CHAPTER_TITLE_OVERLAY_COLOR = new Color(0f, 0f, 0f, 0.5f);
        public static Color GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR = new Color(0.2f, 0.6f, 0.2f, 1f);
        public static Color GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR = new Color(0.2f, 0.4f, 0.8f, 1f);
        public static Color GAMEPLAY_BUBBLE_LABEL_FEMALE_BKCOLOR = new Color(0.8f, 0.3f, 0.6f, 1f);
        public static Color GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR = Color.white;

        /// <summary>
        /// The label colours come from the theme's flag_* fields and the title overlay from
        /// splashscreen_bg; a missing theme or field keeps the colour as it was.
        /// </summary>
        public static void UpdateColorsFromJSON(ConfigBig.RootObject cfg)
        {
            ConfigBig.Theme theme = cfg?.payload?.game?.ui?.theme;
            if (theme == null)
                return;

            CHAPTER_TITLE_OVERLAY_COLOR = ColorOr(theme.splashscreen_bg, CHAPTER_TITLE_OVERLAY_COLOR);
            GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR = ColorOr(theme.flag_bg_me, GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR);
            GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR = ColorOr(theme.flag_bg_male, GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR);
            GAMEPLAY_BUBBLE_LABEL_FEMALE_BKCOLOR = ColorOr(theme.flag_bg_female, GAMEPLAY_BUBBLE_LABEL_FEMALE_BKCOLOR);
            GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR = ColorOr(theme.flag_txt_me, GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR);
        }

        static Color ColorOr(string html, Color fallback)
        {
            return string.IsNullOrEmpty(html) ? fallback : Utils.Color(html);
        }
    }
}
