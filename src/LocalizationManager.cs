/*
 * Provides a lazily created singleton that looks up localized strings in a dictionary fetched from
 * AssetCache for the current locale code. The dictionary is loaded on the first lookup. It is
 * dropped whenever ActionEvents.OnLanguageChanged fires, so the next lookup reloads it for the new
 * locale.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class LocalizationManager : MonoBehaviour {

    private static LocalizationManager _instance;
    private Dictionary<string, string> localTextDictionary;

    /* Private Constructor
    */
    private LocalizationManager() {
    }

    /* Singleton Instance accessor
    */
    public static LocalizationManager SharedInstance {
        get {
            if (_instance == null) {
                // AddComponent runs Awake here, which subscribes to language changes;
                // DontDestroyOnLoad keeps the object across scene loads.
                _instance = new GameObject("_LocalizationManager").AddComponent<LocalizationManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    void Awake() {
        ActionEvents.OnLanguageChanged += HandleOnLanguageChanged;
    }

    /* Returns true if the dictionary is loaded
    */
    public bool IsDictionaryLoaded() {
        return localTextDictionary != null;
    }

    /* Returns the loaded value for the given key
     * returns the key itself if no value is found
     */
    public string GetValueForKey(string key, bool shouldCapitalize = false) {

        if (localTextDictionary == null) {
            // The resource name is this prefix followed by the locale code; if the load yields
            // null, the next call tries again.
            localTextDictionary = AssetCache.instance.GetDictionaryForJSON("game_json_localize_" + Utils.GetLocaleCode());
        }


        if (key != null) {
            string value;

            // A missing dictionary takes the same path as a missing entry, returning the key
            // itself; capitalizing uses the current culture's ToUpper.
            if (localTextDictionary != null && localTextDictionary.TryGetValue(key, out value)) {
                if (shouldCapitalize) {
                    value = value.ToUpper();
                }
                return value;
            } else {
                Debug.LogWarning("Localization Text for key: " + key + " is missing.");
                return key;
            }


        } else {
            Debug.LogWarning("Key sent to LocalizationManager.GetValueForKey is null");
            // A null key yields the fixed placeholder missing_key, never null.
            return "missing_key";
        }
    }

    void HandleOnLanguageChanged() {
        // Clearing rather than reloading defers the fetch until a string is actually needed.
        localTextDictionary = null;
    }
}
