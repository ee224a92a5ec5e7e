// Stand-in for BetterStreamingAssets: reads files of the StreamingAssets folder (Application.streamingAssetsPath).
using System.IO;
using UnityEngine;

public static class BetterStreamingAssets
{
    static string root;
    public static void Initialize() { root = Application.streamingAssetsPath; }
    /// <summary>
    /// This stub uses plain file reads; the real library also reads inside Android's APK.
    /// </summary>
    static string PathOf(string path) { return Path.Combine(root ?? Application.streamingAssetsPath, path); }
    public static bool FileExists(string path) { return File.Exists(PathOf(path)); }
    public static byte[] ReadAllBytes(string path) { return File.ReadAllBytes(PathOf(path)); }
    public static string ReadAllText(string path) { return File.ReadAllText(PathOf(path)); }
}
