/*
 * Callback shapes for banner-style ad events: the public ones take nothing or an error string, and
 * the internal ones add a leading int uniqueId.
 */
namespace AudienceNetwork
{
    public delegate void FBAdViewBridgeCallback();

    public delegate void FBAdViewBridgeErrorCallback(string error);

    internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);

    internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
}
