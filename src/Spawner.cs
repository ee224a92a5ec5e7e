using UnityEngine;
using System.Collections;
	
/// <summary>
/// Pools the prefabs listed in caches. Objects spawned from a cache are deactivated on Destroy
/// instead of being destroyed.
/// </summary>
public class Spawner : MonoBehaviour
{
	
	public static Spawner spawner; // Creates a static instance of the Spawner.
	public ObjectCache[] caches; // a list of ObjectCache objects, that can build individual 				// caches for each type of object. just needs a prefab to be dropped in.
	public Hashtable activeCachedObjects; // the object pool is a hash table of the active game 									// objects.
 
 
	// Use this for initialization
	void Awake () 
	{
		// Only one Spawner is reachable through the static field, and the last one to run Awake
		// replaces any earlier one.
		spawner = this; // initializes the Spawner
		int totalCacheSize = 0;
		for (int i = 0; i < caches.Length; i++)
		{
			caches[i].Initialize();  // runs initialize on each ObjectCache, checking for 					// errors.
			totalCacheSize += caches[i].cacheSize; // totals the cacheSize variable from each ObjectCache
		}
		// The capacity is the sum of all cache sizes; for example, caches of 10 and 5 give 15.
		activeCachedObjects = new Hashtable(totalCacheSize); // initializes the hastable. 
	}
	
	/// <summary>
	/// Spawn the specified prefab, position and rotation.
	/// </summary>
	/// <param name='prefab'>
	/// Prefab.
	/// </param>
	/// <param name='position'>
	/// Position.
	/// </param>
	/// <param name='rotation'>
	/// Rotation.
	/// </param>
	public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		ObjectCache selectedObjectCache = null;
		if (spawner)
		{
			// The loop has no break, so if two caches hold the same prefab, the last one is used.
			for (int i = 0; i < spawner.caches.Length; i++) // for each object in the list of ObjectCaches
			{
				if (spawner.caches[i].prefab == prefab)  // if the current ObjectCache being checked is=
														// the same as the prefab passed to the spawner
				{
					selectedObjectCache = spawner.caches[i];  // set the matching cache.
				}
			}
		}
		// A prefab with no cache, or a scene with no Spawner, falls back to plain Instantiate, and
		// that object is never tracked.
		if (selectedObjectCache == null)
		{
			return GameObject.Instantiate(prefab, position, rotation) as GameObject;
		} 
		GameObject spawnedGameObject = selectedObjectCache.GetNextObjectInCache();
		spawnedGameObject.transform.position = position;
		spawnedGameObject.transform.rotation = rotation;
		spawnedGameObject.SetActive(true);
		// Adding the key marks the object as pooled, and Destroy later checks for that key.
		spawner.activeCachedObjects[spawnedGameObject] = true;
		return spawnedGameObject;
	}
 
	/// <summary>
	/// Matches by prefab name, and leaves position and rotation wherever the cached object was last
	/// placed.
	/// </summary>
	public static GameObject Spawn(string prefabName)
	{
		ObjectCache selectedObjectCache = null;
		if (spawner)
		{
			for (int i = 0; i < spawner.caches.Length; i++)
			{
				if (spawner.caches[i].prefab.name == prefabName)
				{
					selectedObjectCache = spawner.caches[i];
				}
			}
		}
		GameObject spawnedGameObject = selectedObjectCache.GetNextObjectInCache();
		spawnedGameObject.SetActive(true);
		spawner.activeCachedObjects[spawnedGameObject] = true;
		return spawnedGameObject;
	}
 
	/// <summary>
	/// Keys are never removed, only set to false, so a pooled object is deactivated on every later
	/// call rather than destroyed.
	/// </summary>
	public static void Destroy(GameObject objectToDestroy)  // section that allows the "destroy" command to replace a object in the object pool. It does this by checking fi the scene has a spawner, the object is a cached object. Then it clears the object and registers the cleared object as false in the hashtable, or if it is false, the it passed the destroy command on to a real destroy command.
	{
		if (spawner && spawner.activeCachedObjects.ContainsKey(objectToDestroy))
		{
			objectToDestroy.SetActive(false);
			spawner.activeCachedObjects[objectToDestroy] = false;
		}
		else
		{
			// This must be qualified as Object.Destroy, because inside this class an unqualified
			// Destroy binds to this static method.
			Object.Destroy(objectToDestroy);
		}
	}
}
