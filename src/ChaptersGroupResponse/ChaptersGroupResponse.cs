/*
 * Data classes for the chapter list answer under the poco envelope: named groups of chapters, one
 * separate chapter, and an optional promotion with per-platform store links. Field names match the
 * JSON keys they read.
 */
using System;
using System.Collections.Generic;

namespace ChaptersGroupResponse
{
    [Serializable]
    public class Locked
    {
        public bool parent;
    }

    [Serializable]
    public class Chapter
    {
        public int id;
        public string slug;
        public string title;
        public bool completed;
        public bool can_restart;
        public bool can_continue;
        public Locked locked;
    }

    [Serializable]
    public class Items
    {
        public string groupName;
        /// <summary>
        /// The name items is used twice: Payload.items lists the groups, and Items.items lists one
        /// group's chapters.
        /// </summary>
        public List<Chapter> items;
    }

    [Serializable]
    public class PromoteAsset
    {
        public string src;
        public string type;
    }

    [Serializable]
    public class Store
    {
        /// <summary>
        /// The field names match the strings RestApi.getPlatform returns, one link per platform.
        /// </summary>
        public string android;
        public string ios;
    }

    [Serializable]
    public class PromoteItem
    {
        public string button;
        public PromoteAsset asset;
        public string logo;
        public string name;
        public Store store;
        public string url;
    }

    [Serializable]
    public class Promote
    {
        public string type;
        public PromoteItem item;
    }

    [Serializable]
    public class Payload
    {
        public Chapter chapter;
        public List<Items> items;
        public Promote promote;
    }

    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }
}
