/*
 * Serializable shapes for a reply listing entries, each with name, logo, button text, url, an
 * Asset (src plus type) and android and ios store strings. The payload's type string sits beside
 * the list. Any entry lacking asset or store leaves that field null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OurGamesResponse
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
    public class Items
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
        public List<Items> items;
    }

    [Serializable]
    public class RootObject: poco.BaseRootObject
    {
        public Payload payload;
    }

}
