/*
 * Drives an in-game phone chat panel. It tweens the panel on and off screen, fills a scroll
 * container with outgoing and incoming message bubbles (from a server reply or one call at a
 * time), and shows up to five answer choices. CustomInit must run first so baseLoc and baseScale
 * hold the resting pose; otherwise they stay zero and the show tween targets the origin at zero
 * scale. SetupAnswers fills answerTexts, which OnAnswerButton then reads by slot index. Each time
 * a bubble is added, delayed Invoke calls scroll to the bottom and rebuild the layout.
 */
using DG.Tweening;
using Proyecto26;
using RSG;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class GamePlayPhoneSMS : MonoBehaviour
{
    public static GamePlayPhoneSMS instance;

    /// <summary>
    /// Ensures the resting pose is captured only once, so later CustomInit calls made while the
    /// panel sits at hiddenLoc do not overwrite it with the hidden pose.
    /// </summary>
    private bool wasBaseInit;
    private Vector3 hiddenScale = new Vector3(0.5f, 0.5f, 0.5f);
    private Vector3 hiddenLoc = new Vector3(0, -2000, 0);
    private Vector3 baseLoc, baseScale;
    /// <summary>
    /// Guards both show and hide against repeat calls; it starts true so the first ShowPhoneInAnim
    /// proceeds.
    /// </summary>
    private bool hidden = true;

    public ScrollRect scrollRect;
    /// <summary>
    /// answerTexts and answerTextsValue are parallel lists: entry n of one belongs with entry n of
    /// the other.
    /// </summary>
    private List<string> answerTexts = new List<string>();
    private List<int> answerTextsValue = new List<int>();
    /// <summary>
    /// objAnswers, objSeparators and objAnswersText are indexed 0 to 4 by fixed loops, so each
    /// needs at least five entries.
    /// </summary>
    public GameObject[] objAnswers;
    public GameObject[] objSeparators;
    public Text[] objAnswersText;
    public Text headerText;
    public Transform container;
    public GameObject incomingSMSView;
    public GameObject outcomingSMSView;
    private string answerNameAlias;

    void Awake()
    {
        instance = this;
        EnableDisableObject(false);
        headerText.text = string.Empty;
        for(int i = 0; i < 5; i++)
        {
            objAnswers[i].SetActive(false);
            objSeparators[i].SetActive(false);
        }
    }

    public void CustomInit()
    {
        if (!wasBaseInit)
        {
            wasBaseInit = true;
            baseLoc = transform.localPosition;
            baseScale = transform.localScale;
        }

        // Every call, including the first, ends with the panel in the hidden pose and inactive.
        transform.localPosition = hiddenLoc;
        transform.localScale = hiddenScale;

        hidden = true;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }


    /// <summary>
    /// The move takes 1s, and the scale tween starts at 0.7s and ends at 1.2s, overlapping the
    /// move's last 0.3s. Only Y is tweened, so X keeps hiddenLoc's 0.
    /// </summary>
    private void _ShowPhoneInAnim()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOLocalMoveY(baseLoc.y, 1f));
        sequence.Insert(0.7f, transform.DOScale(baseScale, 0.5f));

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears the thread, then adds one bubble per item in list order. Items of type "me" get the
    /// outgoing view; items of type "npc" get the incoming view, colored by gender; any other type
    /// is skipped. Only each item's first text is used.
    /// </summary>
    void UpdatePhoneMessagesFromServer(ChapterSMSResponse.RootObject response)
    {
        ClearMessagesContainer();

        for(int i = 0; i < response.payload.items.Count; i++)
        {
            ChapterSMSResponse.Item item = response.payload.items[i];

            if (item.type.Equals("me"))
            {
                GameObject bubble = Instantiate(outcomingSMSView);
                SMSView smsView = bubble.GetComponent<SMSView>();
                smsView.SetText(item.texts[0].text);
                smsView.SetHeaderText(item.name);
                smsView.SetHeaderTextColor(Assets.Scripts.Api.Config.GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR);
                // SetParent keeps world placement, so scale and local position are reset
                // afterwards to let the container layout place the bubble.
                bubble.transform.SetParent(container);
                bubble.transform.localScale = new Vector2(1f, 1f);
                bubble.transform.localPosition = new Vector3(1f, 1f, 0);
            }

            if (item.type.Equals("npc"))
            {
                var bubble = Instantiate(incomingSMSView);
                SMSView smsView = bubble.GetComponent<SMSView>();
                smsView.SetText(item.texts[0].text);
                smsView.SetHeaderText(item.name);
                // The comparison is case-sensitive, so any value other than exactly "male" gets
                // the female color.
                if(item.gender.Equals("male"))
                {
                    smsView.SetHeaderTextColor(Assets.Scripts.Api.Config.GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR);
                }
                else
                {
                    smsView.SetHeaderTextColor(Assets.Scripts.Api.Config.GAMEPLAY_BUBBLE_LABEL_FEMALE_BKCOLOR);
                }
                bubble.transform.SetParent(container);
                bubble.transform.localScale = new Vector2(1f, 1f);
                bubble.transform.localPosition = new Vector3(1f, 1f, 0);
            }
        }

        // Scrolls at 0.1s, then rebuilds the layout at 0.2s, giving Unity frames to size the new
        // children first.
        Invoke("RecalcScrollbar", 0.1f);
        Invoke("ForceScrollBarToRecalc", 0.2f);
    }

    /// <summary>
    /// hidden is cleared before the request is sent, so further calls return at once while the
    /// request is pending or after it fails. For a nonzero npc_id, the panel appears only after a
    /// successful reply has rebuilt the thread.
    /// </summary>
    public void ShowPhoneInAnim(int npc_id)
    {
        if (!hidden)
            return;
        hidden = false;

        if (npc_id != 0)
        {
            RequestHelper request = new RequestHelper
            {
                Uri = Assets.Scripts.Api.RestApi.getAPI_chapterSMSList(npc_id),
                Method = "GET",
                Headers = GameManager.instance.getGameData().buildAuthDict()
            };

            RestClient.Get<ChapterSMSResponse.RootObject>(request).Then(response =>
            {
                if (GameManager.instance.Response_IsLoggedOut(response))
                    return;

                if (GameManager.instance.Response_HasErrors(response))
                {
                    GameManager.instance.Response_ShowErrors("getAPI_chapterSMSList", response, true);
                    return;
                }

                UpdatePhoneMessagesFromServer(response);

                _ShowPhoneInAnim();
            }).Catch(err =>
            {
                InfoPanel.instance.ShowExceptionMessage(err);
            });
        }
        else
        {
            // An npc_id of 0 reveals the panel with the current bubbles left untouched.
            _ShowPhoneInAnim();
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so destroying children inside the loop does
    /// not alter the set being enumerated.
    /// </summary>
    public void ClearMessagesContainer()
    {
        foreach(Transform child in container)
        {
            Destroy(child.gameObject);
        }
    }
    /// <summary>
    /// Moves and shrinks in parallel over 1s while the object stays active. The bubbles are cleared
    /// at 1s, once the panel is off screen.
    /// </summary>
    public void HidePhoneOutAnim()
    {
        if (hidden)
            return;
        hidden = true;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOLocalMoveY(hiddenLoc.y, 1f));
        sequence.Insert(0f, transform.DOScale(hiddenScale, 1f));

        Invoke("ClearMessagesContainer", 1f);
    }

    /// <summary>
    /// Appends one incoming bubble without clearing the thread.
    /// </summary>
    public void SetupNPC(string headerText, string text, string gender)
    {
        var bubble = Instantiate(incomingSMSView);
        SMSView smsView = bubble.GetComponent<SMSView>();
        smsView.SetText(text);
        smsView.SetHeaderText(headerText);
        if (gender.Equals("male"))
        {
            smsView.SetHeaderTextColor(Assets.Scripts.Api.Config.GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR);
        }
        else
        {
            smsView.SetHeaderTextColor(Assets.Scripts.Api.Config.GAMEPLAY_BUBBLE_LABEL_FEMALE_BKCOLOR);
        }
        bubble.transform.SetParent(container);
        bubble.transform.localScale = new Vector2(1f, 1f);
        bubble.transform.localPosition = new Vector3(1f, 1f, 0);

        Invoke("RecalcScrollbar", 0.1f);
        Invoke("ForceScrollBarToRecalc", 0.2f);
    }

    /// <summary>
    /// Forces a canvas update and recomputes the container layout, so the content height and the
    /// scroll range include the new bubbles.
    /// </summary>
    void ForceScrollBarToRecalc()
    {
        VerticalLayoutGroup layout = container.GetComponent<VerticalLayoutGroup>();
        Canvas.ForceUpdateCanvases();
        layout.CalculateLayoutInputHorizontal();
        layout.CalculateLayoutInputVertical();
        layout.SetLayoutHorizontal();
        layout.SetLayoutVertical();
    }

    public void SetupMe(string headerText, string text)
    {
        GameObject bubble = Instantiate(outcomingSMSView);
        SMSView smsView = bubble.GetComponent<SMSView>();
        smsView.SetText(text);
        smsView.SetHeaderText(headerText);
        smsView.SetHeaderTextColor(Assets.Scripts.Api.Config.GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR);
        bubble.transform.SetParent(container);
        bubble.transform.localScale = new Vector2(1f, 1f);
        bubble.transform.localPosition = new Vector3(1f, 1f, 0);

        Invoke("RecalcScrollbar", 0.1f);
        Invoke("ForceScrollBarToRecalc", 0.2f);
    }

    /// <summary>
    /// 0 is the bottom of the vertical range, which keeps the newest message in view.
    /// </summary>
    void RecalcScrollbar()
    {
        scrollRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// Ignored while loading. Hides all answer slots, echoes answer n as an outgoing bubble under
    /// answerNameAlias, then forwards n to GamePlayScreen. n must index answerTexts from the last
    /// SetupAnswers call.
    /// </summary>
    public void OnAnswerButton(int n)
    {
        if (LoadingPanel.instance.IsLoading())
            return;

        ClearAnswers();

        GameObject bubble = Instantiate(outcomingSMSView);
        SMSView smsView = bubble.GetComponent<SMSView>();
        smsView.SetText(answerTexts[n]);
        smsView.SetHeaderText(answerNameAlias);
        smsView.SetHeaderTextColor(Assets.Scripts.Api.Config.GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR);
        bubble.transform.SetParent(container);
        bubble.transform.localPosition = new Vector2(1f, 1f);
        bubble.transform.localScale = new Vector2(1f, 1f);

        Invoke("RecalcScrollbar", 0.1f);
        Invoke("ForceScrollBarToRecalc", 0.2f);
        // A second scroll at 0.25s runs after the 0.2s layout rebuild has changed the content
        // height.
        Invoke("RecalcScrollbar", 0.25f);

        GamePlayScreen.instance.OnAnswerButton(n, true);
    }

    public void ClearAnswers()
    {
        for (int i = 0; i < 5; i++)
        {
            objAnswers[i].SetActive(false);
            objSeparators[i].SetActive(false);
        }
    }

    /// <summary>
    /// Slot indices follow the compacted list, not a1 to a5. For example, if only a1, a2 and a4
    /// have text, slots 0 to 2 show a1, a2 and a4, slots 3 and 4 are hidden, and button 2 means a4.
    /// </summary>
    public void SetupAnswers(ChapterDataResponse.Element el)
    {
        answerTexts.Clear();
        answerTextsValue.Clear();
        answerNameAlias = el.name_alias;

        BuildAnswersArray(el);

        int count = 0;
        for(; count < answerTexts.Count; count++)
        {
            objAnswers[count].SetActive(true);
            objSeparators[count].SetActive(true);
            objAnswersText[count].text = answerTexts[count];
            // Toggling twice leaves the label in its prior active state.
            objAnswersText[count].gameObject.SetActive(!objAnswersText[count].gameObject.activeSelf);
            objAnswersText[count].gameObject.SetActive(!objAnswersText[count].gameObject.activeSelf);
        }

        // Continues from where the first loop stopped, hiding the unused slots up to five.
        for(; count < 5; count++)
        {
            objAnswers[count].SetActive(false);
            objSeparators[count].SetActive(false);
        }

        // The answers layout group is taken from the parent of the first slot.
        VerticalLayoutGroup answersLayout = objAnswers[0].transform.parent.GetComponent<VerticalLayoutGroup>();
        Canvas.ForceUpdateCanvases();
        answersLayout.CalculateLayoutInputHorizontal();
        answersLayout.CalculateLayoutInputVertical();
        answersLayout.SetLayoutHorizontal();
        answersLayout.SetLayoutVertical();

        // A throwaway bubble is parented under the answers layout and destroyed at the end of this
        // frame.
        GameObject bubble = Instantiate(outcomingSMSView);
        bubble.transform.SetParent(answersLayout.transform);
        bubble.transform.localPosition = new Vector2(1f, 1f);
        bubble.transform.localScale = new Vector2(1f, 1f);
        Destroy(bubble);
        Invoke("RecalcScrollbar", 0.1f);
    }

    /// <summary>
    /// Adds at most five answers in order a1 to a5, skipping any whose text is null.
    /// </summary>
    void BuildAnswersArray(ChapterDataResponse.Element el)
    {
        if (el.texts.a1.text != null)
        {
            answerTexts.Add(el.texts.a1.text);
            answerTextsValue.Add(el.texts.a1.value);
        }
        if (el.texts.a2.text != null)
        {
            answerTexts.Add(el.texts.a2.text);
            answerTextsValue.Add(el.texts.a2.value);
        }
        if (el.texts.a3.text != null)
        {
            answerTexts.Add(el.texts.a3.text);
            answerTextsValue.Add(el.texts.a3.value);
        }
        if (el.texts.a4.text != null)
        {
            answerTexts.Add(el.texts.a4.text);
            answerTextsValue.Add(el.texts.a4.value);
        }
        if (el.texts.a5.text != null)
        {
            answerTexts.Add(el.texts.a5.text);
            answerTextsValue.Add(el.texts.a5.value);
        }
    }
}
