/*
 * Switches this object's scale and world position between a landscape preset and a portrait
 * preset. Start records the current resolution and applies a preset. Update compares it every
 * frame and reapplies a preset only when it has changed.
 */
using UnityEngine;
namespace Assets.Scripts.GamePlay {
    class GameSceneViewResizer : MonoBehaviour {
        Resolution res;
        Vector3 landscapeScale = new Vector3(1.06f, 1.06f, 1f);
        Vector3 landscapePosition = new Vector3(0f, 0.4f, 0f);
        Vector3 portraitScale = new Vector3(1f, 1f, 1f);
        Vector3 portraitPosition = new Vector3(0f, 0f, 0f);

        void Start() {
            res = Screen.currentResolution;
            RecalcRect();
        }
        void Update() {
            // Polling keeps the preset in step with rotations or resolution switches without an
            // event hook.
            if (!res.Equals(Screen.currentResolution)) {
                res = Screen.currentResolution;
                RecalcRect();
            }
        }
        void RecalcRect() {
            // A square resolution, where width equals height, counts as portrait.
            if (res.width > res.height) {
                transform.localScale = landscapeScale;
                transform.position = landscapePosition;
            }
            else {
                transform.localScale = portraitScale;
                transform.position = portraitPosition;
            }
        }
    }
}
