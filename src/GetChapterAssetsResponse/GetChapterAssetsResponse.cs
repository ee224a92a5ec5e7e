using System;
using System.Collections.Generic;

namespace GetChapterAssetsResponse
{
    /// <summary>
    /// token is the asset cache key the story's place and media tokens name.
    /// </summary>
    [Serializable]
    public class AssetItem
    {
        public string token;
        public string url;
    }

    [Serializable]
    public class Npc
    {
        public List<AssetItem> items;
    }

    [Serializable]
    public class Place
    {
        public List<AssetItem> items;
    }

    [Serializable]
    public class Payload
    {
        public List<Npc> npcs;
        public List<Place> places;
    }

    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }
}
