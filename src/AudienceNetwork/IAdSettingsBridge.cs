namespace AudienceNetwork
{
    /// <summary>
    /// Internal settings bridge: three setters that each take one value, and a getter that returns
    /// a bidder token string.
    /// </summary>
    internal interface IAdSettingsBridge
    {
        void addTestDevice(string deviceID);
        void setUrlPrefix(string urlPrefix);
        void setIsChildDirected(bool childDirected);
        string getBidderToken();
    }
}
