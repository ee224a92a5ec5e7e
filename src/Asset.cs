/*
 * Plain data records for cached files: Asset names a source URL, LocalAsset a local file name with
 * a streaming-asset flag.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
public class Asset {
    public string srcUrl;
    /// <summary>
    /// Defaults to empty, not null.
    /// </summary>
    public string forceLocalFileName = string.Empty;
    public DateTime timeCreated;
    public bool isExpirable;
}
public class LocalAsset {
    public string fileName;
    public DateTime timeCreated;
    public bool isExpirable;
    public bool isAsStreamingAsset;
}
