/*
 * Ad placement choice; CUSTOM is 0, so an unset value reads as CUSTOM.
 */
namespace AudienceNetwork
{
    public enum AdPosition
    {
        CUSTOM,
        TOP,
        BOTTOM
    }
}
