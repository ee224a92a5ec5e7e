// Stand-in for the OneSignal push-notification SDK: the init call is printed.
using UnityEngine;

public static class OneSignal
{
    public static bool Initialized { get; private set; }
    public static void Initialize(string appId)
    {
        Initialized = true;
        EngineHost.Print("OneSignal: initialized " + appId);
    }
}
