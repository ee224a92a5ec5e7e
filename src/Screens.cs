/// <summary>
/// GameManager states by screen. Ourgames is the splash, which reloads all data (in the chosen
/// language).
/// </summary>
public enum Screens
{
    Ourgames = GameManager.GAMESTATE_SPLASH,
    MainMenu = GameManager.GAMESTATE_CHAPTERS
}
