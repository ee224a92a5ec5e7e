/*
 * Internal choice between two native formats; NativeAd is 0, the default.
 */
namespace AudienceNetwork
{
    internal enum NativeAdType
    {
        NativeAd,
        NativeBannerAd
    }
}
