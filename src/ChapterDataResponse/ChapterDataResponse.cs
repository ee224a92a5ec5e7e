/*
 * Serializable shapes of one chapter answer from the server: the shared envelope plus a payload of
 * events (bank state, chapter state and the next chapter), the place token and a plan. The plan's
 * elements are the scene's entries, each with optional media, animation, inputs and up to ten
 * texts, alongside the plan's events, functions, filters, modes and npc id.
 */
using System;
using System.Collections.Generic;

namespace ChapterDataResponse
{
    /// <summary>
    /// next stays null when the server names no following chapter.
    /// </summary>
    [Serializable]
    public class EventChapter
    {
        public string state;
        public int? next;
    }

    /// <summary>
    /// bank is "consumable" when the player has run out of energy.
    /// </summary>
    [Serializable]
    public class Events
    {
        public string bank;
        public EventChapter chapter;
    }

    [Serializable]
    public class Place
    {
        public string token;
    }

    [Serializable]
    public class Media
    {
        public string token;
        public string image;
    }

    [Serializable]
    public class Anim
    {
        public string name;
    }

    [Serializable]
    public class InputItem
    {
        public string label;
    }

    /// <summary>
    /// Each slot stays null when absent; a present slot turns a speaking "me" element into a text
    /// input.
    /// </summary>
    [Serializable]
    public class Inputs
    {
        public InputItem a1;
        public InputItem a2;
        public InputItem a3;
        public InputItem a4;
        public InputItem a5;
    }

    [Serializable]
    public class TextItem
    {
        public string text;
        public int value;
    }

    /// <summary>
    /// The slots start as empty items, so an absent slot reads as a null text.
    /// </summary>
    [Serializable]
    public class Texts
    {
        public TextItem a1 = new TextItem();
        public TextItem a2 = new TextItem();
        public TextItem a3 = new TextItem();
        public TextItem a4 = new TextItem();
        public TextItem a5 = new TextItem();
        public TextItem a6 = new TextItem();
        public TextItem a7 = new TextItem();
        public TextItem a8 = new TextItem();
        public TextItem a9 = new TextItem();
        public TextItem a10 = new TextItem();
    }

    [Serializable]
    public class Element
    {
        public string type;
        public bool speaker;
        public string name;
        public string name_alias;
        public string gender;
        public string face;
        public bool zoom;
        public Media media;
        public Anim animation;
        public Inputs inputs;
        /// <summary>
        /// Created up front, so an element whose answer leaves out texts still holds empty items
        /// and texts.a1.text reads as null instead of throwing.
        /// </summary>
        public Texts texts = new Texts();

        public string DebugLog()
        {
            // Null parts print as empty text and the bool as True or False: type "dialog", name
            // "Ann", speaker true and no texts give "Element type: dialog name: Ann speaker: True
            // text: ". The null checks keep a texts or a1 set to null from throwing.
            return "Element type: " + type + " name: " + name + " speaker: " + speaker + " text: " + (texts != null && texts.a1 != null ? texts.a1.text : null);
        }
    }

    [Serializable]
    public class PlanEvent
    {
        public string name;
        public string file;
        /// <summary>
        /// Stays null when the answer has no parameters; unlike texts, the list is not created up
        /// front.
        /// </summary>
        public List<string> parameters;
    }

    [Serializable]
    public class Function
    {
        public string method;
        public List<string> parameters;
    }

    [Serializable]
    public class Plan
    {
        public List<Element> elements;
        public List<PlanEvent> events;
        public List<Function> functions;
        public List<string> filters;
        public List<string> modes;
        /// <summary>
        /// Stays 0 when the answer gives no npc_id.
        /// </summary>
        public int npc_id;
    }

    [Serializable]
    public class Payload
    {
        public Events events;
        public Place place;
        public Plan plan;
    }

    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class InputParamsAnswer
    {
        public string api;
    }
}
