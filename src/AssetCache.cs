/*
 * EnqueueResAndWait starts one Fetch per key, and each Fetch finishes through LoadClipIfSound,
 * which calls the per-asset callback. Fetch resolves the key to a file name, reuses an indexed
 * file, falls back to a bundled copy, and downloads only as a last resort. The key-to-file map
 * filled by Fetch is state shared with LoadSprite and GetDictionaryForJSON. Those two return null
 * for a key not fetched since start, even when its file is on disk. Awake must run before any
 * fetch because it loads the index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Downloads the game's art, sounds and localization into Application.persistentDataPath and
/// serves them by key. A file already cached is not downloaded again unless its asset is
/// expirable; a file bundled in StreamingAssets is read from there. The index of cached files is
/// kept in an XML file beside them.
/// </summary>
public class AssetCache : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last AssetCache to wake is the one every caller reaches.
    /// </summary>
    public static AssetCache instance;

    private const string INDEX_FILE_NAME = "asset_cache_index.xml";
    /// <summary>
    /// Compared with the URL's extension after lowercasing, so ".MP3" also counts as a sound.
    /// </summary>
    private static readonly string[] SOUND_EXTENSIONS = { ".wav", ".ogg", ".mp3" };

    /// <summary>
    /// Loaded once in Awake; every Remember rewrites the whole file from this list.
    /// </summary>
    private List<LocalAsset> index;
    /// <summary>
    /// Filled only by Fetch; ReadBytes gives null for any key missing here.
    /// </summary>
    private readonly Dictionary<string, string> fileNameByKey = new Dictionary<string, string>();
    private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// Filled only by LoadClipIfSound and never emptied, so a refetched sound replaces its clip
    /// only if decoding succeeds.
    /// </summary>
    private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        index = LoadIndex();
    }

    /// <summary>
    /// Fetches every asset of the set, reporting (key, assets done, all assets) after each, then
    /// calls onFinished; an empty set finishes at once.
    /// </summary>
    public void EnqueueResAndWait(Dictionary<string, Asset> assets, Action onFinished, Action<string, int, int> onProgress = null)
    {
        // The same set is shared by every callback of this call. With three assets, progress
        // reports (key,1,3), (key,2,3), (key,3,3), and finishEvent runs after the third.
        ActionSet set = new ActionSet { finishEvent = onFinished, progressEvent = onProgress, allCnt = assets.Count };
        if (set.allCnt == 0)
        {
            if (set.finishEvent != null)
                set.finishEvent();
            return;
        }

        foreach (KeyValuePair<string, Asset> pair in assets)
        {
            string key = pair.Key;
            // Completions arrive as files finish, so progress follows finishing order rather than
            // dictionary order. A cached non-sound asset completes inside Fetch, so finishEvent
            // can run before this loop ends.
            Fetch(key, pair.Value, () =>
            {
                set.progressCnt++;
                if (set.progressEvent != null)
                    set.progressEvent(key, set.progressCnt, set.allCnt);
                if (set.progressCnt == set.allCnt && set.finishEvent != null)
                    set.finishEvent();
            });
        }
    }

    public void EnqueueOneResAndWait(string key, string url, Action onFinished)
    {
        // One asset with no progress callback, no forced file name and not expirable.
        EnqueueResAndWait(new Dictionary<string, Asset> { { key, new Asset { srcUrl = url } } }, onFinished);
    }

    /// <summary>
    /// The image stored under the key, or null when there is none.
    /// </summary>
    public Sprite LoadSprite(string key)
    {
        Sprite sprite;
        if (sprites.TryGetValue(key, out sprite))
            return sprite;

        byte[] data = ReadBytes(key);
        if (data == null)
            return null;

        // The 2x2 size is a placeholder; LoadImage resizes the texture to the image. On
        // undecodable data nothing is cached, so later calls read the file again.
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(data))
            return null;
        texture.name = key;
        // Pivot at the centre, 100 pixels per world unit.
        sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
        sprites[key] = sprite;
        return sprite;
    }

    /// <summary>
    /// A JSON object of strings (the localization file) as a dictionary, or null when not loaded.
    /// </summary>
    public Dictionary<string, string> GetDictionaryForJSON(string key)
    {
        byte[] data = ReadBytes(key);
        if (data == null)
            return null;
        // The bytes are decoded as UTF-8 and parsed as a flat string-to-string object.
        return JsonConvert.DeserializeObject<Dictionary<string, string>>(System.Text.Encoding.UTF8.GetString(data));
    }

    /// <summary>
    /// The sound stored under the key, or null when there is none.
    /// </summary>
    public AudioClip LoadAudioClip(string key)
    {
        AudioClip clip;
        // Only clips already decoded during a fetch are returned; this never reads a file.
        return clips.TryGetValue(key, out clip) ? clip : null;
    }

    private void Fetch(string key, Asset asset, Action done)
    {
        // A forced name wins; otherwise the name comes from the URL, so two keys with the same URL
        // share one file.
        string fileName = !string.IsNullOrEmpty(asset.forceLocalFileName) ? asset.forceLocalFileName : Utils.UrlAsKey(asset.srcUrl);
        fileNameByKey[key] = fileName;
        // Drops the old sprite so LoadSprite rebuilds it from the file this fetch leaves.
        sprites.Remove(key);

        LocalAsset cached = index.Find(a => a.fileName == fileName);
        // An indexed file is reused only if it is not expirable and is either bundled or still on
        // disk. An expirable entry always goes on to the bundled check or a fresh download.
        if (cached != null && !cached.isExpirable && (cached.isAsStreamingAsset || File.Exists(LocalPath(fileName))))
        {
            LoadClipIfSound(key, asset.srcUrl, done);
            return;
        }

        if (BetterStreamingAssets.FileExists(fileName))
        {
            Remember(new LocalAsset { fileName = fileName, timeCreated = DateTime.Now, isAsStreamingAsset = true });
            LoadClipIfSound(key, asset.srcUrl, done);
            return;
        }

        // With nothing to download, done still runs so the set's count completes; ReadBytes later
        // finds no file.
        if (string.IsNullOrEmpty(asset.srcUrl))
        {
            done();
            return;
        }

        UnityWebRequest request = UnityWebRequest.Get(asset.srcUrl);
        request.SendWebRequest().completed += operation =>
        {
            if (request.result == UnityWebRequest.Result.Success)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllBytes(LocalPath(fileName), request.downloadHandler.data);
                Remember(new LocalAsset { fileName = fileName, timeCreated = DateTime.Now, isExpirable = asset.isExpirable });
            }
            else
            {
                // On failure the index is left alone and an older copy of the file stays usable.
                // LoadClipIfSound still runs, so done is always called.
                Debug.LogWarning("AssetCache: " + asset.srcUrl + " could not be downloaded: " + request.error);
            }
            LoadClipIfSound(key, asset.srcUrl, done);
        };
    }

    // Sounds are turned into clips once cached, so they can be played at once.
    private void LoadClipIfSound(string key, string url, Action done)
    {
        string extension = Path.GetExtension(url ?? string.Empty).ToLowerInvariant();
        string fileName = fileNameByKey[key];
        // Only files under persistentDataPath become clips, so a sound served from StreamingAssets
        // is not decoded here.
        if (Array.IndexOf(SOUND_EXTENSIONS, extension) < 0 || !File.Exists(LocalPath(fileName)))
        {
            done();
            return;
        }

        // AudioType.UNKNOWN lets Unity detect the format from the file itself.
        UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip("file://" + LocalPath(fileName), AudioType.UNKNOWN);
        request.SendWebRequest().completed += operation =>
        {
            AudioClip clip = DownloadHandlerAudioClip.GetContent(request);
            // A clip that fails to decode is not stored, but done still runs.
            if (clip != null)
            {
                clip.name = key;
                clips[key] = clip;
            }
            done();
        };
    }

    private byte[] ReadBytes(string key)
    {
        string fileName;
        if (!fileNameByKey.TryGetValue(key, out fileName))
            return null;

        LocalAsset cached = index.Find(a => a.fileName == fileName);
        if (cached != null && cached.isAsStreamingAsset)
            return BetterStreamingAssets.ReadAllBytes(fileName);

        string path = LocalPath(fileName);
        return File.Exists(path) ? File.ReadAllBytes(path) : null;
    }

    private void Remember(LocalAsset asset)
    {
        // Removing first keeps a single index entry per file name.
        index.RemoveAll(a => a.fileName == asset.fileName);
        index.Add(asset);
        SaveIndex();
    }

    private static string LocalPath(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, fileName);
    }

    private static string IndexPath()
    {
        return LocalPath(INDEX_FILE_NAME);
    }

    private static List<LocalAsset> LoadIndex()
    {
        if (!File.Exists(IndexPath()))
            return new List<LocalAsset>();
        // An unreadable index starts empty. Its files stay on disk but count as uncached, so they
        // are fetched again unless bundled.
        try
        {
            using (FileStream stream = File.OpenRead(IndexPath()))
                return (List<LocalAsset>)new XmlSerializer(typeof(List<LocalAsset>)).Deserialize(stream);
        }
        catch (Exception e)
        {
            Debug.LogWarning("AssetCache: index unreadable, starting empty: " + e.Message);
            return new List<LocalAsset>();
        }
    }

    private void SaveIndex()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        // File.Create truncates any old index before it is written.
        using (FileStream stream = File.Create(IndexPath()))
            new XmlSerializer(typeof(List<LocalAsset>)).Serialize(stream, index);
    }
}
