/*
 * Same Store, Asset and entry shapes as OurGamesResponse, redeclared as separate types here, but
 * the payload carries one item rather than a list, alongside a type string.
 */
using System;
using UnityEngine;

namespace PromoteWelsanoGames
{
    [Serializable]
    public class Store
    {
        public string android;
        public string ios;
    }

    [Serializable]
    public class Asset
    {
        public string src;
        public string type;
    }

    [Serializable]
    public class Item
    {
        public string name;
        public string logo;
        public string button;
        public string url;
        public Asset asset;
        public Store store;
    }

    [Serializable]
    public class Payload
    {
        public string type;
        /// <summary>
        /// Stays null if the reply omits item.
        /// </summary>
        public Item item;
    }

    [Serializable]
    public class RootObject: poco.BaseRootObject
    {
        public Payload payload;
    }
}
