/*
 * Stages a scene of up to three character slots over a background, with camera filters, by
 * comparing two snapshots of what should be on screen. A caller begins a batch with StartAdding,
 * which moves the current snapshot into the previous one and clears it, fills the current one
 * through the setters, then calls Anim_ApplyNewSceneView. That call first closes what went away
 * (departing characters, the old background, zoom and filters) and waits for the longest counted
 * closing time. It then opens the new background and filters, and after the background fade-in it
 * spawns or fades in the new characters, returning that total delay. A slot holds either a sprite
 * on a fixed imgCharacter object or a Spine figure instantiated from Resources. Phases and effect
 * loops are chained with DOTween tweens and with method names passed as strings to Invoke, so
 * renaming those methods silently breaks the schedule.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;
using UnityEngine.Rendering;
using Spine.Unity;
using System;

public class GameSceneView : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; CleanForEndOfChapter also reaches itself through it.
    /// </summary>
    public static GameSceneView instance;
   
    /// <summary>
    /// One snapshot of the scene: characters by slot, zoom, focus, filter flags, background and
    /// face. Two of these are kept and compared field by field to decide what to animate.
    /// </summary>
    private class GameSceneViewState
    {
        /// <summary>
        /// Also the index the next AddCharacterImage or AddCharacterAnimation writes to, so it must
        /// stay below 3 before each add.
        /// </summary>
        public int numberOfCharacters;
        /// <summary>
        /// Slot index of the zoomed character, or -1 for no zoom.
        /// </summary>
        public int zoomed;
        /// <summary>
        /// Name of the character the view scrolls to and makes speak; empty when none.
        /// </summary>
        public string chFocus;
        /// <summary>
        /// Slot index is the screen position: a character focused in slot n is slid so that it
        /// lands on slot 1's recorded position. Reset stores empty strings here, and later code
        /// calls Equals and Length on these entries without null checks.
        /// </summary>
        public string[] chName = new string[3];
        public string[] animations = new string[3];
        public Sprite[] sp = new Sprite[3];
        public bool[] isAnim = new bool[3];

        public bool filterBlack;
        public bool filterBlackAndWhite;
        public bool filterBlood;
        public bool filterFlashback;
        public bool filterBlur;
        public bool filterTrauma;
        public bool filterDrunk;
        public bool filterDemoniac;
        public bool filterThought;
        public bool isSceneFadeInEffect;

        public bool hideCharacterShowVoice;

        public Sprite spBackground;

        public string face;

        /// <summary>
        /// Copies element by element into the target's own arrays rather than handing over array
        /// references, so resetting this snapshot afterwards leaves the target intact. Sprites are
        /// copied as references.
        /// </summary>
        public void CopyTo(GameSceneViewState t)
        {
            t.numberOfCharacters = this.numberOfCharacters;
            t.zoomed = this.zoomed;
            t.chName[0] = this.chName[0];
            t.chName[1] = this.chName[1];
            t.chName[2] = this.chName[2];
            t.sp[0] = this.sp[0];
            t.sp[1] = this.sp[1];
            t.sp[2] = this.sp[2];
            t.animations[0] = this.animations[0];
            t.animations[1] = this.animations[1];
            t.animations[2] = this.animations[2];
            t.isAnim[0] = this.isAnim[0];
            t.isAnim[1] = this.isAnim[1];
            t.isAnim[2] = this.isAnim[2];
            t.chFocus = this.chFocus;
            t.filterBlack = this.filterBlack;
            t.filterBlackAndWhite = this.filterBlackAndWhite;
            t.filterBlood = this.filterBlood;
            t.filterFlashback = this.filterFlashback;
            t.filterBlur = this.filterBlur;
            t.filterTrauma = this.filterTrauma;
            t.filterDrunk = this.filterDrunk;
            t.filterDemoniac = this.filterDemoniac;
            t.filterThought = this.filterThought;
            t.hideCharacterShowVoice = this.hideCharacterShowVoice;
            t.spBackground = this.spBackground;
            t.isSceneFadeInEffect = this.isSceneFadeInEffect;
            t.face = this.face;

        }

        /// <summary>
        /// Returns to an empty scene with no zoom, no filters and no background. Names and face
        /// become empty strings, not null, which the string comparisons elsewhere depend on.
        /// </summary>
        public void Reset()
        {
            numberOfCharacters = 0;
            zoomed = -1;
            chName[0] = string.Empty;
            chName[1] = string.Empty;
            chName[2] = string.Empty;
            chFocus = string.Empty;
            sp[0] = null;
            sp[1] = null;
            sp[2] = null;
            animations[0] = null;
            animations[1] = null;
            animations[2] = null;
            isAnim[0] = false;
            isAnim[1] = false;
            isAnim[2] = false;
            filterBlack = false;
            filterBlackAndWhite = false;
            filterBlood = false;
            filterFlashback = false;
            filterBlur = false;
            filterTrauma = false;
            filterDrunk = false;
            filterDemoniac = false;
            filterThought = false;
            hideCharacterShowVoice = false;
            spBackground = null;
            isSceneFadeInEffect = false;
            face = string.Empty;
        }
    }

    /// <summary>
    /// StartAdding moves currState into prevState before each batch; every animation step compares
    /// the two, so a change plays only when the two differ.
    /// </summary>
    private GameSceneViewState currState;
    private GameSceneViewState prevState;

    public GameObject imgBackground;
    public GameObject imgBackgroundBlurred;
    /// <summary>
    /// Needs exactly three entries, each with a SpriteRenderer; slot indices 0 to 2 are used
    /// throughout without bounds checks.
    /// </summary>
    public GameObject[] imgCharacter;

    private SpriteRenderer sprBackground;
    private SpriteRenderer sprBackgroundBlurred;

    public SpriteRenderer sprBlood;

    public Camera camera;
    public UnityStandardAssets.ImageEffects.Grayscale cameraGrayscale;
    public UnityStandardAssets.ImageEffects.SepiaTone cameraSepiaTone;
    /// <summary>
    /// Filled in Awake from every ColorCorrectionCurves component on the camera, in component
    /// order. Index 0 is driven by the flashback filter and index 1 by the blood filter, so the
    /// camera needs at least two.
    /// </summary>
    private ColorCorrectionCurves[] cameraColorCorrectionCurves;
    public UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration cameraVignetteAndChromaticAberration;
    public UnityStandardAssets.ImageEffects.BlurOptimized cameraBlurOptimized;
    public UnityStandardAssets.ImageEffects.BloomOptimized cameraBloomOptimized;

    private const float TIME_NEW_BACKGROUND_FADEIN_TIME = 2.0f;
    private const float TIME_OLD_BACKGROUND_FADEOUT_TIME = 2.0f;

    /// <summary>
    /// Scale used for an image slot whose sprite or texture is missing.
    /// </summary>
    private const float SCALE_CHARACTERS_FACTOR = 0.85f;

    private const float ANIM_TIME_CHARACTER_FADE_IN = 1.0f;
    private const float ANIM_TIME_CHARACTER_FADE_OUT = 0.3f;
    private const float ANIM_TIME_CHARACTER_MOVE_IN = 1.0f;
    private const float ANIM_TIME_ZOOM_IN = 0.7f;

    /// <summary>
    /// Starting scales for image slots and Spine figures. Zoom multiplies them by 1.32, and
    /// zoom-out returns to them.
    /// </summary>
    private const float STATIC_CHARACTER_BASE_SCALE = 0.86f;
    private const float ANIMATION_CHARACTER_BASE_SCALE = 0.58f;

    /// <summary>
    /// Holds the Spine figure of each animated slot; null for image slots, and set to null again
    /// when a figure is destroyed.
    /// </summary>
    private SkeletonAnimation[] animCharacter;
    private SpriteRenderer[] spRenderer;
    /// <summary>
    /// World positions of the three image objects, captured once by the first CustomInit;
    /// scrolling, zoom-out and image placement all measure from them.
    /// </summary>
    private Vector3[] baseLocCharacter = new Vector3[3];
    /// <summary>
    /// Rewritten per slot in Anim_SceneAnimNew from each new sprite's texture height, so ZoomIn,
    /// ZoomOut and ApplyZoomImmediately scale relative to the current sprite.
    /// </summary>
    private Vector3[] baseScale = new Vector3[3] { new Vector3(STATIC_CHARACTER_BASE_SCALE, STATIC_CHARACTER_BASE_SCALE, 1.0f), new Vector3(STATIC_CHARACTER_BASE_SCALE, STATIC_CHARACTER_BASE_SCALE, 1.0f), new Vector3(STATIC_CHARACTER_BASE_SCALE, STATIC_CHARACTER_BASE_SCALE, 1.0f) };
    private Vector3[] baseAnimScale = new Vector3[3] { new Vector3(ANIMATION_CHARACTER_BASE_SCALE, ANIMATION_CHARACTER_BASE_SCALE, 1.0f), new Vector3(ANIMATION_CHARACTER_BASE_SCALE, ANIMATION_CHARACTER_BASE_SCALE, 1.0f), new Vector3(ANIMATION_CHARACTER_BASE_SCALE, ANIMATION_CHARACTER_BASE_SCALE, 1.0f) };

    /// <summary>
    /// Creates both snapshots and caches renderers. It then deactivates its own GameObject, so the
    /// view stays hidden until EnableDisable(true) is called. The blurred background starts
    /// inactive as well.
    /// </summary>
    void Awake()
    {
        instance = this;
        currState = new GameSceneViewState();
        prevState = new GameSceneViewState();

        animCharacter = new SkeletonAnimation[3];
        spRenderer = new SpriteRenderer[3];

        spRenderer[0] = imgCharacter[0].GetComponent<SpriteRenderer>();
        spRenderer[1] = imgCharacter[1].GetComponent<SpriteRenderer>();
        spRenderer[2] = imgCharacter[2].GetComponent<SpriteRenderer>();

        sprBackground = imgBackground.GetComponent<SpriteRenderer>();
        sprBackgroundBlurred = imgBackgroundBlurred.GetComponent<SpriteRenderer>();

        EnableDisable(false);
        imgBackgroundBlurred.gameObject.SetActive(false);

        cameraColorCorrectionCurves = camera.GetComponents<ColorCorrectionCurves>();

    }

    /// <summary>
    /// Makes sure base positions are captured only on the first CustomInit, before any scrolling or
    /// zoom has moved the images.
    /// </summary>
    private bool wasBaseInit;
    /// <summary>
    /// A single y shared by all Spine figures, overwritten by each newly spawned figure; ZoomOut
    /// moves animated figures back to it.
    /// </summary>
    private float baseLocAnimCharacter_y;

    /// <summary>
    /// Must be called before the first batch: it records base positions and resets both snapshots
    /// so names are empty strings rather than null. Later calls return the images to their recorded
    /// positions and current base scales, put the backgrounds back at their centered local
    /// position, and hide the background and all character images.
    /// </summary>
    public void CustomInit()
    {
        if (!wasBaseInit)
        {
            wasBaseInit = true;
            baseLocCharacter[0] = imgCharacter[0].transform.position;
            baseLocCharacter[1] = imgCharacter[1].transform.position;
            baseLocCharacter[2] = imgCharacter[2].transform.position;
        }

        currState.Reset();
        prevState.Reset();
        imgCharacter[0].transform.position = baseLocCharacter[0];
        imgCharacter[1].transform.position = baseLocCharacter[1];
        imgCharacter[2].transform.position = baseLocCharacter[2];

        imgCharacter[0].transform.localScale = baseScale[0];
        imgCharacter[1].transform.localScale = baseScale[1];
        imgCharacter[2].transform.localScale = baseScale[2];

        // Zeroes only x and y and keeps z, undoing any offset left by the trauma or drunk jitter
        // without changing layer depth.
        imgBackground.transform.localPosition = new Vector3(0.0f, 0.0f, imgBackground.transform.localPosition.z);
        imgBackgroundBlurred.transform.localPosition = new Vector3(0.0f, 0.0f, imgBackgroundBlurred.transform.localPosition.z);

        imgBackground.gameObject.SetActive(false);

        HideAllCharacters();
    }

    private void AddTestSpinePrefab()
    {
        GameObject characterParent = imgCharacter[0].transform.parent.gameObject;
        string assetPath = GameAssets.S_PATH_NPC_ANIMATION + "NpcAnim_Britney";
        GameObject prefab = (GameObject)Instantiate(Resources.Load(assetPath));
        prefab.transform.parent = characterParent.transform;

    }

    private void HideAllCharacters()
    {
        foreach (GameObject g in imgCharacter)
        {
            g.gameObject.SetActive(false);
        }
    }

    public void SetBackground(Sprite sp)
    {
        currState.spBackground = sp;
    }

    /// <summary>
    /// Starts a new batch. Everything not set again before Anim_ApplyNewSceneView counts as
    /// removed, including filters, focus and zoom.
    /// </summary>
    public void StartAdding()
    {
        currState.CopyTo(prevState);
        currState.Reset();
    }

    /// <summary>
    /// Sets the count directly, which also moves the slot the next add writes to: after
    /// SetNumberOfCharacters(1) the next character goes into slot 1.
    /// </summary>
    public void SetNumberOfCharacters(int n)
    {
        currState.numberOfCharacters = n;
    }

    /// <summary>
    /// Writes into the slot given by numberOfCharacters and then increments it, so three adds fill
    /// slots 0, 1 and 2 in call order; a fourth add indexes past the arrays. The animation name
    /// later becomes part of the Resources path of the Spine prefab.
    /// </summary>
    public void AddCharacterAnimation(string characterName, string animationName)
    {
        currState.animations[currState.numberOfCharacters] = animationName;
        currState.chName[currState.numberOfCharacters] = characterName;
        currState.isAnim[currState.numberOfCharacters] = true;
        currState.numberOfCharacters++;
    }

    public void AddCharacterImage(string characterName, Sprite sp)
    {
        currState.sp[currState.numberOfCharacters] = sp;
        currState.chName[currState.numberOfCharacters] = characterName;
        currState.isAnim[currState.numberOfCharacters] = false;
        currState.numberOfCharacters++;
    }

    public void SetFocusOn(string chName)
    {
        currState.chFocus = chName;
    }

    /// <summary>
    /// Looks the name up in the current snapshot, so the character must already be added; an
    /// unknown name gives -1, meaning no zoom. Zooming always turns background blur on as well.
    /// </summary>
    public void SetZoomInCharacter(string chName)
    {
        currState.zoomed = FindCharacterIdByName(chName);
        currState.filterBlur = true;
    }

    /// <summary>
    /// Scrolls over one second. With one character, slot 0 is centered whatever the name; with two
    /// or three, the named slot is. An unknown name gives -1, which ShowTo ignores, and zero
    /// characters leave everything in place.
    /// </summary>
    public void ScrollToCharacter(string chName)
    {
        if (currState.numberOfCharacters == 1)
        {
            ShowTo(0, 1);
        }
        else if (currState.numberOfCharacters == 2)
        {
            int idxCharacter = FindCharacterIdByName(chName);
            ShowTo(idxCharacter, 1);
        }
        else if (currState.numberOfCharacters == 3)
        {
            int idxCharacter = FindCharacterIdByName(chName);
            ShowTo(idxCharacter, 1);
        }
    }

    /// <summary>
    /// Slides all three slots horizontally so that slot whichCharacter ends on slot 1's recorded x.
    /// The others keep their spacing, and slots with an animation flag move their Spine figure only
    /// if one exists. Values other than 0, 1 and 2 do nothing.
    /// </summary>
    public void ShowTo(int whichCharacter, int time)
    {
        if (whichCharacter == 0)
        {
            if (currState.isAnim[0])
            {
                if (animCharacter[0] != null)
                {
                    animCharacter[0].transform.DOMoveX(baseLocCharacter[1].x, time);
                }
            }
            else
            {
                imgCharacter[0].transform.DOMoveX(baseLocCharacter[1].x, time);
            }

            if (currState.isAnim[1])
            {
                if (animCharacter[1] != null)
                {
                    animCharacter[1].transform.DOMoveX(baseLocCharacter[2].x, time);
                }
            }
            else
            {
                imgCharacter[1].transform.DOMoveX(baseLocCharacter[2].x, time);
            }

            if (currState.isAnim[2])
            {
                if (animCharacter[2] != null)
                {
                    // Continues the spacing one step past slot 2: with recorded x values -4, 0 and
                    // 4, slot 2 goes to 4*2-0 = 8, so it leaves the side instead of overlapping.
                    animCharacter[2].transform.DOMoveX(baseLocCharacter[2].x * 2 - baseLocCharacter[1].x, time);
                }
            }
            else
            {
                imgCharacter[2].transform.DOMoveX(baseLocCharacter[2].x * 2 - baseLocCharacter[1].x, time);
            }
        }
        else if (whichCharacter == 1)
        {
            if (currState.isAnim[0])
            {
                if (animCharacter[0] != null)
                {
                    animCharacter[0].transform.DOMoveX(baseLocCharacter[0].x, time);
                }
            }
            else
            {
                imgCharacter[0].transform.DOMoveX(baseLocCharacter[0].x, time);
            }

            if (currState.isAnim[1])
            {
                if (animCharacter[1] != null)
                {
                    animCharacter[1].transform.DOMoveX(baseLocCharacter[1].x, time);
                }
            }
            else
            {
                imgCharacter[1].transform.DOMoveX(baseLocCharacter[1].x, time);
            }

            if (currState.isAnim[2])
            {
                if (animCharacter[2] != null)
                {
                    animCharacter[2].transform.DOMoveX(baseLocCharacter[2].x, time);
                }
            }
            else
            {
                imgCharacter[2].transform.DOMoveX(baseLocCharacter[2].x, time);
            }
        }
        else if (whichCharacter == 2)
        {
            // Mirror of the slot 0 case: with x values -4, 0 and 4, slot 2 goes to 0, slot 1 goes
            // to -4, and slot 0 goes to -4*2-0 = -8.
            if (currState.isAnim[2])
            {
                if (animCharacter[2] != null)
                {
                    animCharacter[2].transform.DOMoveX(baseLocCharacter[1].x, time);
                }
            }
            else
            {
                imgCharacter[2].transform.DOMoveX(baseLocCharacter[1].x, time);
            }

            if (currState.isAnim[1])
            {
                if (animCharacter[1] != null)
                {
                    animCharacter[1].transform.DOMoveX(baseLocCharacter[0].x, time);
                }
            }
            else
            {
                imgCharacter[1].transform.DOMoveX(baseLocCharacter[0].x, time);
            }

            if (currState.isAnim[0])
            {
                if (animCharacter[0] != null)
                {
                    animCharacter[0].transform.DOMoveX(baseLocCharacter[0].x * 2 - baseLocCharacter[1].x, time);
                }
            }
            else
            {
                imgCharacter[0].transform.DOMoveX(baseLocCharacter[0].x * 2 - baseLocCharacter[1].x, time);
            }
        }
    }

    private int FindPrevCharacterIdByName(string chName)
    {
        for (int n = 0; n < prevState.chName.Length; n++)
        {
            if (chName.Equals(prevState.chName[n]))
            {
                return n;
            }
        }
        return 1;
    }

    /// <summary>
    /// Returns the first slot whose name equals chName, or -1. An empty name matches the first
    /// empty slot, and a null name throws because Equals is called on it.
    /// </summary>
    private int FindCharacterIdByName(string chName)
    {
        for (int n = 0; n < currState.chName.Length; n++)
        {
            if (chName.Equals(currState.chName[n]))
            {
                return n;
            }
        }
        return -1;
    }

    /// <summary>
    /// Used when the zoom was already on before this batch, so re-created or swapped characters
    /// appear in zoomed framing without replaying the zoom tween.
    /// </summary>
    private void ApplyZoomImmediately(int n)
    {
        if (currState.isAnim[n])
        {
            if (animCharacter[n] != null)
            {
                // Same framing as ZoomIn, applied with zero-length tweens: animated figures go to
                // -9.67.
                animCharacter[n].transform.DOMoveY(-9.67f, 0.0f);
                animCharacter[n].transform.DOScaleX(1.32f * baseAnimScale[n].x, 0.0f);
                animCharacter[n].transform.DOScaleY(1.32f * baseAnimScale[n].y, 0.0f);
            }
        }
        else
        {
            imgCharacter[n].transform.DOMoveY(-3.28f, 0.0f);
            imgCharacter[n].transform.DOScaleX(1.32f * baseScale[n].x, 0.0f);
            imgCharacter[n].transform.DOScaleY(1.32f * baseScale[n].y, 0.0f);

        }
    }

    /// <summary>
    /// Tweens slot n to the zoomed framing over ANIM_TIME_ZOOM_IN and returns that time. For a slot
    /// with an animation flag but no figure, nothing moves and the time is still returned.
    /// </summary>
    private float ZoomIn(int n)
    {
        float t = ANIM_TIME_ZOOM_IN; // happening after delay

        if (currState.isAnim[n])
        {
            if (animCharacter[n] != null)
            {
                animCharacter[n].transform.DOMoveY(-9.67f, t);
                animCharacter[n].transform.DOScaleX(1.32f * baseAnimScale[n].x, t);
                animCharacter[n].transform.DOScaleY(1.32f * baseAnimScale[n].y, t);
            }
        }
        else
        {
            imgCharacter[n].transform.DOMoveY(-3.28f, t);
            imgCharacter[n].transform.DOScaleX(1.32f * baseScale[n].x, t);
            imgCharacter[n].transform.DOScaleY(1.32f * baseScale[n].y, t);
        }

        return t;
    }

    /// <summary>
    /// Fades the blurred background layer from transparent to opaque white over top of the sharp
    /// one, then activates it. Returns the fade time.
    /// </summary>
    private float BlurIn()
    {
        float t = ANIM_TIME_ZOOM_IN; // happening after delay

        // Set by Anim_OpenNewBackground when a new background arrives, so blur that starts with a
        // new scene fades in over the same 2.0 s as the background instead of 0.7 s.
        if (currState.isSceneFadeInEffect)
        {
            t = TIME_NEW_BACKGROUND_FADEIN_TIME;
        }

        sprBackgroundBlurred.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        sprBackgroundBlurred.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), t).SetEase(Ease.Linear);
        imgBackgroundBlurred.gameObject.SetActive(true);

        return t;
    }



    /// <summary>
    /// Returns slot n to its base y and base scale over 0.5 s, and returns that time. Image slots
    /// use their own recorded y, while Spine figures use the one shared y.
    /// </summary>
    private float ZoomOut(int n)
    {
        float t = 0.5f;

        if (currState.isAnim[n])
        {
            if (animCharacter[n] != null)
            {
                animCharacter[n].transform.DOMoveY(baseLocAnimCharacter_y, t);
                animCharacter[n].transform.DOScaleX(baseAnimScale[n].x, t);
                animCharacter[n].transform.DOScaleY(baseAnimScale[n].y, t);
            }
        }
        else
        {
            imgCharacter[n].transform.DOMoveY(baseLocCharacter[n].y, t);
            imgCharacter[n].transform.DOScaleX(baseScale[n].x, t);
            imgCharacter[n].transform.DOScaleY(baseScale[n].y, t);
        }

        return t;
    }

    /// <summary>
    /// Fades the blurred layer out and deactivates it once the fade has had its full time, so a
    /// blur removal costs 0.7 s of closing time.
    /// </summary>
    private float BlurOut()
    {
        float t = ANIM_TIME_ZOOM_IN; // happening after delay
        sprBackgroundBlurred.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.0f), t).SetEase(Ease.Linear);
        Invoke("HideBlurredBack", t);
        return t;
    }

    void HideBlurredBack()
    {
        imgBackgroundBlurred.gameObject.SetActive(false);
    }

    /// <summary>
    /// Empties all names and drops the zoom, but keeps numberOfCharacters, the animation flags and
    /// the sprites. On the next apply, every slot whose name was set before is faded out.
    /// </summary>
    public void ForceNoCharacters()
    {
        currState.zoomed = -1;
        currState.chName[0] = string.Empty;
        currState.chName[1] = string.Empty;
        currState.chName[2] = string.Empty;
    }

    /// <summary>
    /// Runs one scene change in three phases and returns when the last phase starts. Closing runs
    /// now: departing characters, the old background, zoom-out and filters turned off. Their
    /// longest counted time, tmax, delays opening the background and starting filters, and tmax
    /// plus the background fade-in delays Anim_SceneAnimNew. The returned time does not include the
    /// fade-ins and zoom that Anim_SceneAnimNew starts.
    /// </summary>
    public float Anim_ApplyNewSceneView()
    {
        float tmax = 0.0f;

        for (int n = 0; n < 3; n++)
        {
            // A slot is closed when its name changed to empty, or changed at all while it held an
            // animated figure, which the new character does not reuse; an image slot whose name
            // changed to another character is not faded here.
            if (!currState.chName[n].Equals(prevState.chName[n]) && (currState.chName[n].Length == 0 || prevState.isAnim[n]))
            {
                if (prevState.isAnim[n])
                {
                    int idx = n;
                    SkeletonAnimation figure = animCharacter[n];
                    // The skeleton's alpha is tweened instead of a renderer, and the slot is
                    // cleared only on completion. The index is copied into idx so the lambda
                    // captures this slot's number, not the loop variable. This fade is not added
                    // to tmax, so the next phase does not wait for it, and the slot is cleared only
                    // if no new figure took it meanwhile.
                    DOTween.To(() => figure.skeleton.a, (x) => figure.skeleton.a = x, 0.0f, ANIM_TIME_CHARACTER_FADE_OUT).OnComplete(() => { Destroy(figure.gameObject); figure.gameObject.transform.parent = null; if (animCharacter[idx] == figure) animCharacter[idx] = null; });
                }
                else
                {
                    // Image slots fade on the renderer but stay active; Anim_SceneAnimNew or
                    // HideAllCharacters later changes them.
                    spRenderer[n].DOFade(0.0f, ANIM_TIME_CHARACTER_FADE_OUT);
                    tmax = Math.Max(tmax, ANIM_TIME_CHARACTER_FADE_OUT);
                }
            }
        }


        // The old background accounts for 2.0 s here whenever it is replaced or removed.
        tmax = Math.Max(tmax, Anim_CloseOldBackground());

        // Zoom-out only runs when a zoom existed before and now points elsewhere or is gone; a
        // zoom kept on the same slot is left alone.
        if (prevState.zoomed != currState.zoomed && prevState.zoomed != -1)
        {
            tmax = Math.Max(tmax, ZoomOut(prevState.zoomed));
        }

        // Thought forces blur on before closing filters are checked, so a scene with thought never
        // triggers BlurOut, and the blur is then started or kept like any other.
        if (currState.filterThought)
        {
            currState.filterBlur = true;
        }

        tmax = Math.Max(tmax, Anim_CloseSceneFilters());

        // Example: a departing image (0.3 s) and a replaced background (2.0 s) give tmax 2.0; the
        // new background adds 2.0, so tmax2 is 4.0. The background and filters open at 2.0 s and
        // characters appear at 4.0 s.
        float tmax2 = tmax + Calc_OpenNewBackground();

        // With nothing to close, both opening steps run directly within this call instead of being
        // scheduled through Invoke. Anim_OpenNewBackground goes first, so its fade-in flag is
        // already set when BlurIn reads it.
        if (tmax > 0.0f)
        {
            Invoke("Anim_OpenNewBackground", tmax);
            Invoke("Anim_StartSceneFilters", tmax);
        }
        else
        {
            Anim_OpenNewBackground();
            Anim_StartSceneFilters();
        }


        if (tmax2 > 0.0f)
        {
            Invoke("Anim_SceneAnimNew", tmax2);
        }
        else
        {
            Anim_SceneAnimNew();
        }
        return tmax2;

    }

    /// <summary>
    /// Only a change away from an existing background costs time. Going from no background to one
    /// returns 0, and so does keeping the same sprite.
    /// </summary>
    private float Anim_CloseOldBackground()
    {
        if (currState.spBackground != prevState.spBackground)
        {
            if (prevState.spBackground != null)
            {
                Transitioner.Instance.TransitionOutWithoutChangingScene();
                // Character images are deactivated after the old background's closing time, when
                // the new characters have not been shown yet.
                Invoke("HideAllCharacters", TIME_OLD_BACKGROUND_FADEOUT_TIME);
                return TIME_OLD_BACKGROUND_FADEOUT_TIME;
            }
        }


        return 0.0f;
    }

    /// <summary>
    /// Only computes the opening time, with no side effects: 2.0 s when the background changes to a
    /// non-null sprite, otherwise 0.
    /// </summary>
    private float Calc_OpenNewBackground()
    {
        float tmax = 0.0f;

        if (currState.spBackground != prevState.spBackground)
        {
            if (currState.spBackground != null)
            {
                tmax = TIME_NEW_BACKGROUND_FADEIN_TIME;
            }
        }
        return tmax;
    }
    /// <summary>
    /// Rebuilds the background only when the renderer does not already show the target sprite, then
    /// activates it. The transition in and the fade-in flag depend on the snapshot change instead.
    /// </summary>
    private void Anim_OpenNewBackground()
    {
        if (sprBackground.sprite != currState.spBackground)
        {
            // No background means a plain black background.
            if (currState.spBackground == null)
            {
                sprBackground.sprite = null;
                sprBackground.color = Color.black;
            }
            else
            {
                sprBackground.sprite = currState.spBackground;
                sprBackground.color = Color.white;

                // Fits the sprite to a fixed height: a texture 1035 pixels high gets scale 1.0,
                // and one 2070 pixels high gets 0.5.
                float scaleFactor = 1035.0f / currState.spBackground.texture.height;
                imgBackground.transform.localScale = new Vector3(scaleFactor, scaleFactor, 1.0f);

                // The blurred layer gets the same scale multiplied by 2 to the power of
                // BlurTextureGen.downsample, for example 0.5 * 4 = 2.0 when downsample is 2.
                float fac = 1 << BlurTextureGen.downsample;
                imgBackgroundBlurred.transform.localScale = new Vector3(scaleFactor * fac, scaleFactor * fac, 1.0f);

                if (currState.spBackground != null)
                {
                    BlurTextureGen blurGenerator = new BlurTextureGen();
                    Texture2D blurredTexture = blurGenerator.GenerateBlurredTexture(currState.spBackground.texture);
                    sprBackgroundBlurred.sprite = Sprite.Create(blurredTexture, new Rect(0, 0, blurredTexture.width, blurredTexture.height), new Vector2(0.5f, 0.5f), 100);
                    // The blurred copy starts fully transparent, so it stays invisible until
                    // BlurIn or DrunkEffect raises its alpha.
                    sprBackgroundBlurred.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

                }
                else
                {
                    sprBackgroundBlurred.sprite = null;
                    sprBackgroundBlurred.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                }
            }
        }

        // Activated unconditionally, because CustomInit leaves the background inactive.
        imgBackground.gameObject.SetActive(true);
        if (currState.spBackground != prevState.spBackground)
        {

            if (currState.spBackground != null)
            {
                // Marks this snapshot as opening a new scene; BlurIn reads it to stretch its fade
                // to the background's 2.0 s.
                currState.isSceneFadeInEffect = true;

                sprBackgroundBlurred.color = Color.black;
                Transitioner.Instance.TransitionInWithoutChangingScene();

            }

        }

    }

    /// <summary>
    /// Handles only filters being turned off that need time: blur, trauma and drunk. It returns the
    /// longest of their times so that new filters and the background wait for them. Instant filters
    /// are switched in Anim_StartSceneFilters, which handles both directions.
    /// </summary>
    private float Anim_CloseSceneFilters()
    {
        float tmax = 0.0f;

        if (prevState.filterBlur != currState.filterBlur)
        {
            if (!currState.filterBlur)
            {
                tmax = Math.Max(tmax, BlurOut()); 
            }

        }

        if (prevState.filterTrauma != currState.filterTrauma)
        {
            if (!currState.filterTrauma)
            {
                // Stops the repeating jitter now, and recenters the backgrounds only after 0.7 s
                // so the last scheduled jitter tweens have ended. The camera blur effect is
                // switched off later, in Anim_StartSceneFilters.
                CancelInvoke("TraumaEffect");
                Invoke("CancelTraumaEffect", ANIM_TIME_ZOOM_IN);
                tmax = Math.Max(tmax, ANIM_TIME_ZOOM_IN);
            }
        }

        if (prevState.filterDrunk != currState.filterDrunk)
        {
            if (!currState.filterDrunk)
            {
                CancelInvoke("DrunkEffect");
                CancelInvoke("InitDrunkEffect");

                // Cancels a pending InitDrunkEffect too, in case drunk is removed within a second
                // of starting. Recentering is delayed by 0.5 s, after the last 0.3 s wobble tween
                // has ended. Only the backgrounds are recentered here, not the characters.
                Invoke("CancelDrunkEffect", 0.5f);
                tmax = Math.Max(tmax, 0.5f);

                tmax = Math.Max(tmax, BlurOut());
            }
        }

        return tmax;
    }

    /// <summary>
    /// Applies every filter whose flag differs between the snapshots, in both directions, except
    /// blur, trauma and drunk removal, which Anim_CloseSceneFilters already started. It runs after
    /// the closing time.
    /// </summary>
    private void Anim_StartSceneFilters()
    {
        // White leaves the sprites' own colors; black hides the background art while keeping the
        // objects active.
        if (prevState.filterBlack != currState.filterBlack)
        {
            imgBackground.gameObject.SetActive(true);
            sprBackground.color = currState.filterBlack ? Color.black : Color.white;
            sprBackgroundBlurred.color = currState.filterBlack ? Color.black : Color.white;
            sprBackground.gameObject.SetActive(true);
        }

        if (prevState.filterBlackAndWhite != currState.filterBlackAndWhite)
        {
            cameraGrayscale.enabled = currState.filterBlackAndWhite;
        }

        // Flashback pairs the sepia effect with the first color-curves component, and blood below
        // uses the second one.
        if (prevState.filterFlashback != currState.filterFlashback)
        {
            cameraSepiaTone.enabled = currState.filterFlashback;
            cameraColorCorrectionCurves[0].enabled = currState.filterFlashback;
        }

        if (prevState.filterBlur != currState.filterBlur)
        {
            if (currState.filterBlur)
            {
                BlurIn();
            }
        }

        if (prevState.filterBlood != currState.filterBlood)
        {
            sprBlood.enabled = currState.filterBlood;
            cameraColorCorrectionCurves[1].enabled = currState.filterBlood;
        }

        if (prevState.filterTrauma != currState.filterTrauma)
        {
            cameraBlurOptimized.enabled = currState.filterTrauma;
            if (currState.filterTrauma)
            {
                // Starts random jitter after 0.5 s and repeats it every 0.5 s until
                // Anim_CloseSceneFilters cancels it.
                InvokeRepeating("TraumaEffect", 0.5f, 0.5f);
            }

        }

        if (prevState.filterDrunk != currState.filterDrunk)
        {
            if (currState.filterDrunk)
            {
                BlurIn();
                // The wobble starts one second later, after the characters have had time to be
                // placed, because InitDrunkEffect captures their positions as anchors.
                Invoke("InitDrunkEffect", ANIM_TIME_CHARACTER_MOVE_IN);
            }
        }
    }

    /// <summary>
    /// One step of the trauma loop, repeated every 0.5 s. The camera blur strength is tweened to a
    /// random value over the same 0.5 s, so the steps run into each other.
    /// </summary>
    private void TraumaEffect()
    {
        float newBlurValue = UnityEngine.Random.Range(0.0f, 3.0f);
        DOTween.To(() => cameraBlurOptimized.blurSize, (x) => cameraBlurOptimized.blurSize = x, newBlurValue, 0.5f);

        float newX = UnityEngine.Random.Range(-0.12f, 0.12f);
        float newY = UnityEngine.Random.Range(-0.12f, 0.12f);

        // Both background layers get the same offset, so the blurred copy stays aligned with the
        // sharp one.
        imgBackground.transform.DOLocalMoveX(newX, 0.25f, false);
        imgBackground.transform.DOLocalMoveY(newY, 0.25f, false);

        imgBackgroundBlurred.transform.DOLocalMoveX(newX, 0.25f, false);
        imgBackgroundBlurred.transform.DOLocalMoveY(newY, 0.25f, false);
    }

    /// <summary>
    /// Anchor positions of the three image objects, which DrunkEffect offsets around so the
    /// characters do not drift away over time.
    /// </summary>
    private Vector3[] drunkCharacterLocation = new Vector3[3];

    /// <summary>
    /// Captures anchors from the image objects only; Spine figures are not part of the drunk
    /// wobble.
    /// </summary>
    public void InitDrunkEffect()
    {
        for (int n = 0; n < 3; n++)
        {
            drunkCharacterLocation[n] = imgCharacter[n].transform.localPosition;
        }

        InvokeRepeating("DrunkEffect", 0.33f, 0.33f);
    }

    /// <summary>
    /// One step of the drunk loop, every 0.33 s. Each step changes the blurred layer's opacity at
    /// random and shifts the two background layers by different random amounts. All three character
    /// images are moved by one shared offset from their anchors.
    /// </summary>
    public void DrunkEffect()
    {
        float newAlphaValue = UnityEngine.Random.Range(0.0f, 1.0f);
        // The alpha tween takes 0.3 s, slightly less than the 0.33 s repeat, so each step
        // completes before the next one starts.
        sprBackgroundBlurred.DOColor(new Color(1.0f, 1.0f, 1.0f, newAlphaValue), ANIM_TIME_CHARACTER_FADE_OUT).SetEase(Ease.Linear);

        float newX = UnityEngine.Random.Range(-0.12f, 0.12f);
        float newY = UnityEngine.Random.Range(-0.12f, 0.12f);

        float newPx = UnityEngine.Random.Range(-0.30f, 0.30f);
        float newPy = UnityEngine.Random.Range(-0.30f, 0.30f);

        imgBackground.transform.DOLocalMoveX(newX, 0.25f, false);
        imgBackground.transform.DOLocalMoveY(newY, 0.25f, false);

        // The blurred layer wanders up to 0.30 while the sharp layer wanders up to 0.12, so the
        // two separate visibly.
        imgBackgroundBlurred.transform.DOLocalMoveX(newPx, 0.25f, false);
        imgBackgroundBlurred.transform.DOLocalMoveY(newPy, 0.25f, false);

        float newX2 = UnityEngine.Random.Range(-0.12f, 0.12f);
        float newY2 = UnityEngine.Random.Range(-0.12f, 0.12f);
        // All three slots move by the same offset, so the group sways together; empty slots move
        // too, but they are inactive.
        for (int n = 0; n < 3; n++)
        {
            imgCharacter[n].transform.DOLocalMoveX(drunkCharacterLocation[n].x + newX2, ANIM_TIME_CHARACTER_FADE_OUT, false);
            imgCharacter[n].transform.DOLocalMoveY(drunkCharacterLocation[n].y + newY2, ANIM_TIME_CHARACTER_FADE_OUT, false);
        }
    }

    /// <summary>
    /// Recenters only the two backgrounds and keeps z; the character images keep their last wobble
    /// offset.
    /// </summary>
    private void CancelDrunkEffect()
    {
        imgBackground.transform.localPosition = new Vector3(0.0f, 0.0f, imgBackground.transform.localPosition.z);
        imgBackgroundBlurred.transform.localPosition = new Vector3(0.0f, 0.0f, imgBackgroundBlurred.transform.localPosition.z);

    }


    private void CancelTraumaEffect()
    {
        imgBackground.transform.localPosition = new Vector3(0.0f, 0.0f, imgBackground.transform.localPosition.z);
        imgBackgroundBlurred.transform.localPosition = new Vector3(0.0f, 0.0f, imgBackgroundBlurred.transform.localPosition.z);
    }

    /// <summary>
    /// Final phase: creates or updates each occupied slot, reapplies or starts zoom, scrolls to the
    /// focused character and sets its speaking animation. A figure or image whose name is unchanged
    /// is reused without a fade-in.
    /// </summary>
    public void Anim_SceneAnimNew()
    {
        for (int n = 0; n < 3; n++)
        {
            if (currState.chName[n].Length > 0)
            {
                if (currState.isAnim[n])
                {
                    if (!currState.chName[n].Equals(prevState.chName[n]))
                    {
                        GameObject characterParent = imgCharacter[0].transform.parent.gameObject;
                        // The Resources path is built from the animation name, not the character
                        // name, with an _anim suffix, and all figures share the image objects'
                        // parent.
                        string assetPath = GameAssets.S_PATH_NPC_ANIMATION + currState.animations[n] + "_anim";
                        if (assetPath.Equals("NpcAnimations/lee_jang_découpage_anim"))
                        {
                            // no accents allowed in .spine files
                            assetPath = "NpcAnimations/lee_jang_decoupage_anim";
                        }
                        GameObject prefab = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(assetPath));
                        prefab.transform.parent = characterParent.transform;

                        // Takes the slot's x but keeps the prefab's own y and z. That y is then
                        // stored as the shared return height for ZoomOut.
                        prefab.transform.position = new Vector3(baseLocCharacter[n].x, prefab.transform.position.y, prefab.transform.position.z);
                        baseLocAnimCharacter_y = prefab.transform.position.y;

                        SkeletonAnimation figure = prefab.GetComponent<SkeletonAnimation>();
                        animCharacter[n] = figure;
                        // New figures start on the looping stay animation, fully transparent, and
                        // fade in over one second; the speaking animation may replace stay at the
                        // end of this method.
                        animCharacter[n].AnimationName = "stay";
                        animCharacter[n].loop = true;
                        animCharacter[n].skeleton.a = 0.0f;

                        DOTween.To(() => figure.skeleton.a, (x) => figure.skeleton.a = x, 1.0f, ANIM_TIME_CHARACTER_FADE_IN);

                    }
                }
                else
                {
                    // image
                    spRenderer[n].sprite = currState.sp[n];
                    spRenderer[n].gameObject.SetActive(true);
                    // The sprite was reassigned above even for an unchanged name, so a new
                    // expression for the same character swaps without a fade. Only a changed name
                    // fades in from zero and recomputes scale and position.
                    if (!currState.chName[n].Equals(prevState.chName[n]))
                    {
                        spRenderer[n].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                        
                        // image
                        spRenderer[n].DOFade(1.0f, ANIM_TIME_CHARACTER_FADE_IN);

                        if (currState.sp[n] != null && currState.sp[n].texture != null)
                        {
                            // Scales a character to a fixed height: a texture 1275 pixels high
                            // gets scale 1.0, one 2550 pixels high gets 0.5. It is stored in
                            // baseScale so zoom is measured from this size.
                            float scaleFactor = 1275.0f / currState.sp[n].texture.height;
                            baseScale[n] = new Vector3(scaleFactor, scaleFactor, 1.0f);
                            imgCharacter[n].transform.localScale = baseScale[n];
                            imgCharacter[n].transform.position = baseLocCharacter[n];
                        }
                        else
                        {
                            baseScale[n] = new Vector3(SCALE_CHARACTERS_FACTOR, SCALE_CHARACTERS_FACTOR, 1.0f);
                            imgCharacter[n].transform.localScale = baseScale[n];
                            imgCharacter[n].transform.position = baseLocCharacter[n];
                        }
                    }
                }


                // Applies to every occupied slot, not only the zoomed one, whenever the zoom was
                // already on in the previous snapshot.
                if (currState.zoomed != -1)
                {
                    if (prevState.zoomed != -1)
                    {
                        // changing characters, zoomed out already and applied
                        ApplyZoomImmediately(n);

                    }
                }
            }
        }

        // A newly set or moved zoom tweens in here, after the characters exist; its 0.7 s is not
        // part of the time returned by Anim_ApplyNewSceneView.
        if (prevState.zoomed != currState.zoomed)
        {
            if (currState.zoomed != -1)
            {
                ZoomIn(currState.zoomed);
            }
        }

        // Focus with one character always centers slot 0; an empty focus with two characters
        // matches the empty slot 2 and scrolls to it.
        ScrollToCharacter(currState.chFocus);


        Debug.Log("face=" + currState.face);
        // Normalizes the face into a Spine animation stem before _speak is appended: zoom and
        // empty become stay, and inlove becomes love.
        if (currState.face.Equals("zoom"))
        {
            currState.face = "stay";
        }

        if (currState.face.Equals("inlove"))
        {
            // Changing animation names hack
            currState.face = "love";
        }

        if (currState.face.Length == 0)
        {
            // problem with end of chapter
           currState.face = "stay";
        }

        // Cleared on every scene so StopSpeakAnimation only affects the figure chosen below; image
        // slots and a focus of -1 leave it null.
        currentSpeakAnimCharacter = null;
        int iFocus = FindCharacterIdByName(currState.chFocus);
        if (iFocus >= 0)
        {
            if (currState.isAnim[iFocus])
            {
                if (animCharacter[iFocus] != null)
                {
                    currentSpeakAnimCharacter = animCharacter[iFocus];
                    // For example, face love on a focused Spine figure plays love_speak;
                    // StopSpeakAnimation later strips the suffix back to love.
                    currentSpeakAnimCharacter.AnimationName = currState.face + "_speak";
                }
            }
        }

    }

    /// <summary>
    /// Each filter setter only raises a flag on the current snapshot. Because StartAdding clears
    /// all flags, a filter stays on only if it is set again in every batch, and the change is
    /// applied by the next Anim_ApplyNewSceneView.
    /// </summary>
    public void SetFilter_Black()
    {
        currState.filterBlack = true;
    }

    public void SetFilter_Grayscale()
    {
        currState.filterBlackAndWhite = true;
    }

    public void SetFilter_Blood()
    {
        currState.filterBlood = true;
    }

    public void SetFilter_Flashback()
    {
        currState.filterFlashback = true;
    }

    public void SetFilter_Blur()
    {
        currState.filterBlur = true;
    }

    public void SetFilter_Trauma()
    {
        currState.filterTrauma = true;
    }

    public void SetFilter_Drunk()
    {
        currState.filterDrunk = true;
    }

    public void SetFilter_Thought()
    {
        currState.filterThought = true;
    }

    /// <summary>
    /// Activates or deactivates the whole GameObject, which includes this component.
    /// </summary>
    public void EnableDisable(bool v)
    {
        gameObject.SetActive(v);
    }

    // do not pass a null>
    public void SetHideCharacter(string chName)
    {
        // Clears focus so nobody is scrolled to or made to speak, and empties the character's slot
        // name. The next apply then fades that slot out. numberOfCharacters is not reduced, so a
        // following add still writes to the next slot.
        currState.hideCharacterShowVoice = true;
        currState.chFocus = string.Empty;

        // A null name throws inside FindCharacterIdByName; an unknown name changes only the focus
        // and the flag.
        int idx = FindCharacterIdByName(chName);
        if (idx != -1)
        {
            currState.chName[idx] = string.Empty;
        }
    }

    /// <summary>
    /// Writes to the current snapshot like the other setters, so it takes effect on the next
    /// Anim_ApplyNewSceneView. The one exception is the blurred layer, which is hidden at once
    /// without a fade.
    /// </summary>
    public void CleanForEndOfChapter()
    {
        Sprite sp = AssetCache.instance.LoadSprite("game_ui_back");
        instance.SetBackground(sp);
        currState.spBackground = null; // no blending, leave background as is.
        sprBackgroundBlurred.gameObject.SetActive(false);

    }

    /// <summary>
    /// Stored as given; Anim_SceneAnimNew maps zoom, inlove and empty values before using it as an
    /// animation stem.
    /// </summary>
    public void SetFace(string face)
    {
        currState.face = face;
    }

    /// <summary>
    /// The Spine figure given a speaking animation by the last Anim_SceneAnimNew, or null.
    /// </summary>
    private SkeletonAnimation currentSpeakAnimCharacter;

    /// <summary>
    /// Cuts the animation name at _speak, so love_speak goes back to love; a name without that
    /// suffix, or no current speaker, leaves the figure as it is.
    /// </summary>
    public void StopSpeakAnimation()
    {
        if (currentSpeakAnimCharacter != null)
        {
            string animName = currentSpeakAnimCharacter.AnimationName;
            int postPos = currentSpeakAnimCharacter.AnimationName.IndexOf("_speak");
            if (postPos >= 0)
            {
                animName = animName.Substring(0, postPos);
                currentSpeakAnimCharacter.AnimationName = animName;
            }
        }

    }

    /// <summary>
    /// Destroys every Spine figure immediately, without fades, and clears their slots. The
    /// snapshots still list those characters, so a following apply with the same names will not
    /// respawn them.
    /// </summary>
    public void RemoveAnimationObjects()
    {
        for (int n = 0; n < 3; n++)
        {
            if (animCharacter[n] != null)
            {
                Destroy(animCharacter[n].gameObject);
                // Destroy takes effect only at the end of the frame, so the figure is also
                // detached at once and no longer sits under the character parent in the meantime.
                animCharacter[n].gameObject.transform.parent = null;
                animCharacter[n] = null;
            }
        }

    }

}
