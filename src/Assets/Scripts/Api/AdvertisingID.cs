using UnityEngine;

namespace Assets.Scripts.Api
{
    /// <summary>
    /// The device's advertising id, asked once at start. Until the device answers it is empty, and
    /// the splash waits; a device that answers without an id gets its unique identifier instead.
    /// </summary>
    public static class AdvertisingID
    {
        private static string advertisingID = string.Empty;

        public static void Init()
        {
            Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string error) =>
            {
                advertisingID = string.IsNullOrEmpty(advertisingId) ? getDeviceID() : advertisingId;
            });
        }

        public static string getAdvertisingID()
        {
            return advertisingID;
        }

        public static string getDeviceID()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }
}
