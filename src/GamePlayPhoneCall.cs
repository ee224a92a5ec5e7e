/*
 * Animates a phone-call panel in from below and back out. CustomInit stores the laid-out positions
 * once, then parks the panel 2000 units down at half scale and deactivates it. The show and hide
 * methods each act only from the opposite state recorded in hidden, so repeated calls do nothing.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

class GamePlayPhoneCall : MonoBehaviour
{
    public static GamePlayPhoneCall instance;

    bool wasBaseInit;
    public Image imgBackground;
    public Image iconHangup , iconAnswer;

    Vector3 baseLoc, baseScale, baseIconHangupLoc, baseIconAnswerLoc;

    Vector3 hiddenScale = new Vector3(0.5f, 0.5f, 0.5f);
    Vector3 hiddenLoc = new Vector3(0f, -2000f, 0f);

    bool hidden = true;

    // Use this for initialization
    void Awake()
    {
        instance = this;
        EnableDisableObject(false);
    }

    /// <summary>
    /// Base values are read only on the first call, before any tween has moved the panel or its
    /// icons.
    /// </summary>
    public void CustomInit()
    {
        if (!wasBaseInit)
        {
            wasBaseInit = true;

            baseLoc = transform.localPosition;
            baseScale = transform.localScale;

            baseIconHangupLoc = iconHangup.transform.localPosition;
            baseIconAnswerLoc = iconAnswer.transform.localPosition;
        }

        transform.localPosition = hiddenLoc;
        transform.localScale = hiddenScale;


        imgBackground.sprite = AssetCache.instance.LoadSprite ("game_ui_back");

        hidden = true;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    public void ShowPhoneInAnim()
    {
        if (hidden)
        {
            hidden = false;

            var sq = DOTween.Sequence();

            sq.Append(transform.DOLocalMoveY(baseLoc.y, 1f));

            // Scale-up starts at 0.7 s, overlapping the last 0.3 s of the 1 s rise. The answer
            // icon then slides to x = 1000 and the hangup icon to x = 0.
            sq.Insert(0.7f, transform.DOScale(baseScale, 0.5f));

            sq.Insert(1.2f, iconAnswer.transform.DOLocalMoveX(1000, 0.5f));
            sq.Insert(1.4f, iconHangup.transform.DOLocalMoveX(0, 0.2f));

            gameObject.SetActive(true);
        }
    }

    public void HidePhoneOutAnim()
    {
        if (!hidden)
        {
            hidden = true;

            var sq = DOTween.Sequence();

            sq.Append(transform.DOLocalMoveY(hiddenLoc.y, 1f));

            sq.Insert(0,transform.DOScale(hiddenScale, 1f));

            // Zero-length tweens at 1 s snap both icons back to their stored x once the panel is
            // down, ready for the next show.
            sq.Insert(1f, iconHangup.transform.DOLocalMoveX(baseIconHangupLoc.x, 0f));
            sq.Insert(1f, iconAnswer.transform.DOLocalMoveX(baseIconAnswerLoc.x, 0f));
        }
    }
}
