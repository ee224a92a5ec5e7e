// Stand-in for UnityEngine's assets and renderers: textures (PNG/JPEG decoded with StbImageSharp),
// sprites, materials, cameras, sprite renderers, audio (sounds played are printed), Canvas parts and
// Resources (src/Resources files and a table of prefabs). Renderers draw nothing; they hold what the game sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32, ARGB32, RGB24 }
    public enum RenderTextureFormat { ARGB32, Default }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
        /// <summary>
        /// Only the image size is kept and no pixels are stored, where Unity's LoadImage fills the
        /// texture with the decoded pixels.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                width = image.Width; height = image.Height;
                return true;
            }
            catch (Exception) { return false; }
        }
        /// <summary>
        /// Nothing is copied, where Unity's ReadPixels reads from the active render target into the
        /// texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTextureFormat format { get; private set; }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.format = format; }
        public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format) { return new RenderTexture(width, height, depth, format); }
        public static void ReleaseTemporary(RenderTexture texture) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, where Unity's Shader.Find returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        /// <summary>
        /// The bounds are centred on the origin whatever pivot Create was given, which Unity does
        /// only for a centred pivot.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture?.name };
        }
    }

    public class TextAsset : Object
    {
        public string text { get; set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any camera found is returned, where Unity's Camera.main returns the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
        public float orthographicSize = 5f;
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = orthographicSize * 2 / Screen.height;
            Vector3 camera = transform.position;
            return new Vector3(camera.x + (position.x - Screen.width / 2f) * unitsPerPixel, camera.y + (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// isPlaying follows only whether the object is active, and Play and Stop do nothing, where
        /// in Unity it follows Play and Stop.
        /// </summary>
        public bool isPlaying { get { return gameObject.activeInHierarchy; } }
        public void Play() { }
        public void Stop() { }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        /// <summary>A clip for a sound file (the stand-in does not decode it; it is played by name).</summary>
        public static AudioClip FromFile(string path) { return new AudioClip { name = Path.GetFileNameWithoutExtension(path) }; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            EngineHost.Print("Sound: " + clip.name + (loop ? " (loop)" : "") + " volume " + volume.ToString("0.##"));
        }
        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null) EngineHost.Print("Sound: " + oneShot.name + " volume " + volume.ToString("0.##"));
        }
        public void Stop()
        {
            if (isPlaying && clip != null) EngineHost.Print("Sound stopped: " + clip.name);
            isPlaying = false;
        }
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class CanvasRenderer : Component
    {
        float alpha = 1f;
        public void SetAlpha(float value) { alpha = value; }
        public float GetAlpha() { return alpha; }
    }

    /// <summary>Reads src/Resources (or GAME_RESOURCES_PATH) and the prefabs the scene registers.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };
        static readonly string[] soundExtensions = { ".wav", ".ogg", ".mp3" };

        public static void RegisterPrefab(string path, Object prefab) { prefabs[path] = prefab; }
        internal static void ClearPrefabs() { prefabs.Clear(); }

        public static string Folder
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_RESOURCES_PATH");
                if (!string.IsNullOrEmpty(p)) return p;
                for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return Path.Combine(d.FullName, "src", "Resources");
                return Path.Combine(AppContext.BaseDirectory, "Resources");
            }
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        static Object Load(string path, Type type)
        {
            if (prefabs.TryGetValue(path, out Object prefab)) return type.IsInstanceOfType(prefab) ? prefab : null;
            string key = type.Name + ":" + path;
            if (loaded.TryGetValue(key, out Object cached)) return cached;
            Object result = null;
            string file = imageExtensions.Concat(soundExtensions).Select(e => Path.Combine(Folder, path + e)).FirstOrDefault(File.Exists);
            if (file != null && imageExtensions.Contains(Path.GetExtension(file)) && (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Object)))
            {
                var texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file) };
                if (texture.LoadImage(File.ReadAllBytes(file)))
                    result = type == typeof(Texture2D) ? (Object)texture : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
            }
            else if (file != null && soundExtensions.Contains(Path.GetExtension(file)) && (type == typeof(AudioClip) || type == typeof(Object)))
                result = AudioClip.FromFile(file);
            if (result != null) loaded[key] = result;
            return result;
        }
    }
}
