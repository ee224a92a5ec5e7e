/// <summary>
/// GameManager states the in-game options leave to.
/// </summary>
public enum MiniGameSceneState
{
    GAME_MENU_SCREEN_STATE = GameManager.GAMESTATE_CHAPTERS
}
