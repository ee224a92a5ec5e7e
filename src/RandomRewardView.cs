/*
 * Shows one chest reward: the amount is set at once while the icon is fetched through the asset
 * cache, then both animate in and the view hides itself two seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RandomRewardView : MonoBehaviour
{
    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Text amountText;

    private string imageKey = string.Empty;

    public void InitReward(string imgURL, int amount, string name)
    {
        // Adding the game object's name keeps two views that show the same reward name from
        // sharing one cache key.
        imageKey = "chest_reward_" + name + "_" + gameObject.name;
        if (!string.IsNullOrEmpty(imgURL))
            AssetCache.instance.EnqueueOneResAndWait(imageKey, imgURL, delegate ()
            {
                iconImage.sprite = AssetCache.instance.LoadSprite(imageKey);
            });
        amountText.text = "x" + amount;
        amountText.canvasRenderer.SetAlpha(0);

        // Zero scale here and zero alpha above are the start values that the coroutine animates
        // from.
        iconImage.transform.localScale = Vector3.zero;
        StartCoroutine(StartAnim());
    }

    IEnumerator StartAnim()
    {
        iTween.ScaleTo(iconImage.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "islocal", true));
        iTween.MoveBy(iconImage.gameObject, iTween.Hash("y", 5, "time", .5f, "islocal", true));

        amountText.CrossFadeAlpha(1, 0.5f, false);
        yield return new WaitForSeconds(2f);
        gameObject.SetActive(false);
    }
}
