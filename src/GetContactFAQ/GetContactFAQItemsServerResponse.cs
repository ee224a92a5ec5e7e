/*
 * Serializable data shapes: RootObject wraps a Payload holding a list of Item records (id, name,
 * description, show_button), and InputParams carries a single token string for the request.
 */
using System;

namespace GetContactFAQ {
    [Serializable]
    public class Item
    {
        public int id;
        public string name;
        public string description;
        public bool show_button;
    }

    [Serializable]
    public class Payload
    {
        public System.Collections.Generic.List<Item> items;
    }

    [Serializable]
    public class RootObject: poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class InputParams
    {
        public string token;
    }
}
