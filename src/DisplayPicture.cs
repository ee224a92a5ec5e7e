/*
 * Shows one picture tile. Unlocked pictures load their image through AssetCache and show it tinted
 * white. Locked ones show a black tile with a lock icon. Tapping a tile shows its cached image in
 * the screen's shared viewer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using ThirdParty.Analytics;

public class DisplayPicture : MonoBehaviour
{
    public Text txtName;
    public AspectRatioFitter aspectRatio;
    private string imageUrl;
    public Image imgGameBg;
    public Image imgLock;

    public void DisplayPictureData(PicturePageResponse.Items item)
    {
        txtName.text = item.name;
        // Only unlocked items set imageUrl, so the load callback and the click handler depend on
        // it having been set here.
        if (item.unlocked)
        {
            imgLock.gameObject.SetActive(false);
            imgGameBg.color = Color.white;
            imageUrl = item.media;
            // The prefix has to match the name rebuilt in OnImagesLoaded and ImageViewClickEvent,
            // since the cache is looked up by this key.
            string resName = "picture_ui_back_" + Path.GetFileName(imageUrl);
            Dictionary<string, Asset> localAssets =
                new Dictionary<string, Asset>()
                {
                    {resName, new Asset{srcUrl = item.media,isExpirable = false}},
                };
            AssetCache.instance.EnqueueResAndWait(localAssets, OnImagesLoaded);
        }
        else
        {
            // A locked tile is drawn black and no image is requested.
            imgGameBg.color = Color.black;
            imgLock.gameObject.SetActive(true);
        }
    }

    void OnImagesLoaded()
    {
        string resName = "picture_ui_back_" + Path.GetFileName(imageUrl);
        // Width over height, so a 1024 by 512 image gives a ratio of 2.
        aspectRatio.aspectRatio = (float)AssetCache.instance.LoadSprite(resName).texture.width /
                                  AssetCache.instance.LoadSprite(resName).texture.height;
        imgGameBg.sprite = AssetCache.instance.LoadSprite(resName);
    }

    /// <summary>
    /// Also resets the tile's fitter ratio, then opens the viewer by activating the parent of the
    /// screen's image view.
    /// </summary>
    public void ImageViewClickEvent()
    {
        string resName = "picture_ui_back_" + Path.GetFileName(imageUrl);
        aspectRatio.aspectRatio = (float)AssetCache.instance.LoadSprite(resName).texture.width /
                                  AssetCache.instance.LoadSprite(resName).texture.height;
        PicturePageScreen.instance.imageView.sprite = AssetCache.instance.LoadSprite(resName);
        PicturePageScreen.instance.imageView.transform.parent.gameObject.SetActive(true);
    }
}
