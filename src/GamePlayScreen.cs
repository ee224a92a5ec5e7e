/*
 * Runs one chapter of a server-scripted story. Each server response describes a single step, and
 * this code turns its background, characters, bubbles, answers, input box, phone modes, filters
 * and media events into UI; each tap or answer is then PUT back to the server to fetch the next
 * step. Step state lives in two GamePlayScreenState objects. SetupChapterData snapshots the
 * current state into prevState and resets it, Anim_ClosePrevItems fades out what prevState showed,
 * ShowElements fills currState from the response, and Anim_ApplyNewView with Anim_ApplyBubblesShow
 * fades in what currState asks for. Advancing is gated by nextEnabled, which is switched on after
 * the fade-in delay or after a failed request and off while a request is pending, and by
 * clicksAnywhereEnabled, which is off when the step needs a button, text entry or is the end of
 * the chapter. CustomInit needs postponeResponse set beforehand and feeds it through the same path
 * as every later response.
 */
using Assets.Scripts.Api;
using ThirdParty.Analytics;
using DG.Tweening;
using MoreMountains.NiceVibrations;
using Newtonsoft.Json;
using Proyecto26;
using RedBlueGames.Tools.TextTyper;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GamePlayScreen : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Latest response applied by SetupChapterData. ShowElements and ShowExtraEvents read its
    /// payload, so it must be assigned before either of them runs.
    /// </summary>
    ChapterDataResponse.RootObject chapterData;
    private const float TIME_BUBBLE_FADEOUT = 0.5f;
    private const float TIME_BUBBLE_FADEIN = 0.5f;
    /// <summary>
    /// Minimum seconds between two chapter requests, measured from startTick. SendChapterAnswer
    /// delays the PUT by whatever part of this interval has not yet elapsed.
    /// </summary>
    private const float RESTAPI_MINIMUM_DELAY = 1.0f;

    /// <summary>
    /// currState describes the step being built and shown. prevState is a snapshot of the step
    /// before it, used to fade out old bubbles and to detect phone-mode changes. Both objects are
    /// created once in Awake and reused for every step.
    /// </summary>
    private GamePlayScreenState currState;
    private GamePlayScreenState prevState;

    /// <summary>
    /// ENTERING holds from CustomInit until ShowExtraEvents processes the first step. At that point
    /// the splash background is removed and the state becomes NORMAL.
    /// </summary>
    public const int GAMEPLAYSTATE_ENTERING = 1;
    public const int GAMEPLAYSTATE_NORMAL = 2;

    private int currentChapterId = 29;

    private int gamePlayState;
    /// <summary>
    /// 1-based index of the chosen answer, sent in the answer URI. SetupChapterData resets it to 1,
    /// which is the value a tap anywhere sends.
    /// </summary>
    private int answerSelected;

    public Camera gameCamera;

    /// <summary>
    /// Time.fixedTime of the last chapter request, or of CustomInit. Used for the minimum spacing
    /// between requests.
    /// </summary>
    private float startTick;
    private float startTick0;

    // Event Image
    public Image eventImage;
    public GameObject eventImageFrame;
    public AspectRatioFitter eventImageRatio;

    // NPC Panel
    public CanvasGroup npcPanel;
    public Text textNPCMiddle;
    public TextTyper textNPCMiddleTextTyper;
    public Text textNPCHeader;

    public Image imageNPCHeaderBackground;
    public Image imageNPCVoiceTriangle;

    // Dialog Panel
    public Text textAskDialogBoxHeader;
    public Text textAskDialogInputField;
    public Text textAskDialogInputPlaceholder;

    // Input Box Panel
    public CanvasGroup inputBoxPanel;

    // Narrative Panel
    public CanvasGroup narrativePanel;
    public Text textNarrative;
    public TextTyper textNarrativeTextTyper;

    public GameObject phonePanel;

    public GameObject callPhonePanel;

    // Me Panel
    public CanvasGroup mePanel;
    public Text mePanelText;
    public TextTyper mePanelTextTyper;

    public Image mePanelHeaderBackground;
    public Text mePanelHeaderText;

    // Me Thoughts Panel
    public CanvasGroup mePanelThoughts;
    public Text mePanelThoughtsText;
    public TextTyper mePanelThoughtsTextTyper;

    public Image mePanelThoughtsHeaderBackground;
    public Text mePanelThoughtsHeaderText;

    // Answers Panel
    public Transform answersContainer;
    public CanvasGroup answersPanel;

    /// <summary>
    /// Answer buttons and their labels, paired by index. Anim_ApplyBubblesShow touches indices 0 to
    /// 7, so both arrays need at least eight entries and at least as many entries as there are
    /// answers.
    /// </summary>
    public GameObject[] answerObj;
    public Text[] answerObjText;

    /// <summary>
    /// True when a tap or an answer may send the next request. It is cleared before each send and
    /// set again by SetAllowClicksTrue after the fade-in, or by the failure paths.
    /// </summary>
    private bool nextEnabled;
    /// <summary>
    /// While isTextTyping is true, a tap skips currentTextTyping instead of advancing.
    /// OnTypeTextCompleted clears the flag.
    /// </summary>
    private bool isTextTyping;
    private TextTyper currentTextTyping;

    public static GamePlayScreen instance = null;

    /// <summary>
    /// Response that CustomInit applies as the chapter's first step. It must be set before
    /// CustomInit runs, because SetupChapterData reads its payload without a null check.
    /// </summary>
    public ChapterDataResponse.RootObject postponeResponse = null;

    /// <summary>
    /// When set, the next SetupChapterData treats the step as the end of the chapter with no next
    /// chapter, whatever the response says.
    /// </summary>
    public bool devMode_forceEndOfChapter = false;

    /// <summary>
    /// Static, so the child screens share it. While it is true, taps do not advance and Escape does
    /// nothing; UpdateOpenChildObject clears it.
    /// </summary>
    public static bool isOpenChildObject = false;
    /// <summary>
    /// Off when the step needs an answer button or text input, or is the end of the chapter, so
    /// that only explicit controls can advance.
    /// </summary>
    private bool clicksAnywhereEnabled = true;
    /// <summary>
    /// Scratch buffer reused by every SortAndCleanTextsArray call.
    /// </summary>
    private ChapterDataResponse.TextItem[] textSlots = new ChapterDataResponse.TextItem[10];

    /// <summary>
    /// Deactivates every bubble, the event image and the end-of-chapter panel at once, with no
    /// fades.
    /// </summary>
    private void HideGamePlayUIElements()
    {
        EnableDisableInputBox(false);
        EnableDisableNarrative(false);
        EnableDisableNPCPanel(false);
        EnableDisableMePanel(false);
        EnableDisableMePanelThoughts(false);
        EnableDisableAnswersPanel(false);
        EnableDisableEventImage(false);

        EndOfChapter.instance.EnableDisable(false);
    }

    // Use this for initialization
    void Awake()
    {
        // Registers the singleton that other screens reach through instance, then starts hidden
        // with every panel off.
        instance = this;
        EnableDisableObject(false);

        HideGamePlayUIElements();
        currState = new GamePlayScreenState();
        prevState = new GamePlayScreenState();
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    public void GamesOptionsClickEvent()
    {
        // Set before the settings screen opens, so taps and Escape are ignored while it shows.
        isOpenChildObject = true;
        AudioManager.SharedInstance.PlayButtonClickedSound();
        GameOptionsScreen.instance.OpenSettingsScreen();
    }

    public void InAppClickEvent()
    {
        // The bank is shown in portrait; UpdateOpenChildObject switches back to auto rotation.
        GameManager.SetRotationToPortrait();
        isOpenChildObject = true;
        AudioManager.SharedInstance.PlayButtonClickedSound();
        InAppPurchaseScreen.instance.OpenBankScreen();
        AnalyticsManager.SharedInstance.TrackContentEvent("bank", string.Empty);
    }

    /// <summary>
    /// Removes the scene's animation objects and returns to portrait, undoing the auto rotation
    /// that CustomInit sets.
    /// </summary>
    public void CustomDone()
    {
        GameSceneView.instance.RemoveAnimationObjects();
        GameManager.SetRotationToPortrait();
    }

    /// <summary>
    /// Starts a chapter, and the order of steps matters. Both states are reset so the first step
    /// has nothing to fade out and any phone mode counts as newly entered. Subsystems are
    /// initialised before SetupChapterData feeds them. The splash stays up until ShowExtraEvents
    /// sees GAMEPLAYSTATE_ENTERING.
    /// </summary>
    public void CustomInit(int chapterIndex = 1)
    {
        GameManager.SetRotationAuto();
        currentChapterId = chapterIndex;

        EndOfChapter.instance.currentChapterId = chapterIndex;

        // Enter with "Loading"
        startTick = UnityEngine.Time.fixedTime;
        startTick0 = startTick;
        gamePlayState = GAMEPLAYSTATE_ENTERING;
        LoadingPanel.instance.EnableSplashBackground(true);

        currState.Reset();
        prevState.Reset();

        GameSceneView.instance.EnableDisable(true);
        GameSceneView.instance.CustomInit();



        GameSceneWeather.instance.EnableDisable(true);
        GameSceneWeather.instance.CustomInit();

        GamePlayPhoneCall.instance.CustomInit();
        GamePlayPhoneSMS.instance.CustomInit();

        isOpenChildObject = false;
        isTextTyping = false;
        nextEnabled = false;

        // Me header colours are fixed for the whole chapter; NPC header colours are set per step
        // in SetupNPC.
        mePanelHeaderBackground.color = Config.GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR;
        mePanelThoughtsHeaderBackground.color = Config.GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR;
        mePanelHeaderText.color = Config.GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR;
        mePanelThoughtsHeaderText.color = Config.GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR;

        HideGamePlayUIElements();

        SetupChapterData(postponeResponse);
    }



    /// <summary>
    /// Snapshot-then-reset: prevState receives this step's flags and currState starts empty. CopyTo
    /// shares the two answer lists instead of copying them, so the Reset that follows also empties
    /// prevState's lists.
    /// </summary>
    public void StartAdding()
    {
        currState.CopyTo(prevState);
        currState.Reset();
    }

    /// <summary>
    /// Applies the new scene view and weather and switches phone modes by comparing prevState with
    /// currState. Bubbles are then shown after the longer of the two animation times. Example: the
    /// view returns 0.8 and the weather returns 0.3, so bubbles appear after 0.8 s.
    /// </summary>
    public void Anim_ApplyNewView()
    {
        float delayTime = GameSceneView.instance.Anim_ApplyNewSceneView();
        delayTime = Math.Max(delayTime, GameSceneWeather.instance.Anim_ApplyNewSceneView());

        // The SMS history is cleared when no NPC id is given (0) or when the NPC changes, so a
        // conversation carries over only while the same npc_id continues.
        if (currState.npc_id == 0 || (currState.npc_id != prevState.npc_id))
        {
            GamePlayPhoneSMS.instance.ClearMessagesContainer();
        }

        // Phone animations fire only on a mode change. Entering SMS mode shows the phone, leaving
        // it hides the phone, and staying in it does nothing.
        if ((!prevState.isSMSMode) && (currState.isSMSMode))
        {
            GamePlayPhoneSMS.instance.ShowPhoneInAnim(currState.npc_id);
        }
        if ((prevState.isSMSMode) && (!currState.isSMSMode))
        {
            GamePlayPhoneSMS.instance.HidePhoneOutAnim();
        }

        if ((!prevState.isCallMode) && (currState.isCallMode))
        {
            GamePlayPhoneCall.instance.ShowPhoneInAnim();
        }
        if ((prevState.isCallMode) && (!currState.isCallMode))
        {
            GamePlayPhoneCall.instance.HidePhoneOutAnim();
        }

        if (delayTime > 0.0f)
        {
            // Invoked by method name, so renaming Anim_ApplyBubblesShow breaks this call without a
            // compile error.
            Invoke("Anim_ApplyBubblesShow", delayTime);
        }
        else
        {
            Anim_ApplyBubblesShow();
        }
    }

    public void OnTypeTextCompleted()
    {
        // Ends the typing state that makes taps skip text, and stops the speaking animation.
        isTextTyping = false;
        GameSceneView.instance.StopSpeakAnimation();
    }

    /// <summary>
    /// For each flag set in currState, this activates the panel first, because TypeText runs only
    /// when the typer is active and enabled. It then starts typing and fades alpha from 0 to 1. The
    /// last typer started becomes currentTextTyping, so a tap skips only that one. Clicks are
    /// re-enabled after at least TIME_BUBBLE_FADEIN, even when nothing is shown.
    /// </summary>
    private void Anim_ApplyBubblesShow()
    {
        float delayTime = 0.0f;

        if (currState.sceneHasNarrative)
        {
            EnableDisableNarrative(true);

            if (textNarrativeTextTyper.isActiveAndEnabled)
            {
                textNarrativeTextTyper.TypeText(currState.text);
            }

            currentTextTyping = textNarrativeTextTyper;
            isTextTyping = true;

            narrativePanel.alpha = 0.0f;
            narrativePanel.DOFade(1, TIME_BUBBLE_FADEIN);
            delayTime = Math.Max(delayTime, TIME_BUBBLE_FADEIN);
        }

        if (currState.sceneHasNPC)
        {
            if (currState.isSMSMode)
            {
                // In SMS mode the NPC line goes to the phone instead of the bubble, and
                // isTextTyping is not set on this path.
                GamePlayPhoneSMS.instance.SetupNPC(currState.headerText, currState.text, currState.gender);
            }
            else
            {
                EnableDisableNPCPanel(true);
                npcPanel.alpha = 0.0f;
                npcPanel.DOFade(1, TIME_BUBBLE_FADEIN);

                textNPCHeader.text = currState.headerText;

                if (textNPCMiddleTextTyper.isActiveAndEnabled)
                {
                    textNPCMiddleTextTyper.TypeText(currState.text);
                }

                currentTextTyping = textNPCMiddleTextTyper;
                isTextTyping = true;

                delayTime = Math.Max(delayTime, TIME_BUBBLE_FADEIN);
            }
        }

        if (currState.sceneHasMe)
        {
            if (currState.isSMSMode)
            {
                GamePlayPhoneSMS.instance.SetupMe(currState.headerText, currState.text);
            }
            else
            {
                EnableDisableMePanel(true);

                if (mePanelTextTyper.isActiveAndEnabled)
                {
                    mePanelTextTyper.TypeText(currState.text);
                }

                currentTextTyping = mePanelTextTyper;
                isTextTyping = true;

                mePanelHeaderText.text = currState.headerText;
                mePanel.alpha = 0.0f;
                mePanel.DOFade(1, TIME_BUBBLE_FADEIN);
                delayTime = Math.Max(delayTime, TIME_BUBBLE_FADEIN);
            }
        }

        if (currState.sceneHasMeThoughts)
        {
            EnableDisableMePanelThoughts(true);

            if (mePanelThoughtsTextTyper.isActiveAndEnabled)
            {
                mePanelThoughtsTextTyper.TypeText(currState.text);
            }

            currentTextTyping = mePanelThoughtsTextTyper;
            isTextTyping = true;

            mePanelThoughtsHeaderText.text = currState.headerText;
            mePanelThoughts.alpha = 0.0f;
            mePanelThoughts.DOFade(1, TIME_BUBBLE_FADEIN);
            delayTime = Math.Max(delayTime, TIME_BUBBLE_FADEIN);
        }

        if (currState.sceneHasAnswers)
        {
            EnableDisableAnswersPanel(true);

            int n = 0;
            // Shows one button per answer, then hides the remaining slots up to index 7. Example:
            // with 3 answers, buttons 0–2 are visible and buttons 3–7 are hidden.
            for (n = 0; n < currState.answerTexts.Count; n++)
            {
                answerObj[n].gameObject.SetActive(true);
                answerObjText[n].text = currState.answerTexts[n];
            }
            for (; n < 8; n++)
            {
                answerObj[n].SetActive(false);
            }
            answersPanel.alpha = 0.0f;
            answersPanel.DOFade(1, TIME_BUBBLE_FADEIN);
            delayTime = Math.Max(delayTime, TIME_BUBBLE_FADEIN);
        }

        if (currState.sceneHasInputPanel)
        {
            EnableDisableInputBox(true);
            inputBoxPanel.alpha = 0.0f;
            inputBoxPanel.DOFade(1, TIME_BUBBLE_FADEIN);
            delayTime = Math.Max(delayTime, TIME_BUBBLE_FADEIN);
        }

        // With no bubble flagged, delayTime stays 0 and is raised here to 0.5 s before clicks are
        // allowed.
        if (delayTime < TIME_BUBBLE_FADEIN)
        {
            delayTime = TIME_BUBBLE_FADEIN;
        }
        Invoke("SetAllowClicksTrue", delayTime);
    }

    /// <summary>
    /// Returns true only when the response can be applied. The checks run in order: logged out, out
    /// of points, then server errors. Only the error case re-enables nextEnabled; the first two
    /// leave it off.
    /// </summary>
    private bool ParseResponse(ChapterDataResponse.RootObject response)
    {


        if (GameManager.instance.Response_IsLoggedOut(response))
        {
            LoadingPanel.instance.EnableDisableObject(false);
            return false;
        }

        if (Response_OutOfPAPoints(response))
        {
            // The popup's callback leaves the chapter for the chapter list.
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE"),
                                                        LocalizationManager.SharedInstance.GetValueForKey("ERROR_OUT_OF_PA"),
                                                        (int btnResult) =>
                                                       {
                                                           // Returns to the menu screen whichever button was
                                                           // pressed. OK also opens the bank.
                                                           GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);

                                                           if (btnResult == PopupScreen.DIALOG_OK)
                                                           {
                                                               MenuScreen.instance.BankClickEvent();
                                                           }

                                                       }, false, true);

            LoadingPanel.instance.EnableDisableObject(false);
            return false;
        }

        if (GameManager.instance.Response_HasErrors(response))
        {
            GameManager.instance.Response_ShowErrors("ParseResponse", response, false);
            LoadingPanel.instance.EnableDisableObject(false);
            nextEnabled = true;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Shows the loading panel at once and keeps requests at least RESTAPI_MINIMUM_DELAY apart.
    /// Example: 0.3 s after startTick, the PUT is sent 0.7 s later; at 1.4 s it is sent
    /// immediately.
    /// </summary>
    private void SendChapterAnswer()
    {
        nextEnabled = false;

        LoadingPanel.instance.EnableDisableObject(true);

        float delayTime = UnityEngine.Time.fixedTime - startTick;
        // RESTAPI_MINIMUM_DELAY
        if (delayTime < RESTAPI_MINIMUM_DELAY)
        {
            Invoke("_PutChapterAnswer", RESTAPI_MINIMUM_DELAY - delayTime);
        }
        else
        {
            _PutChapterAnswer();
        }
    }

    /// <summary>
    /// Sends answerSelected in the URI. When the step had the input box, it also sends the trimmed
    /// text as a JSON body keyed "1"; every other step sends an empty body.
    /// </summary>
    private void _PutChapterAnswer()
    {
        string postData = string.Empty;
        string inputJSON = string.Empty;

        // Reset here, so the next request's spacing is measured from this send.
        startTick = UnityEngine.Time.fixedTime;


        if (currState.sceneHasInputPanel)
        {
            // SerializeObject quotes and escapes the text, so the input hello becomes { "inputs":
            // { "1": "hello"} }.
            inputJSON = JsonConvert.SerializeObject(textAskDialogInputField.text.Trim());
            postData = "{ \"inputs\": { \"1\": " + inputJSON + "} }";
        }

        var request = new RequestHelper
        {
            Uri = RestApi.getAPI_ChapterAnswer(answerSelected),
            Method = "PUT",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            BodyString = postData
        };
        RestClient.Put<ChapterDataResponse.RootObject>(request)
            .Then(response =>
            {
                // On success the loading panel is hidden only after SetupChapterData has applied
                // the step. On a rejected response, ParseResponse has already hidden it.
                if (ParseResponse(response))
                {
                    SetupChapterData(response);
                    LoadingPanel.instance.EnableDisableObject(false);
                }

            })
            .Catch(err =>
            {
                InfoPanel.instance.ShowExceptionMessage(err);
                LoadingPanel.instance.EnableDisableObject(false);
                // As on the error path, the player can tap or answer again to retry.
                nextEnabled = true;
            });
    }

    /// <summary>
    /// Moves the frame down by its own height over 0.5 s, then from 2.5 s moves it back to local Y
    /// 0, finishing at 3 s. ShowExtraEvents calls this by name through Invoke.
    /// </summary>
    private void LaunchEventImageFrameAnim()
    {
        RectTransform paneRectTransform = eventImageFrame.GetComponent<RectTransform>();
        Sequence mySequence = DOTween.Sequence();
        mySequence.Insert(0, eventImageFrame.transform.DOLocalMoveY(-paneRectTransform.rect.height, 0.5f, false));
        mySequence.Insert(2.5f, eventImageFrame.transform.DOLocalMoveY(0, 0.5f, false));
    }

    /// <summary>
    /// Applies one step. StartAdding on the view, the weather and this screen must come first, so
    /// that prevState describes the outgoing step. The code then takes either the end-of-chapter
    /// path or the normal path: background, characters, fade-out of old bubbles, and ShowElements
    /// after the fade. ShowExtraEvents runs at once, without waiting for the fade.
    /// </summary>
    private void SetupChapterData(ChapterDataResponse.RootObject response)
    {
        GameSceneView.instance.StartAdding();
        GameSceneWeather.instance.StartAdding();

        StartAdding();

        // Any non-null chapter state enters this block, but only "completed" or the dev flag acts
        // on it. Other states fall through to a normal step.
        if (devMode_forceEndOfChapter || (response.payload.events != null && response.payload.events.chapter != null && response.payload.events.chapter.state != null))
        {
            if (devMode_forceEndOfChapter)
            {
                EndOfChapter.instance.nextChapterValue = -1;
                EndOfChapter.instance.EnableDelayed();
                GameSceneView.instance.CleanForEndOfChapter();
                GameSceneWeather.instance.CleanForEndOfChapter();

                // ShowElements is skipped here, so currState stays empty and Anim_ApplyNewView
                // shows no bubbles. Taps anywhere stay blocked by clicksAnywhereEnabled;
                // nextEnabled is cleared here, but SetAllowClicksTrue sets it again after the
                // bubble delay.
                float delayTime = Anim_ClosePrevItems();
                if (delayTime > 0.0f)
                {
                    Invoke("Anim_ApplyNewView", delayTime);
                }
                else
                {
                    Anim_ApplyNewView();
                }
                nextEnabled = false;
                clicksAnywhereEnabled = false;
                return;
            }
            else
            if (response.payload.events.chapter.state.Equals("completed"))
            {

                // next is nullable; null becomes -1, the same value the dev flag passes to
                // EndOfChapter.
                if (response.payload.events.chapter.next == null)
                {
                    EndOfChapter.instance.nextChapterValue = -1;
                }
                else
                {
                    EndOfChapter.instance.nextChapterValue = (int)response.payload.events.chapter.next;
                }
                EndOfChapter.instance.EnableDelayed();

                AnalyticsManager.SharedInstance.TrackContentEvent(
                                "end_of_chapter",
                                "End Of Chapter {" + currentChapterId + "}");

                GameSceneView.instance.CleanForEndOfChapter();
                GameSceneWeather.instance.CleanForEndOfChapter();

                float delayTime = Anim_ClosePrevItems();
                if (delayTime > 0.0f)
                {
                    Invoke("Anim_ApplyNewView", delayTime);
                }
                else
                {
                    Anim_ApplyNewView();
                }
                nextEnabled = false;
                clicksAnywhereEnabled = false;
                return;
            }
        }

        // Default answer sent by a tap anywhere.
        answerSelected = 1;

        // Errors in the response are only displayed; the step is still applied.
        if (response.errors.Count > 0)
        {
            for (int i = 0; i < response.errors.Count; i++)
            {
                InfoPanel.instance.ShowErrorMessage("error[" + i + "]=" + response.errors[i]);
            }

        }

        // Me guardo un puntero al ultimo response para el current scene
        chapterData = response;

        //Background
        if (chapterData.payload.place != null && chapterData.payload.place.token != null)
        {
            // The background changes only when the place has a token; otherwise the previous
            // background stays.
            GameSceneView.instance.SetBackground(AssetCache.instance.LoadSprite(chapterData.payload.place.token));
        }

        //Characters
        GameSceneView.instance.SetNumberOfCharacters(0);
        // The character list is rebuilt from zero on every step. Each element's texts are
        // compacted here, before ShowElements reads a1 and a2.
        for (int i = 0; i < chapterData.payload.plan.elements.Count; i++)
        {

            ChapterDataResponse.Element el = chapterData.payload.plan.elements[i];

            SortAndCleanTextsArray(el.texts);

            if (el.media != null)
            {
                // Elements without media or a media token add no character. An empty image adds
                // the character with no sprite, and an animation name takes precedence over the
                // cached sprite.
                if (el.media.token != null)
                {
                    if (el.media.image == null || el.media.image.Length == 0)
                    {
                        GameSceneView.instance.AddCharacterImage(el.name, null);
                    }
                    else
                    {
                        if (el.animation != null && el.animation.name != null)
                        {
                            GameSceneView.instance.AddCharacterAnimation(el.name, el.animation.name);
                        }
                        else
                        {
                            GameSceneView.instance.AddCharacterImage(el.name, AssetCache.instance.LoadSprite(el.media.token));
                        }
                    }
                }
            }
        }

        // ShowElements waits for the old bubbles to fade, so a panel reused by the new step is
        // refilled only after its fade-out.
        float showDelayTime = Anim_ClosePrevItems();
        if (showDelayTime > 0.0f)
        {
            Invoke("ShowElements", showDelayTime);
        }
        else
        {
            ShowElements();
        }

        ShowExtraEvents();
    }

    private void ShowExtraEvents()
    {
        // currState.hasSoundEvent is still false from Reset at this point, because only the loop
        // below sets it. Any sound from the previous step is therefore stopped here.
        if (prevState.hasSoundEvent && !currState.hasSoundEvent)
        {
            AudioManager.SharedInstance.StopAssetCacheSound();
        }

        for (int j = 0; j < chapterData.payload.plan.events.Count; j++)
        {
            ChapterDataResponse.PlanEvent pe = chapterData.payload.plan.events[j];
            if (pe.name != null)
            {
                if (pe.name.Equals("image"))
                {
                    // The key derived from the URL serves both as the cache key and as the sprite
                    // lookup, so the callback loads exactly what was enqueued.
                    string key = Utils.UrlAsKey(pe.file);
                    AssetCache.instance.EnqueueOneResAndWait(key, pe.file , () =>
                    {
                        EnableDisableEventImage(true);
                        var spr = AssetCache.instance.LoadSprite(key);

                        // The aspect ratio comes from the texture: a 1024×512 image gives 2.0.
                        eventImageRatio.aspectRatio = (float)spr.texture.width / spr.texture.height;
                        eventImage.sprite = spr;

                        Invoke("LaunchEventImageFrameAnim", 0.5f);

                        AnalyticsManager.SharedInstance.TrackContentEvent("picture_unlocked", string.Empty);
                    });

                }
                else if (pe.name.Equals("vibrate"))
                {
                    VibrateByPlanEvent(pe);
                }
                else if (pe.name.Equals("sound"))
                {
                    currState.hasSoundEvent = true;
                    string soundKey = Utils.UrlAsKey(pe.file);
                    AssetCache.instance.EnqueueOneResAndWait(soundKey, pe.file, () =>
                    {
                        AudioManager.SharedInstance.PlayAssetCacheSound(soundKey);
                    });
                }
            }
        }

        // Only the first applied step after CustomInit passes this test, which removes the splash
        // set there.
        if (gamePlayState == GAMEPLAYSTATE_ENTERING)
        {
            gamePlayState = GAMEPLAYSTATE_NORMAL;
            LoadingPanel.instance.EnableSplashBackground(false);
        }
    }

    /// <summary>
    /// Builds an Android pattern of alternating wait and vibrate durations in milliseconds: a
    /// leading 0 wait, then each parameter as a vibration followed by a 25 ms pause. Example:
    /// parameters "200","100" give 0,200,25,100,25. int.Parse throws on a non-integer parameter.
    /// </summary>
    private void VibrateByPlanEvent(ChapterDataResponse.PlanEvent pe)
    {
        long[] vibrationPattern = new long[pe.parameters.Count * 2 + 1];
        vibrationPattern[0] = 0;
        for (int i = 0; i < pe.parameters.Count; i++)
        {
            vibrationPattern[1 + i * 2] = int.Parse(pe.parameters[i]);
            vibrationPattern[2 + i * 2] = 25;
        }

        MMVibrationManager.AndroidVibrate(vibrationPattern);
    }

    /// <summary>
    /// Fills currState from chapterData once the fade-out is done, then calls Anim_ApplyNewView.
    /// clicksAnywhereEnabled is switched on first and turned off again by steps that need input or
    /// a choice.
    /// </summary>
    private void ShowElements()
    {
        clicksAnywhereEnabled = true;
        // FUNCTIONS HANDLING
        if (chapterData.payload.plan.functions.Count > 0)
        {

            for (int i = 0; i < chapterData.payload.plan.functions.Count; i++)
            {
                ChapterDataResponse.Function function = chapterData.payload.plan.functions[i];
                // Only the "weather" method is handled; other functions are ignored.
                if (function.method.Equals("weather"))
                {
                    GameSceneWeather.instance.SetWeather(function);
                }
            }

        }

        // FILTERS SECTION
        if (chapterData.payload.plan.filters.Count > 0)
        {
            // Filters are checked independently, so one step can apply several of them, in this
            // fixed order.
            if (chapterData.payload.plan.filters.Contains("black"))
            {
                GameSceneView.instance.SetFilter_Black();
            }

            if (chapterData.payload.plan.filters.Contains("black-and-white"))
            {
                GameSceneView.instance.SetFilter_Grayscale();
            }

            if (chapterData.payload.plan.filters.Contains("blood"))
            {
                GameSceneView.instance.SetFilter_Blood();
            }

            if (chapterData.payload.plan.filters.Contains("flashback"))
            {
                GameSceneView.instance.SetFilter_Flashback();
            }

            if (chapterData.payload.plan.filters.Contains("blur"))
            {
                GameSceneView.instance.SetFilter_Blur();
            }

            if (chapterData.payload.plan.filters.Contains("trauma"))
            {
                GameSceneView.instance.SetFilter_Trauma();
            }

            if (chapterData.payload.plan.filters.Contains("drunk"))
            {
                GameSceneView.instance.SetFilter_Drunk();
            }

            if (chapterData.payload.plan.filters.Contains("thoughts"))
            {
                GameSceneView.instance.SetFilter_Thought();
            }
        }

        // ELEMENTS SECTION
        if (chapterData.payload.plan.modes.Contains("sms"))
        {
            currState.isSMSMode = true;
        }
        if (chapterData.payload.plan.modes.Contains("call"))
        {
            currState.isCallMode = true;
        }

        if (currState.isSMSMode)
        {
            // Removes the previous step's SMS answer choices before this step may add new ones.
            GamePlayPhoneSMS.instance.ClearAnswers();
        }

        currState.npc_id = chapterData.payload.plan.npc_id;

        // Only elements with speaker set produce bubbles. All bubbles share currState.text and
        // headerText, so when several elements set them, the last one processed wins.
        for (int i = 0; i < chapterData.payload.plan.elements.Count; i++)
        {
            ChapterDataResponse.Element el = chapterData.payload.plan.elements[i];

            // ME -->
            if (el.type.Equals("me"))
            {
                if (el.speaker)
                {
                    if (ElementHasInputs(el))
                    {
                        // A text prompt takes priority over lines and answers, and blocks taps so
                        // that only OnInputDataOK can advance.
                        currState.sceneHasInputPanel = true;

                        textAskDialogInputField.text = string.Empty;
                        // The placeholder is taken from the first input slot.
                        textAskDialogInputPlaceholder.text = el.inputs.a1.label;
                        clicksAnywhereEnabled = false;
                    }
                    else
                    {
                        // After compaction, a null a2 means the element has a single line: a plain
                        // Me bubble, or the thoughts bubble when the step has the "thoughts"
                        // filter. Two or more lines become answer choices, and taps anywhere are
                        // blocked.
                        if (el.texts.a2.text == null)
                        {

                            if (chapterData.payload.plan.filters.Contains("thoughts"))
                            {
                                currState.text = el.texts.a1.text;
                                currState.headerText = el.name_alias;
                                currState.sceneHasMeThoughts = true;
                            }
                            else
                            {
                                currState.text = el.texts.a1.text;
                                currState.headerText = el.name_alias;
                                currState.sceneHasMe = true;
                            }
                        }
                        else
                        {
                            clicksAnywhereEnabled = false;
                            // In SMS mode the choices go to the phone and sceneHasAnswers stays
                            // false, so the answers panel is not shown.
                            if (currState.isSMSMode)
                            {
                                GamePlayPhoneSMS.instance.SetupAnswers(el);
                            }
                            else
                            {
                                SetupAnswers(el);
                            }

                        }
                    }
                }
            }
            else
            // NARRATIVE -->
            if (el.type.Equals("narrative"))
            {

                if (el.speaker)
                {
                    Debug.Log(el.DebugLog());
                    SetupNarrative(el);
                }
            }
            else
            // NPC -->
            if (el.type.Equals("npc"))
            {

                if (el.speaker)
                {
                    Debug.Log(el.DebugLog());
                    SetupNPC(el);
                }
            }
            else
            {
                /* EMOTION, KEYWORDS, PARAGRAPH */
            }
        }
        // In phone modes the scene characters are hidden.
        if (currState.isCallMode || currState.isSMSMode)
        {
            GameSceneView.instance.ForceNoCharacters();
        }

        Anim_ApplyNewView();
    }

    /// <summary>
    /// Fades out each bubble that prevState showed and returns how long to wait before showing new
    /// content: TIME_BUBBLE_FADEOUT if anything faded, otherwise 0. Each fade deactivates its panel
    /// only if currState does not use it, because Anim_ApplyBubblesShow fades a reused panel back
    /// in. The event image is hidden at once.
    /// </summary>
    private float Anim_ClosePrevItems()
    {
        EnableDisableEventImage(false);

        float delayTime = 0.0f;
        if (prevState.sceneHasNarrative)
        {
            narrativePanel.DOFade(0, TIME_BUBBLE_FADEOUT).OnComplete(() =>
            {
                if (!currState.sceneHasNarrative)
                {
                    EnableDisableNarrative(false);
                }
            });
            delayTime = TIME_BUBBLE_FADEOUT;
        }

        // NPC and Me bubbles were not shown in SMS mode, so there is nothing to fade for them.
        if ((prevState.sceneHasNPC) && (!prevState.isSMSMode))
        {
            npcPanel.DOFade(0, TIME_BUBBLE_FADEOUT).OnComplete(() =>
            {
                if (!currState.sceneHasNPC)
                {
                    EnableDisableNPCPanel(false);
                }
            });
            delayTime = TIME_BUBBLE_FADEOUT;
        }

        if ((prevState.sceneHasMe) && (!prevState.isSMSMode))
        {
            mePanel.DOFade(0, TIME_BUBBLE_FADEOUT).OnComplete(() =>
            {
                if (!currState.sceneHasMe)
                {
                    EnableDisableMePanel(false);
                }
            });
            delayTime = TIME_BUBBLE_FADEOUT;
        }

        if (prevState.sceneHasMeThoughts)
        {
            mePanelThoughts.DOFade(0, TIME_BUBBLE_FADEOUT).OnComplete(() =>
            {
                if (!currState.sceneHasMeThoughts)
                {
                    EnableDisableMePanelThoughts(false);
                }
            });
            delayTime = TIME_BUBBLE_FADEOUT;
        }

        if (prevState.sceneHasAnswers)
        {
            answersPanel.DOFade(0, TIME_BUBBLE_FADEOUT).OnComplete(() =>
            {
                if (!currState.sceneHasAnswers)
                {
                    EnableDisableAnswersPanel(false);
                }
            });
            delayTime = TIME_BUBBLE_FADEOUT;
        }

        if (prevState.sceneHasInputPanel)
        {
            inputBoxPanel.DOFade(0, TIME_BUBBLE_FADEOUT).OnComplete(() =>
            {
                if (!currState.sceneHasInputPanel)
                {
                    EnableDisableInputBox(false);
                }
            });
            delayTime = TIME_BUBBLE_FADEOUT;
        }

        return delayTime;
    }

    private void SetAllowClicksTrue()
    {
        // Reached by name through Invoke after the bubble fade-in.
        nextEnabled = true;
    }

    // ANSWERS
    private void SetupAnswers(ChapterDataResponse.Element el)
    {
        // Flags the answers panel for display; the labels go into currState in slot order.
        currState.sceneHasAnswers = true;
        BuildAnswersArray(el);
    }

    // NARRATIVE
    private void SetupNarrative(ChapterDataResponse.Element el)
    {
        // Joins every non-null slot with no separator: "A" and "B" become "AB".
        currState.sceneHasNarrative = true;

        string narrativeText = string.Empty;

        if (el.texts.a1.text != null)
        {
            narrativeText = narrativeText + el.texts.a1.text;
        }
        if (el.texts.a2.text != null)
        {
            narrativeText = narrativeText + el.texts.a2.text;
        }
        if (el.texts.a3.text != null)
        {
            narrativeText = narrativeText + el.texts.a3.text;
        }
        if (el.texts.a4.text != null)
        {
            narrativeText = narrativeText + el.texts.a4.text;
        }
        if (el.texts.a5.text != null)
        {
            narrativeText = narrativeText + el.texts.a5.text;
        }
        if (el.texts.a6.text != null)
        {
            narrativeText = narrativeText + el.texts.a6.text;
        }
        if (el.texts.a7.text != null)
        {
            narrativeText = narrativeText + el.texts.a7.text;
        }
        if (el.texts.a8.text != null)
        {
            narrativeText = narrativeText + el.texts.a8.text;
        }
        if (el.texts.a9.text != null)
        {
            narrativeText = narrativeText + el.texts.a9.text;
        }
        if (el.texts.a10.text != null)
        {
            narrativeText = narrativeText + el.texts.a10.text;
        }
        currState.text = narrativeText;
    }

    // NPC
    private void SetupNPC(ChapterDataResponse.Element el)
    {
        currState.sceneHasNPC = true;
        // The NPC header shows the element's name, whereas the Me bubble uses name_alias. The
        // gender is kept for the SMS path.
        currState.headerText = el.name;
        currState.text = el.texts.a1.text;
        currState.gender = el.gender;

        GameSceneView.instance.SetFocusOn(el.name);

        if (el.zoom)
        {
            GameSceneView.instance.SetZoomInCharacter(el.name);
        }

        // For "hide" or "voice", the character is hidden from the scene and the voice triangle is
        // shown.
        if (el.face.Equals("hide") || el.face.Equals("voice"))
        {
            GameSceneView.instance.SetHideCharacter(el.name);
            imageNPCVoiceTriangle.enabled = true;
        }
        else
        {
            imageNPCVoiceTriangle.enabled = false;
        }

        GameSceneView.instance.SetFace(el.face);

        // Genders other than male and female leave the header colours from the previous NPC.
        if (el.gender.Equals("male"))
        {
            imageNPCHeaderBackground.color = Config.GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR;
            textNPCHeader.color = Config.GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR;
        }

        if (el.gender.Equals("female"))
        {
            imageNPCHeaderBackground.color = Config.GAMEPLAY_BUBBLE_LABEL_FEMALE_BKCOLOR;
            textNPCHeader.color = Config.GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR;
        }
    }

    /// <summary>
    /// Builds two parallel lists in which index i holds slot i's text and value. Button n sends
    /// answer n+1, so these indices line up with answerSelected.
    /// </summary>
    private void BuildAnswersArray(ChapterDataResponse.Element el)
    {
        currState.answerTexts.Clear();
        currState.answerTextsValue.Clear();

        if (el.texts.a1.text != null)
        {
            currState.answerTexts.Add(el.texts.a1.text);
            currState.answerTextsValue.Add(el.texts.a1.value);
        }
        if (el.texts.a2.text != null)
        {
            currState.answerTexts.Add(el.texts.a2.text);
            currState.answerTextsValue.Add(el.texts.a2.value);
        }
        if (el.texts.a3.text != null)
        {
            currState.answerTexts.Add(el.texts.a3.text);
            currState.answerTextsValue.Add(el.texts.a3.value);
        }
        if (el.texts.a4.text != null)
        {
            currState.answerTexts.Add(el.texts.a4.text);
            currState.answerTextsValue.Add(el.texts.a4.value);
        }
        if (el.texts.a5.text != null)
        {
            currState.answerTexts.Add(el.texts.a5.text);
            currState.answerTextsValue.Add(el.texts.a5.value);
        }
        if (el.texts.a6.text != null)
        {
            currState.answerTexts.Add(el.texts.a6.text);
            currState.answerTextsValue.Add(el.texts.a6.value);
        }
        if (el.texts.a7.text != null)
        {
            currState.answerTexts.Add(el.texts.a7.text);
            currState.answerTextsValue.Add(el.texts.a7.value);
        }
        if (el.texts.a8.text != null)
        {
            currState.answerTexts.Add(el.texts.a8.text);
            currState.answerTextsValue.Add(el.texts.a8.value);
        }
        if (el.texts.a9.text != null)
        {
            currState.answerTexts.Add(el.texts.a9.text);
            currState.answerTextsValue.Add(el.texts.a9.value);
        }
        if (el.texts.a10.text != null)
        {
            currState.answerTexts.Add(el.texts.a10.text);
            currState.answerTextsValue.Add(el.texts.a10.value);
        }
    }

    /// <summary>
    /// Gated by nextEnabled. When a child screen is open, the tap is ignored without clearing
    /// nextEnabled, so the first tap after closing still works.
    /// </summary>
    private void processClick()
    {
        if (nextEnabled)
        {
            if (isOpenChildObject)
            {
                return;
            }

            AudioManager.SharedInstance.PlayTapSound();
            nextEnabled = false;
            SendChapterAnswer();
        }
    }

    /// <summary>
    /// A tap during typing only skips the text; the next tap can advance. Taps are ignored while
    /// loading or while clicksAnywhereEnabled is off.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (isTextTyping)
        {
            currentTextTyping.Skip();
            AudioManager.SharedInstance.PlayTapSound();
            return;
        }

        if (clicksAnywhereEnabled && !LoadingPanel.instance.IsLoading())
        {
            processClick();
        }
    }

    /// <summary>
    /// True when the element speaks and any of its first five input slots exists.
    /// </summary>
    private bool ElementHasInputs(ChapterDataResponse.Element el)
    {
        if ((el.inputs != null) && el.speaker)
        {
            if (el.inputs.a1 != null)
            {
                return true;
            }
            if (el.inputs.a2 != null)
            {
                return true;
            }
            if (el.inputs.a3 != null)
            {
                return true;
            }
            if (el.inputs.a4 != null)
            {
                return true;
            }
            if (el.inputs.a5 != null)
            {
                return true;
            }
        }
        return false;
    }

    // INPUT BOX PANEL
    public void EnableDisableInputBox(bool b)
    {
        inputBoxPanel.gameObject.SetActive(b);
    }

    // NARRATIVE PANEL
    public void EnableDisableNarrative(bool b)
    {
        narrativePanel.gameObject.SetActive(b);
    }

    // NPC PANEL
    public void EnableDisableNPCPanel(bool b)
    {
        npcPanel.gameObject.SetActive(b);
    }

    // ME PANEL
    public void EnableDisableMePanel(bool b)
    {
        mePanel.gameObject.SetActive(b);
    }

    // ME THOUGHTS PANEL
    public void EnableDisableMePanelThoughts(bool b)
    {
        mePanelThoughts.gameObject.SetActive(b);
    }

    // ANSWERS PANEL
    public void EnableDisableAnswersPanel(bool b)
    {
        answersPanel.gameObject.SetActive(b);
    }

    // EVENT IMAGE PANEL
    public void EnableDisableEventImage(bool b)
    {
        // The image and its frame are always toggled together.
        eventImage.gameObject.SetActive(b);
        eventImageFrame.gameObject.SetActive(b);
    }

    // These buttons are linked in the editor
    public void OnAnswerButton(int n)
    {
        // The one-int overload gives the editor a single-int signature to bind. This call resolves
        // to the overload taking two parameters, with ignoreNextEnabled false.
        OnAnswerButton(n, false);
    }

    public void OnAnswerButton(int n, bool ignoreNextEnabled = false)
    {
        // The loading check applies even when ignoreNextEnabled is true.
        if (LoadingPanel.instance.IsLoading())
        {
            return;
        }

        // Converts the 0-based button index to the 1-based answer: button 2 sends answer 3. The
        // value is stored even when nextEnabled blocks the send.
        answerSelected = n + 1;
        if (nextEnabled || ignoreNextEnabled)
        {
            AudioManager.SharedInstance.PlayTapSound();
            nextEnabled = false;
            SendChapterAnswer();
        }
    }

    public void OnInputDataOK()
    {
        if (LoadingPanel.instance.IsLoading())
        {
            return;
        }

        // Blank or whitespace-only input does nothing. The same trimmed text is what
        // _PutChapterAnswer sends.
        if (nextEnabled && textAskDialogInputField.text.Trim().Length > 0)
        {
            AudioManager.SharedInstance.PlayTapSound();
            nextEnabled = false;
            SendChapterAnswer();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // In Unity, the Android back button arrives as Escape.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!isOpenChildObject)
                BackEvent();
        }
    }

    private void BackEvent()
    {
        GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
    }

    public void UpdateOpenChildObject()
    {
        // Re-enables taps and Escape after a child screen closes, and restores the auto rotation
        // that InAppClickEvent replaced with portrait.
        isOpenChildObject = false;
        GameManager.SetRotationAuto();
    }

    /// <summary>
    /// Compacts the ten text slots so every entry with text moves to the front in its original
    /// order, and empty slots fill the tail. For example, slots (null, "x", null, "y", …) become ("x",
    /// "y", empty, …). Later code relies on this: it reads a1 as the first line and uses a2 == null
    /// to mean "single line". The shared textSlots buffer is overwritten on every call, so this is not
    /// re-entrant.
    /// </summary>
    private void SortAndCleanTextsArray(ChapterDataResponse.Texts texts)
    {
               
        textSlots[0] = texts.a1;
        textSlots[1] = texts.a2;
        textSlots[2] = texts.a3;
        textSlots[3] = texts.a4;
        textSlots[4] = texts.a5;
        textSlots[5] = texts.a6;
        textSlots[6] = texts.a7;
        textSlots[7] = texts.a8;
        textSlots[8] = texts.a9;
        textSlots[9] = texts.a10;

        int sortedIndex = 0;
        for (int i = 0; i < 10; i++)
        {
            // When the slot at sortedIndex is empty, shift the rest down one place, leaving an empty last
            // slot, and test sortedIndex again on the next pass without advancing it. Stop early once only
            // empty slots remain.
            if ((textSlots[sortedIndex] == null) || (textSlots[sortedIndex].text == null))
            {
                for (int j = sortedIndex; j < 9; j++)
                {
                    textSlots[j] = textSlots[j + 1];
                }
                textSlots[9] = new ChapterDataResponse.TextItem();

                bool finished = true;
                // Si estan todos a null en la lista
                for (int k = sortedIndex; k <= 9; k++)
                {
                    if ((textSlots[k] != null) && (textSlots[k].text != null))
                    {
                        finished = false;
                    }
                }
                if (finished)
                {
                    break;
                }
            }
            else
            {
                sortedIndex++;
            }
        }

        // Writes the compacted order back into the element's own Texts, so ShowElements,
        // SetupNarrative and BuildAnswersArray all see the compacted slots.
        texts.a1 = textSlots[0];
        texts.a2 = textSlots[1];
        texts.a3 = textSlots[2];
        texts.a4 = textSlots[3];
        texts.a5 = textSlots[4];
        texts.a6 = textSlots[5];
        texts.a7 = textSlots[6];
        texts.a8 = textSlots[7];
        texts.a9 = textSlots[8];
        texts.a10 = textSlots[9];
    }

    private bool Response_OutOfPAPoints(ChapterDataResponse.RootObject response)
    {
        // Running out of points is signalled by events.bank equal to "consumable".
        if ((response.payload.events != null) && (response.payload.events.bank != null) && response.payload.events.bank.Equals("consumable"))
        {
            return true;
        }
        return false;
    }

    public void BtnEventImageClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Closes the event image without affecting the current step.
        EnableDisableEventImage(false);
    }

    /// <summary>
    /// Display description of one step: phone modes, NPC id, sound flag, which bubbles to show, and
    /// the single text, header and gender they share. Used as currState and prevState.
    /// </summary>
    private class GamePlayScreenState
    {
        public bool isCallMode;
        public bool isSMSMode;
        public int npc_id;
        public bool hasSoundEvent;

        public bool sceneHasNarrative;
        public bool sceneHasNPC;
        public bool sceneHasMe;
        public bool sceneHasMeThoughts;
        public bool sceneHasAnswers;
        public bool sceneHasInputPanel;

        public string headerText;
        public string text;
        public string gender;

        public List<string> answerTexts = new List<string>();
        public List<int> answerTextsValue = new List<int>();

        public void CopyTo(GamePlayScreenState t)
        {
            t.isCallMode = isCallMode;
            t.isSMSMode = isSMSMode;
            t.npc_id = npc_id;
            t.hasSoundEvent = hasSoundEvent;
            t.sceneHasNarrative = sceneHasNarrative;
            t.sceneHasNPC = sceneHasNPC;
            t.sceneHasMe = sceneHasMe;
            t.sceneHasMeThoughts = sceneHasMeThoughts;
            t.sceneHasAnswers = sceneHasAnswers;
            t.sceneHasInputPanel = sceneHasInputPanel;

            t.headerText = headerText;
            t.text = text;
            t.gender = gender;

            // The lists are assigned by reference, not copied, so after CopyTo both states hold
            // the same two lists.
            t.answerTexts = answerTexts;
            t.answerTextsValue = answerTextsValue;
        }

        public void Reset()
        {
            isCallMode = false;
            isSMSMode = false;
            npc_id = 0;
            hasSoundEvent = false;

            sceneHasNarrative = false;
            sceneHasNPC = false;
            sceneHasMe = false;
            sceneHasMeThoughts = false;
            sceneHasAnswers = false;
            sceneHasInputPanel = false;

            headerText = string.Empty;
            text = string.Empty;
            gender = string.Empty;

            // Clears the lists in place, which also empties them for any state that shares them
            // through CopyTo.
            answerTexts.Clear();
            answerTextsValue.Clear();
        }
    }
}
