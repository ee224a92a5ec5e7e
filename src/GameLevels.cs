/// <summary>
/// GameManager states the splash and title screens switch to.
/// </summary>
public static class GameLevels
{
    public const int TITLE = GameManager.GAMESTATE_TITLE;
    public const int MENU = GameManager.GAMESTATE_CHAPTERS;
}
