/*
 * Fills one chapter card from a server chapter record and starts or restarts that chapter.
 * DisplayChapterData stores the record and sets the card's image and title. A parent lock greys
 * the card; otherwise the card shows a restart button when the record allows it. A check mark
 * tracks completion and a play icon tracks whether the chapter can be continued. Restart goes
 * through a confirmation popup to PopupCallback, and Play sends the start request directly. Both
 * write ChapterScreen.currentChapterId from the response and switch to gameplay.
 */
using System;
using Assets.Scripts.Api;
using ModelsPostMassage;
using Newtonsoft.Json;
using Proyecto26;
using ThirdParty;
using ThirdParty.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class DisplayChapter : MonoBehaviour
{
    public Text txtChapterTitle;
    public Image imgBg;
    public GameObject imgLock;
    public AspectRatioFitter bgRatio;
    public Button btnReload;
    public Image[] imgChapters;
    public Material grayMaterial;
    [SerializeField]
    private GameObject checkMark;
    [SerializeField]
    private GameObject playIcon;

    /// <summary>
    /// Set only by DisplayChapterData; every click handler reads it, so the card has to be filled
    /// before it can be clicked.
    /// </summary>
    ChaptersGroupResponse.Chapter chapterDetail;

    public void DisplayChapterData(int index, Sprite sprite, ChaptersGroupResponse.Chapter chapterDetail)
    {
        this.chapterDetail = chapterDetail;

        bgRatio.aspectRatio = (float)AssetCache.instance.LoadSprite("game_ui_back").texture.width / AssetCache.instance.LoadSprite("game_ui_back").texture.height;
        imgBg.sprite = sprite;
        txtChapterTitle.text = chapterDetail.slug;

        // Both are hidden first so that a card filled again doesn't keep them from an earlier
        // record.
        btnReload.gameObject.SetActive(false);
        imgLock.gameObject.SetActive(false);

        // A locked card gets gray colour and the gray material on the background, title and first
        // chapter image. An unlocked card resets all three to white with no material, so a card
        // that goes from locked to unlocked is fully restored.
        if (chapterDetail.locked.parent)
        {
            imgLock.SetActive(true);
            imgBg.color = Color.gray;
            txtChapterTitle.color = Color.gray;
            // imgChapters needs at least one element, or this line throws.
            imgChapters[0].color = Color.gray;
            imgBg.material = grayMaterial;
            txtChapterTitle.material = grayMaterial;
            imgChapters[0].material = grayMaterial;
        }
        else
        {
            imgBg.color = Color.white;
            txtChapterTitle.color = Color.white;
            imgChapters[0].color = Color.white;
            imgBg.material = null;
            txtChapterTitle.material = null;
            imgChapters[0].material = null;
            if (chapterDetail.can_restart)
            {
                btnReload.gameObject.SetActive(true);
            }
        }
        // These two flags are applied whether the card is locked or not.
        checkMark.SetActive(chapterDetail.completed);
        playIcon.SetActive(chapterDetail.can_continue);
    }

    public void ReloadClickEvent()
    {
        // Passes this card as the popup target; confirming the popup leads to PopupCallback, which
        // sends the restart request.
        PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("CHAPTER_RESTART_TITLE"), LocalizationManager.SharedInstance.GetValueForKey("CHAPTER_RESTART_TEXT"), this, false, false);
    }

    public void PopupCallback()
    {
        RequestHelper options = new RequestHelper
        {
            Uri = RestApi.getAPI_ChapterRestart(chapterDetail.id),
            Method = "PUT",
            Body = new PostMessage(),
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };
        RestClient.Put<ChapterDataResponse.RootObject>(options).Then(response =>
        {
            if (GameManager.instance.Response_IsLoggedOut(response))
            {
                return;
            }
            if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("getAPI_ChapterRestart", response, true);
                return;
            }
            Debug.Log(response.session.avatar.chapter_id);
            // Uses the chapter id from the session avatar in the response, not chapterDetail.id,
            // and writes it to ChapterScreen's static id.
            ChapterScreen.currentChapterId = response.session.avatar.chapter_id;
            StartChapter();
            AnalyticsManager.SharedInstance.TrackContentEvent("chapter_restart", string.Empty);
        }).Catch(err =>
        {
            LoadingPanel.instance.EnableDisableObject(false, false);
            InfoPanel.instance.ShowExceptionMessage(err);
        });
    }

    public void PlayButtonClickEvent()
    {
        RequestHelper options = new RequestHelper
        {
            Uri = RestApi.getAPI_ChapterStart(chapterDetail.id),
            Method = "PUT",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };
        RestClient.Put<ChapterDataResponse.RootObject>(options).Then(response =>
        {
            if (GameManager.instance.Response_IsLoggedOut(response))
            {
                return;
            }
            if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("getAPI_ChapterStart", response, true);
                return;
            }
            ChapterScreen.currentChapterId = response.session.avatar.chapter_id;
            StartChapter();
            AnalyticsManager.SharedInstance.TrackContentEvent("chapter_start", string.Empty);
        }).Catch(err =>
        {
            LoadingPanel.instance.EnableDisableObject(false, false);
            InfoPanel.instance.ShowExceptionMessage(err);
        });
    }

    public void LockedChapterClickEvent()
    {
        // Only locked chapters show the popup; its callback is empty, so closing it takes no
        // action.
        if (chapterDetail.locked.parent)
        {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("CHAPTER_LOCKED_TITLE"), LocalizationManager.SharedInstance.GetValueForKey("CHAPTER_LOCKED_TEXT"), _ => { }, true, true);
        }
    }

    private void StartChapter()
    {
        // Unlike ChapterScreen's start, this path shows no interstitial.
        GameManager.instance.SwitchTo(ScreenList.GAME_PLAY_SCREEN, chapterDetail.id, chapterDetail.slug, chapterDetail.title);
        AudioManager.SharedInstance.PlayGamePlayMusic(true);
    }
}
