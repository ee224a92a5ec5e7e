/*
 * Adds a FadeOut extension that runs a coroutine on the given MonoBehaviour to lower an
 * AudioSource's volume linearly to zero over roughly the given duration.
 */
using UnityEngine;
using System.Collections;

namespace UnityEngine {
    public static class AudioSourceExtensions {
        public static void FadeOut(this AudioSource a, MonoBehaviour mbParent, float duration) {
            mbParent.StartCoroutine(FadeOutCore(a, duration));
        }

        static IEnumerator FadeOutCore(AudioSource a, float duration) {
            float startVolume = a.volume;

            while (a.volume > 0) {
                // Example: volume 1 and duration 2 at 0.02-second frames drops 0.01 per frame,
                // reaching zero after about 100 frames.
                a.volume -= startVolume * Time.deltaTime / duration;

                yield return new WaitForEndOfFrame();
            }

            a.Stop();
            // Restoring the volume lets the next Play start at its former level.
            a.volume = startVolume;
        }
    }
}
