/*
 * Serializable reply holding a list of entries, each with id, name, a media string and an unlocked
 * flag that reads false when absent.
 */
using System;
using System.Collections.Generic;

namespace PicturePageResponse
{
    
    [Serializable]
    public class Items
    {
        public int id;
        public string name;
        public string media;
        public bool unlocked;
    }

    [Serializable]
    public class Payload
    {
        public List<Items> items;
    }

    [Serializable]
    public class RootObject: poco.BaseRootObject
    {
        public Payload payload;
    }
}
