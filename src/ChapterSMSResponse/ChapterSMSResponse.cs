using System;
using System.Collections.Generic;

namespace ChapterSMSResponse
{
    [Serializable]
    public class SmsText
    {
        public string text;
    }

    /// <summary>
    /// type is "me" or "npc"; gender "male" picks the male label colour.
    /// </summary>
    [Serializable]
    public class Item
    {
        public string type;
        public List<SmsText> texts;
        public string name;
        public string gender;
    }

    [Serializable]
    public class Payload
    {
        public List<Item> items;
    }

    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }
}
