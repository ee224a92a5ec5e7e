using System;
using System.Collections.Generic;

namespace poco
{
    /// <summary>
    /// The envelope every server answer shares. errors starts empty, so an answer without the key
    /// has no errors; session and failback stay null when absent.
    /// </summary>
    [Serializable]
    public class BaseRootObject
    {
        public string status;
        public List<string> errors = new List<string>();
        public Session session;
        public Failback failback;

        [Serializable]
        public class Session
        {
            public bool expired;
            public SessionAvatar avatar;
        }

        [Serializable]
        public class SessionAvatar
        {
            public int id;
            public int chapter_id;
            public int energy_daily;
            public int energy_premium;
        }

        [Serializable]
        public class Failback
        {
            public bool logout;
        }
    }
}
