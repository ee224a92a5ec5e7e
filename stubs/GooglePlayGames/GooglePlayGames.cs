// Stand-in for the types of Google Play Games and Google Play services that the game's
// interface files name: empty, nothing calls them.
namespace GooglePlayGames { public interface TokenClient { } }
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration { }
    public enum CommonStatusCodes { Success }
    public class PlayerStats { }
    public enum Gravity { TOP, BOTTOM }
}
namespace GooglePlayGames.Native.PInvoke { public abstract class PlatformConfiguration { } }
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public class PendingResult<R> { }
    public class GoogleApiClient { }
}
namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
    public interface PlayerStats { }
}
