/*
 * Builds one season row of chapter tiles and scrolls to the current chapter. DisplaySeasonData
 * spawns a tile for each chapter, keeps it for later cleanup, and marks whether the current
 * chapter is in this season. When it is, the inner list scrolls horizontally toward that chapter,
 * and SetScroll can move the outer list vertically to this row. ClearCurrentData returns the
 * spawned tiles to the Spawner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisplaySeason : MonoBehaviour
{
    public List<ChaptersGroupResponse.Chapter> chapters;
    public Text txtGroupName;
    public Transform chapterObjectParent;
    private List<GameObject> chaptersList = new List<GameObject>();
    private GameObject nativeAdGO;

    public bool hasCurrentChapter;

    public void DisplaySeasonData(string groupName, List<ChaptersGroupResponse.Chapter> chapters)
    {
        this.chapters = chapters;
        txtGroupName.text = groupName;
        // Index stays -1 and count stays 0 unless a chapter id matches the current chapter.
        int index = -1;
        int chaptersCount = 0;
        for (int i = 0; i < chapters.Count; i++)
        {
            GameObject chapterObject = Spawner.Spawn("Chapter");
            DisplayChapter chapter = chapterObject.GetComponent<DisplayChapter>();
            chapter.DisplayChapterData(i + 1, AssetCache.instance.LoadSprite("game_ui_back"), chapters[i]);
            chapterObject.transform.SetParent(chapterObjectParent);
            chapterObject.transform.localScale = new Vector2(1f, 1f);
            chapterObject.transform.localPosition = Vector3.zero;
            chapterObject.transform.SetSiblingIndex(i);

            chaptersList.Add(chapterObject);

            // Chapters are matched to the current chapter by id, and the tile label uses one-based
            // numbering (i + 1).
            if (ChapterScreen.instance.currentChapterData.id == chapters[i].id)
            {
                index = i;
                chaptersCount = chapters.Count;
                hasCurrentChapter = true;
            }

        }

        if (nativeAdGO != null)
        {
            Destroy(nativeAdGO);
            nativeAdGO = null;
        }

        if (hasCurrentChapter)
        {
            // The position is the match's index over the chapter count, so index 2 of 5 gives 0.4,
            // which is then clamped to the 0 to 1 range.
            float normalizedValue = (float)index / chaptersCount;

            ScrollRectEx scrollRectEx = chapterObjectParent.parent.GetComponent<ScrollRectEx>();

            normalizedValue = Mathf.Clamp01(normalizedValue);
            scrollRectEx.horizontalNormalizedPosition = normalizedValue;
        }

    }

    public void SetScroll()
    {
        if (hasCurrentChapter)
        {
            ScrollRectEx scrollRectEx = transform.parent.parent.parent.GetComponent<ScrollRectEx>();

            // The row's sibling index is divided by 4.5 and subtracted from 1, so sibling 0
            // scrolls to the top at 1.
            float normalizedValue = this.transform.GetSiblingIndex() / 4.5f;

            scrollRectEx.verticalNormalizedPosition = 1f - normalizedValue;
        }
    }

    /// <summary>
    /// Only the spawned tiles are released; the chapters list and hasCurrentChapter are left as
    /// they are.
    /// </summary>
    public void ClearCurrentData()
    {
        for (int i = 0; i < chaptersList.Count; i++)
        {
            Spawner.Destroy(chaptersList[i]);
        }
        chaptersList.Clear();
    }
}
