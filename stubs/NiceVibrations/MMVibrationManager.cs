// Stand-in for MoreMountains NiceVibrations: the device's vibrator prints the pattern it is given.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        public static void AndroidVibrate(long[] pattern, int repeat = -1)
        {
            EngineHost.Print("Vibrate: " + string.Join(",", pattern ?? new long[0]));
        }
    }
}
