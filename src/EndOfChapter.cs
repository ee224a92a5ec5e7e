/*
 * Shows the end-of-chapter vote. Enabling resets both vote icons and hides the navigation buttons.
 * The first like or dislike click moves the chosen icon to the centre, fades the other and posts
 * the vote. A successful post fades in the back button and, when nextChapterValue is set, the
 * next-chapter button, and unlocks them. score is the vote guard: -1 means no vote has been cast
 * yet.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EndOfChapter : MonoBehaviour 
{
    public static EndOfChapter instance;

    public GameObject btnNextChapter;
    public GameObject btnBackToChapters;

    public Image likeResultYes;
    public Image likeResultNo;
    public Text textThanks;

    public Image imgNextChapter, imgBackToChapters, imgDlgBackground;

    private int currState;

    private int score;

    private Vector3 likeResultYesPosition, likeResultNoPosition;

    /// <summary>
    /// States are plain ints; SetState handles only these two.
    /// </summary>
    public static int EOC_STATE_BEFORE_RANK = 0,
        EOC_STATE_AFTER_RANK = 1;

    private void Awake()
    {
        instance = this;
        // Where the vote icons stand before a vote moves one to the centre.
        likeResultYesPosition = likeResultYes.transform.localPosition;
        likeResultNoPosition = likeResultNo.transform.localPosition;
		EnableDisable(false);
    }

	public int currentChapterId;

	/// <summary>
	/// -1 means no next chapter, so the next-chapter button stays hidden after the vote.
	/// </summary>
	public int nextChapterValue = -1;

    public void EnableDisable(bool v)
    {
        gameObject.SetActive(v);
        if (v)
        {
            SetState(EOC_STATE_BEFORE_RANK);
            // Resetting score to -1 allows the like and dislike handlers to act again.
            score = -1;
            likeResultNo.color = Color.white;
            likeResultYes.color = Color.white;
            likeResultNo.transform.localPosition = likeResultNoPosition;
            likeResultYes.transform.localPosition = likeResultYesPosition;
            
            imgDlgBackground.sprite = AssetCache.instance.LoadSprite ("game_ui_back");
        }
    }

    void _EnableObj()
    {
        EnableDisable(true);
    }

    /// <summary>
    /// Invoke finds _EnableObj by name, so renaming it breaks this delayed show without a compile
    /// error.
    /// </summary>
    public void EnableDelayed()
    {
        Invoke("_EnableObj", 2f);
    }

    /// <summary>
    /// The before state clears the thanks text and hides both buttons. The after state fades the
    /// thanks text from transparent over 1 s. In both states navigation stays locked until the
    /// server accepts the vote.
    /// </summary>
    public void SetState(int n)
    {
        currState = n;

        if (currState == EOC_STATE_BEFORE_RANK)
        {
            textThanks.text = string.Empty;
            EnableButtons(false);
            likeResultYes.gameObject.SetActive(true);
            likeResultNo.gameObject.SetActive(true);

            btnBackToChapters.SetActive(false);
            btnNextChapter.SetActive(false);
        }
        else if (currState == EOC_STATE_AFTER_RANK)
        {
            EnableButtons(false);
            textThanks.text = LocalizationManager.SharedInstance.GetValueForKey ("OK_THANKS");
            textThanks.color = new Color(1f,1f,1f,0f);
            textThanks.DOFade(1f, 1f).SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// Gate for both navigation handlers; it is set true only after a successful vote post.
    /// </summary>
    private bool buttonsEnabled;
    private void EnableButtons(bool v)
    {
        buttonsEnabled = v;
    }

    public void BtnLikeClicked()
    {
        // Only the first click counts; later clicks on either icon do nothing until
        // EnableDisable(true) resets score.
        if (score == -1)
        {
            score = 1;
            SetState(EOC_STATE_AFTER_RANK);

            SendRequestLike(score);

            // x = 0 is the middle of the parent. The chosen icon fades to half alpha while the
            // other fades out entirely.
            likeResultYes.transform.DOLocalMoveX(0, 1f);
            likeResultYes.DOColor(new Color(1f, 1f, 1f, 0.5f), 1f);
            likeResultNo.DOColor(new Color(1f, 1f, 1f, 0.0f), 1f);
        }
    }

    public void BtnDislikeClicked()
    {
        if (score == -1)
        {
            score = 0;
            SetState(EOC_STATE_AFTER_RANK);
            SendRequestLike(score);

            likeResultNo.transform.DOLocalMoveX(0, 1f);
            likeResultNo.DOColor(new Color(1f, 1f, 1f, 0.5f), 1f);
            likeResultYes.DOColor(new Color(1f, 1f, 1f, 0.0f), 1f);
        }
    }


    /// <summary>
    /// v is 1 for like and 0 for dislike, and it is sent as part of the URI.
    /// </summary>
    void SendRequestLike(int v)
    {
        LoadingPanel.instance.EnableDisableObject(true);

	    var request = new Proyecto26.RequestHelper()
	    {
		    Uri = Assets.Scripts.Api.RestApi.getAPI_likeOrDislikeChapterEnd(v),
            Method = "POST",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        Proyecto26.RestClient.Post<ChapterLikeResponse.RootObject>(request)
            .Then(response =>
            {
                LoadingPanel.instance.EnableDisableObject(false);
                // On logout or a server error the buttons are never unlocked, so the dialog stays
                // without navigation.
                if (GameManager.instance.Response_IsLoggedOut(response)) return;

                if (GameManager.instance.Response_HasErrors(response))
                {
	                GameManager.instance.Response_ShowErrors("getAPI_likeOrDislikeChapterEnd", response, true);
                    return;
                }

                if (nextChapterValue == -1)
                {
                    btnNextChapter.SetActive(false);
                }
                else
                {
                    imgNextChapter.DOFade(1f, 1f).SetEase(Ease.Linear);
                    btnNextChapter.SetActive(true);
                }

                EnableButtons(true);

                imgBackToChapters.DOFade(1f, 1f).SetEase(Ease.Linear);

                btnBackToChapters.SetActive(true);

                // Alpha is set to 0 after the DOFade calls; the fades take their start value when
                // they first run, so both buttons still fade in from transparent.
                imgBackToChapters.color = new Color(imgBackToChapters.color.r, imgBackToChapters.color.g, imgBackToChapters.color.b, 0f);
                imgNextChapter.color = new Color(imgNextChapter.color.r, imgNextChapter.color.g, imgNextChapter.color.b, 0f);

            })
            .Catch(err =>
            {
                InfoPanel.instance.ShowExceptionMessage(err);
                LoadingPanel.instance.EnableDisableObject(false);
                // The vote was not sent: the dialog starts over so that it can be given again.
                EnableDisable(true);
            });
    }

    public void BtnBackToChaptersClicked()
    {
        if (buttonsEnabled)
            GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
    }

    public void BtnNextChapterClicked()
    {
        if (buttonsEnabled)
	        GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTER_TITLE, nextChapterValue);
    }

}
