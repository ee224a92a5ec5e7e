using UnityEngine;

/// <summary>
/// One pool of the Spawner: cacheSize inactive copies of prefab, made by Initialize and handed
/// out in turn by GetNextObjectInCache.
/// </summary>
[System.Serializable]
public class ObjectCache
{
    public GameObject prefab;
    public int cacheSize = 10;

    private GameObject[] objects;
    private int cacheIndex = 0;

    public void Initialize()
    {
        objects = new GameObject[cacheSize];
        for (int i = 0; i < cacheSize; i++)
        {
            objects[i] = Object.Instantiate(prefab);
            objects[i].SetActive(false);
            objects[i].name = objects[i].name + i;
        }
    }

    /// <summary>
    /// The next inactive copy after the last one handed out; when every copy is in use, the oldest
    /// one is taken back.
    /// </summary>
    public GameObject GetNextObjectInCache()
    {
        for (int i = 0; i < cacheSize && objects[cacheIndex].activeSelf; i++)
            cacheIndex = (cacheIndex + 1) % cacheSize;

        // With every copy in use the index is back where it started, at the oldest one.
        GameObject obj = objects[cacheIndex];
        if (obj.activeSelf)
            Spawner.Destroy(obj);

        cacheIndex = (cacheIndex + 1) % cacheSize;
        return obj;
    }
}
