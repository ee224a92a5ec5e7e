// Stand-in for Crystal's SafeArea asset: the simulated device the game selects.
using UnityEngine;

namespace Crystal
{
    public class SafeArea : MonoBehaviour
    {
        public enum SimDevice { None, iPhoneX, iPhoneXsMax, Pixel3XL_LSL, Pixel3XL_LSR }
        public static SimDevice Sim = SimDevice.None;
    }
}
