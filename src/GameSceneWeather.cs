/*
 * Shows and hides snow, rain and fire effect groups by toggling their parent GameObjects, driven
 * by a comparison of two weather states. The expected order is StartAdding, then SetWeather for
 * each weather function, then Anim_ApplyNewSceneView. StartAdding archives the current state and
 * clears it, and SetWeather fills it in again. Anim_ApplyNewSceneView hides groups that turned off
 * and shows groups that turned on. Showing waits one second if anything was hidden. CustomInit
 * clears both states and hides everything.
 */
using System;
using UnityEngine;
public class GameSceneWeather : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static GameSceneWeather instance;
    [SerializeField]
    ParticleSystem[] snow;
    [SerializeField]
    ParticleSystem[] rain;
    [SerializeField]
    ParticleSystem fire;

    GameObject snowParent, rainParent, fireParent;
    GameSceneWeatherState currState;
    GameSceneWeatherState prevState;
    class GameSceneWeatherState {
        public bool isWeatherRain, isWeatherSnow, isWeatherFire;
        public void CopyTo(GameSceneWeatherState t) {
            t.isWeatherRain = this.isWeatherRain;
            t.isWeatherSnow = this.isWeatherSnow;
            t.isWeatherFire = this.isWeatherFire;
        }
        public void Reset() {
            isWeatherRain = false;
            isWeatherSnow = false;
            isWeatherFire = false;
        }
    }

    void Awake() {
        instance = this;
        currState = new GameSceneWeatherState();
        prevState = new GameSceneWeatherState();

        // Snow and rain must each have at least one system, or this throws; only systems under the
        // parent of the first one, and of fire, are switched.
        snowParent = snow[0].transform.parent.gameObject;
        rainParent = rain[0].transform.parent.gameObject;
        fireParent = fire.transform.parent.gameObject;

        DisableAllEffects();
    }

    void DisableAllEffects() {
        snowParent.SetActive(false);
        rainParent.SetActive(false);
        fireParent.SetActive(false);
    }

    public void CustomInit() {
        currState.Reset();
        prevState.Reset();
        DisableAllEffects();
    }
    public void StartAdding() {
        // Archiving before clearing lets SetWeather rebuild the current state from scratch while
        // the diff still sees what was shown before.
        currState.CopyTo(prevState);
        currState.Reset();
    }

    public float Anim_ApplyNewSceneView() {
        float maxTime = 0f;

        // Only effects that were on and are now off get hidden; each fade returns 1 second, so
        // maxTime ends as 0 or 1.
        if (prevState.isWeatherFire == true && prevState.isWeatherFire != currState.isWeatherFire) {
            maxTime = Math.Max(maxTime, Anim_FadeOutFire());
        }
        if (prevState.isWeatherSnow == true && prevState.isWeatherSnow != currState.isWeatherSnow) {
            maxTime = Math.Max(maxTime, Anim_FadeOutSnow());
        }
        if (prevState.isWeatherRain == true && prevState.isWeatherRain != currState.isWeatherRain) {
            maxTime = Math.Max(maxTime, Anim_FadeOutRain());
        }

        // Example: going from rain to snow hides rain, and snow appears 1 second later; keeping
        // snow and adding fire shows fire at once and returns 0. The delayed call is looked up by
        // method name, so renaming it breaks the delay.
        if (maxTime > 0) {
            Invoke("Anim_OpenNewWeather", maxTime);
        } else {
            Anim_OpenNewWeather();
        }

        return maxTime;
    }

    float Anim_FadeOutFire() {
        fireParent.SetActive(false);
        return 1f;
    }
    float Anim_FadeOutSnow() {
        snowParent.SetActive(false);
        return 1f;
    }
    float Anim_FadeOutRain() {
        rainParent.SetActive(false);
        return 1f;
    }

    void Anim_FadeInFire() {
        fireParent.SetActive(true);
    }
    void Anim_FadeInSnow() {
        snowParent.SetActive(true);
    }
    void Anim_FadeInRain() {
        rainParent.SetActive(true);
    }

    void Anim_OpenNewWeather() {
        // Only effects that are on now and were off before get shown; effects on in both states
        // are left as they are.
        if (currState.isWeatherFire == true && prevState.isWeatherFire != currState.isWeatherFire) {
            Anim_FadeInFire();
        }
        if (currState.isWeatherSnow == true && prevState.isWeatherSnow != currState.isWeatherSnow) {
            Anim_FadeInSnow();
        }
        if (currState.isWeatherRain == true && prevState.isWeatherRain != currState.isWeatherRain) {
            Anim_FadeInRain();
        }
    }

    public void CleanForEndOfChapter() {
    }

    public void Anim_SceneAnimNew() {
    }

    public void EnableDisable(bool v) {
        gameObject.SetActive(v);
    }

    public void SetWeather(ChapterDataResponse.Function f) {
        // Parameters matching rain, snow or fire set that flag and other values are ignored; flags
        // are only set here and are cleared by StartAdding or CustomInit.
        for (var i = 0; i < f.parameters.Count; ++i) {
            var p = f.parameters[i];
            if (p.Equals("rain")) {
                currState.isWeatherRain = true;
            }
            if (p.Equals("snow")) {
                currState.isWeatherSnow = true;
            }
            if (p.Equals("fire")) {
                currState.isWeatherFire = true;
            }
        }
    }
}
