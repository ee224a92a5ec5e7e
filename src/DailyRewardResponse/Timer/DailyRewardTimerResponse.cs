using System;

namespace DailyRewardResponse.Timer
{
    /// <summary>
    /// timer is the seconds left before the daily chest opens; zero or less means it is ready.
    /// </summary>
    [Serializable]
    public class Payload
    {
        public int timer;
    }

    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }
}
