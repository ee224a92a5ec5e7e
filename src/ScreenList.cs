/// <summary>
/// GAME_PLAY_SCREEN opens a chapter: its title screen, which loads what gameplay plays.
/// </summary>
public static class ScreenList
{
    public const int GAME_PLAY_SCREEN = GameManager.GAMESTATE_CHAPTER_TITLE;
}
