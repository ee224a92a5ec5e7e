/*
 * Reply after a watched video: a message and a reduced Avatar (id, both energy counts,
 * chapter_id), redeclared apart from the Timer version.
 */
using System;

namespace RandomChestResponse.WatchVideo
{
    
    [Serializable]
    public class Payload
    {
        public string message;
        public Avatar avatar;
    }

    [Serializable]
    public class Avatar
    {
        public int id;
        public int energy_premium;
        public int energy_daily;
        public int chapter_id;
    }

    [Serializable]
    public class RootObject: poco.BaseRootObject
    {
        public Payload payload;
    }
}
