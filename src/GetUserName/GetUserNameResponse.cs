/*
 * Serializable shapes for a reply whose payload holds username and price strings, plus a request
 * body carrying only a username.
 */
using System;

namespace GetUserName
{
    [Serializable]
    public class Payload
    {
        public string username;
        public string price;
    }

    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class WelsanoChangeUserNameInputParams
    {
        public string username;
    }
}
