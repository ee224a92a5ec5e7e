/*
 * Serializable reply carrying only a message, and a request body carrying only an email address.
 */
using System;

namespace RecoverPasswordResponse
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
    
    [Serializable]
    public class InputParams {
        public string email;
    }
}
