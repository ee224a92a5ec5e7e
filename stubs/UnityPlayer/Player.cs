// Unity player stand-in: starts the scene and runs the typed commands (look, do, set, key, tap,
// wait, quit) against the live game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityPlayer
{
    public class Player
    {
        static readonly Assembly GameAssembly = typeof(GameManager).Assembly;
        public GameObject Root { get; private set; }
        /// <summary>Engine time until which typed commands wait (the wait command).</summary>
        public float WaitUntil { get; private set; }

        /// <summary>Builds the scene and activates its root: Awake runs; the frames are the host's to run.</summary>
        public void Start()
        {
            Root = Scene.Build();
            Root.SetActive(true);
        }

        /// <summary>Runs one command line; false when it asks to quit.</summary>
        public bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                switch (words[0])
                {
                    case "look": Look(); break;
                    case "do": Do(rest); break;
                    case "set": SetField(rest); break;
                    case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
                    case "tap": if (GamePlayScreen.instance.isActiveAndEnabled) GamePlayScreen.instance.OnPointerClick(new PointerEventData()); break;
                    case "wait": WaitUntil = UnityEngine.Time.time + float.Parse(rest, CultureInfo.InvariantCulture); break;
                    case "quit": return false;
                    default: Say("Unknown command: " + words[0]); break;
                }
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
                Say("Command failed: " + e.GetType().Name + ": " + e.Message);
            }
            return !EngineHost.QuitRequested;
        }

        static void Say(string text) { EngineHost.Print(text); }

        /// <summary>"Type" or "Type#n": the screen's instance, or the n-th active object with that component.</summary>
        static Component Find(string spec)
        {
            string[] parts = spec.Split('#');
            Type type = GameAssembly.GetTypes().FirstOrDefault(t => t.Name == parts[0] && typeof(Component).IsAssignableFrom(t))
                        ?? throw new ArgumentException("No component type " + parts[0]);
            Component[] live = UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().ToArray();
            if (parts.Length > 1)
            {
                int n = int.Parse(parts[1]);
                if (n < 1 || n > live.Length) throw new ArgumentException("There are " + live.Length + " active " + type.Name);
                return live[n - 1];
            }
            object single = type.GetField("instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
            if (single is Component c && c) return c;
            return live.FirstOrDefault() ?? (Component)UnityEngine.Object.FindObjectsOfType(type, true).FirstOrDefault()
                   ?? throw new ArgumentException("No " + type.Name + " in the scene");
        }

        void Do(string rest)
        {
            string[] words = rest.Split(new[] { ' ' }, 2);
            int dot = words[0].LastIndexOf('.');
            Component target = Find(words[0].Substring(0, dot));
            string name = words[0].Substring(dot + 1);
            string[] args = words.Length > 1 ? words[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == name && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional))
                .OrderBy(m => m.GetParameters().Length).FirstOrDefault()
                ?? throw new ArgumentException("No public method " + target.GetType().Name + "." + name + " taking " + args.Length + " arguments");
            ParameterInfo[] ps = method.GetParameters();
            object[] values = ps.Select((p, i) => i < args.Length ? Convert(target, args[i], p.ParameterType) : p.DefaultValue).ToArray();
            method.Invoke(target, values);
        }

        static object Convert(Component target, string text, Type type)
        {
            if (typeof(Component).IsAssignableFrom(type)) return FieldOf(target, text);
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return text == "on" || text == "true" || text == "1";
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static object FieldOf(object target, string name)
        {
            FieldInfo f = Scene.FindField(target.GetType(), name) ?? throw new ArgumentException("No field " + name + " on " + target.GetType().Name);
            return f.GetValue(target);
        }

        /// <summary>Types into an input field or sets a toggle on or off.</summary>
        void SetField(string rest)
        {
            string[] words = rest.Split(new[] { ' ' }, 2);
            int dot = words[0].LastIndexOf('.');
            object field = FieldOf(Find(words[0].Substring(0, dot)), words[0].Substring(dot + 1));
            string value = words.Length > 1 ? words[1] : "";
            if (field is InputField input)
            {
                if (input.text == value) return;
                input.text = value;
                input.onValueChanged.Invoke(value);
            }
            else if (field is Toggle toggle) toggle.isOn = value == "on";
            else if (field is Text text) text.text = value;
            else throw new ArgumentException(words[0] + " is neither an input field nor a toggle");
        }

        /// <summary>Prints what is on screen: every active object under the canvas and the game view that shows something.</summary>
        public void Look()
        {
            foreach (string top in new[] { "UICanvas", "GameView" })
            {
                Transform canvas = Root.transform.Find(top);
                foreach (Transform screen in canvas)
                {
                    if (!screen.gameObject.activeInHierarchy) continue;
                    Say("[" + screen.name + "]");
                    Describe(screen, "");
                }
            }
        }

        // The last three parts of a path, without the frames that only hold a field's object.
        static string Short(string path)
        {
            string[] parts = path.Split('/').Where(p => !p.EndsWith("Frame")).ToArray();
            return (parts.Length > 3 ? ".../" : "") + string.Join("/", parts.Skip(Math.Max(0, parts.Length - 3)));
        }

        static void Describe(Transform t, string path)
        {
            foreach (Transform child in t)
            {
                if (!child.gameObject.activeInHierarchy) continue;
                if (child.GetComponent<CanvasGroup>() is CanvasGroup hidden && hidden.alpha <= 0) continue;
                string here = path.Length == 0 ? child.name : path + "/" + child.name;
                var sb = new StringBuilder();
                if (child.GetComponent<Text>() is Text text && !string.IsNullOrEmpty(text.text)) sb.Append(" text=\"" + text.text.Replace("\n", "\\n") + "\"");
                if (child.GetComponent<InputField>() is InputField input) sb.Append(" input=\"" + input.text + "\"");
                if (child.GetComponent<Toggle>() is Toggle toggle) sb.Append(" toggle=" + (toggle.isOn ? "on" : "off"));
                if (child.GetComponent<Image>() is Image image && image.sprite != null) sb.Append(" sprite=" + image.sprite.name);
                if (child.GetComponent<Graphic>() is Graphic graphic && graphic.color != Color.white && (sb.Length > 0 || graphic is Image)) sb.Append(" color=" + graphic.color);
                if (child.GetComponent<SpriteRenderer>() is SpriteRenderer sr && sr.sprite != null) sb.Append(" sprite=" + sr.sprite.name);
                foreach (Behaviour effect in child.GetComponents<Behaviour>())
                    if (effect.enabled && effect.GetType().Namespace == "UnityStandardAssets.ImageEffects") sb.Append(" effect=" + effect.GetType().Name);
                if (child.GetComponent<ParticleSystem>() != null) sb.Append(" particles");
                if (child.GetComponent<Spine.Unity.SkeletonAnimation>() is Spine.Unity.SkeletonAnimation anim) sb.Append(" animation=" + anim.AnimationName);
                if (child.GetComponent<CanvasGroup>() is CanvasGroup group && group.alpha < 1) sb.Append(" alpha=" + group.alpha.ToString("0.##", CultureInfo.InvariantCulture));
                bool marker = child.childCount == 0 && child.GetComponents<Component>().Length == 1;
                if (sb.Length > 0 || marker) Say("  " + Short(here) + (sb.Length > 0 ? ":" + sb : ""));
                Describe(child, here);
            }
        }
    }
}
