/*
 * Serializable reply for a chest timer: Payload carries an int timer, a reduced Avatar with only
 * id, both energy counts and chapter_id, and collectables each identified by id and path.
 */
using System;
using System.Collections.Generic;

namespace RandomChestResponse.Timer
{
    [Serializable]
    public class Collectable
    {
        public int id;
        public string path;
    }

    [Serializable]
    public class Payload
    {
        public int timer;
        public Avatar avatar;
        public List<Collectable> collectables;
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
