/*
 * Interstitial event callbacks: the public variants carry no id, only optional error text, while
 * the internal variants also take an int uniqueId first.
 */
namespace AudienceNetwork
{
    public delegate void FBInterstitialAdBridgeCallback();

    public delegate void FBInterstitialAdBridgeErrorCallback(string error);

    internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);

    internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
}
