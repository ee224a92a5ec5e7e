/// <summary>
/// Resources paths of the game's bundled assets.
/// </summary>
public static class GameAssets
{
    public const string S_PATH_NPC_ANIMATION = "NpcAnimations/";
}
