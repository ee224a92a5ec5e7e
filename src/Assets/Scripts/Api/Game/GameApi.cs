namespace Assets.Scripts.Api.Game
{
    /// <summary>
    /// The game's API namespace; the analytics and mediation managers import it.
    /// </summary>
    internal static class GameApi
    {
    }
}
