/*
 * Adapts up to three optional UI references between landscape and portrait layouts, polling the
 * resolution each frame in the same way as the game-scene resizer. The three are the canvas
 * scaler's width/height weighting, a uniform scale on one rect, and horizontal insets on another.
 * Any serialized reference left unset is skipped, so one component can drive any subset of them.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Assets.Scripts.Helpers {
    class ScreenSizeResize : MonoBehaviour {
        Resolution res;
        [SerializeField]
        CanvasScaler canvasScaler;
        [SerializeField]
        RectTransform rectTransform;
        [SerializeField]
        RectTransform rectTransformWidthOnly;

        void Start() {
            res = Screen.currentResolution;
            RecalcRect();
        }
        void Update() {
            if (!res.Equals(Screen.currentResolution)) {
                res = Screen.currentResolution;
                RecalcRect();
            }
        }
        void RecalcRect() {
            if (canvasScaler != null) {
                if (res.width > res.height) {
                    // Here 0 matches width and 1 matches height, so landscape leans 60% toward
                    // height while portrait matches width fully.
                    canvasScaler.matchWidthOrHeight = 0.6f;
                } else {
                    canvasScaler.matchWidthOrHeight = 0f;
                }
            }

            if (rectTransform != null) {
                if (res.width > res.height) {
                    // In landscape this rect shrinks to 80% in x and y.
                    rectTransform.localScale = new Vector2(0.8f, 0.8f);
                } else {
                    rectTransform.localScale = new Vector2(1f, 1f);
                }
            }

            if (rectTransformWidthOnly != null) {
                if (res.width > res.height) {
                    // Offsets are relative to the anchors, so this moves the left edge 200 units
                    // right and the right edge 200 units left; portrait clears both insets.
                    rectTransformWidthOnly.offsetMin = new Vector2(200f, 0f);
                    rectTransformWidthOnly.offsetMax = new Vector2(-200f, 0f);
                } else {
                    rectTransformWidthOnly.offsetMin = new Vector2(0f, 0f);
                    rectTransformWidthOnly.offsetMax = new Vector2(0f, 0f);
                }
            }
        }
    }
}
