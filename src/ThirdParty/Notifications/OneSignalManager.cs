/*
 * Starts OneSignal push notifications through one lazily made shared object. Init passes APP_ID to
 * OneSignal.Initialize on the first call only: initialized is set before that call, so every later
 * call returns at once.
 */
namespace ThirdParty.Notifications
{
    /// <summary>
    /// Starts the OneSignal push notifications once, however often Init is called.
    /// </summary>
    public class OneSignalManager
    {
        public const string APP_ID = "00000000-0000-0000-0000-000000000000";

        private static OneSignalManager _instance;
        private bool initialized;

        private OneSignalManager()
        {
        }

        public static OneSignalManager SharedInstance
        {
            get
            {
                if (_instance == null)
                    _instance = new OneSignalManager();
                return _instance;
            }
        }

        public void Init()
        {
            if (initialized)
                return;
            initialized = true;
            OneSignal.Initialize(APP_ID);
        }
    }
}
