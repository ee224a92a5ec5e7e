/*
 * Serializable reply whose payload carries only a message string.
 */
using System;

namespace PostContact
{
    [Serializable]
    public class Payload
    {
        public string message;
    }

    [Serializable]
    public class RootObject: poco.BaseRootObject
    {
        public Payload payload;
    }
}
