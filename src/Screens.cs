/// <summary>
/// GameManager states by screen. Ourgames is the splash, which reloads all data (in the chosen
/// language).
/// </summary>
public enum Screens
{
    Ourgames = GameManager.GAMESTATE_SPLASH,
    Title = GameManager.GAMESTATE_TITLE,
    MainMenu = GameManager.GAMESTATE_CHAPTERS,
    ChapterTitle = GameManager.GAMESTATE_CHAPTER_TITLE,
    GamePlay = GameManager.GAMESTATE_INGAMEPLAY
}
